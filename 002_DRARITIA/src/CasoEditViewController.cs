/*
 * Shows one stored case in a Telerik data form and, from the navigation bar's edit button, saves
 * only its attention status back to the local SQLite table. ViewDidLoad copies the DBCaso into a
 * CasoInfo, whose exported names the form binds to, loads the statuses that can be chosen and lays
 * out three groups. The nested delegate fills the status segments from that same list and opens
 * message boxes with the full description or resolution. Edit re-reads the row by its local key
 * and refuses to save if the row is gone, the form is locked or the case is not open. Otherwise it
 * writes a copy with the chosen status and pops to the root.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UIKit;
using Foundation;
using TelerikUI;
using XamDialogs;
using ObjCRuntime;
using CoreGraphics;

namespace DRARITIA
{
	public partial class CasoEditViewController : TKDataFormViewController
	{
		ValidationDataFormDelegate validationDelegate;
		TKDataFormEntityDataSourceHelper dataSource;
		/// <summary>
		/// The case being shown. Edit replaces it with the row re-read by CasoLocalId, so the
		/// checks there use the stored values.
		/// </summary>
		DBCaso data;
		CasoInfo info;
		/// <summary>
		/// Statuses offered in the segmented editor. Both the segment index and info.StatusAtencion
		/// index into this list, so its order must stay the same between ViewDidLoad and Edit.
		/// </summary>
		List<DBStatusAtencion> statusAtencions;
		UITabBar tabBar;
		UIView PlaceholderView = new UIView { Hidden = true };

		public CasoEditViewController (DBCaso data) : base ()
		{
			this.data = data;
		}

        #region View Lifecycle

		public override void ViewDidLoad ()
		{
			base.ViewDidLoad ();

			// Hidden while this screen is shown and restored in ViewDidDisappear, when this screen
			// may already be out of the tab bar controller.
			tabBar = TabBarController.TabBar;
			tabBar.Hidden = true;

			// Numeric fields become strings for display, and only StatusAtencion is read back from
			// info when saving. PotencialVenta uses the current culture's currency format with no
			// decimals (1234 shows as $1,234 under en-US), and zero becomes the literal $0.
			// CreatedDate shows as day, abbreviated month and year.
			info = new CasoInfo
			{
				CaseNum = data.CaseNum.ToString(),
				InvoiceNum = data.InvoiceNum.ToString(),
				OrderNum = data.OrderNum.ToString(),
				CustNum = data.CustNum.ToString(),
				CustomerName = data.CustomerName,
				Giro = data.Giro,
				Desc = data.Description,
				Resolution = data.Resolution,
				PartNum = data.PartNum,
				Categoria = data.Categoria,
				Quantity = data.Quantity,
				UOM = data.UOM,
				PotencialVenta = (data.PotencialVenta == 0) ? "$0" : data.PotencialVenta.ToString ("C0"),
				StatusAtencion = 0,
				CreatedDate = data.CreatedDate.ToString("dd-MMM-yyyy"),
			};

			// NUEVO is left out, so a case whose status is NUEVO maps to -1 below and can't be set
			// back to it from this screen.
			statusAtencions = GlobalSettings.DBConnection.Query<DBStatusAtencion>("SELECT * FROM TBLStatusAtencion WHERE Descr <> 'NUEVO'");
			// The editor starts on the case's own status; -1 when that status is not listed.
			info.StatusAtencion = statusAtencions.FindIndex(s => s.Id.ToString() == data.StatusAtencion);

			// Binds the form to info by exported property name. Every name passed to EditorClass
			// and AddDataSourceProperty must match an Export on CasoInfo.
			dataSource = new TKDataFormEntityDataSourceHelper(DataFormView, info);
			validationDelegate = new ValidationDataFormDelegate(this);
			DataFormView.Delegate = validationDelegate;

			// Edit runs when the system edit button is tapped, and it is the only save path on
			// this screen.
			EditButtonItem.Clicked += Edit;
			NavigationItem.RightBarButtonItem = EditButtonItem;

			// Editor classes are chosen before BuildLayout. The segmented editor's segments are
			// filled later, in the delegate's UpdateEditor.
			dataSource.EditorClass(typeof(TKDataFormSegmentedEditor), "StatusDeAtención");
			dataSource.EditorClass(typeof(TKDataFormDisclosureEditor), "Descripción");
			dataSource.EditorClass(typeof(TKDataFormDisclosureEditor), "Resolución");

			// Group 0 holds the case number and customer name, group 1 the case details, and group
			// 2 the status and creation date. NumeroDeFactura and OrdenDeVenta are filled in info
			// but placed in no group.
			dataSource.AddDataSourceProperty(0, "Caso");
			dataSource.AddDataSourceProperty(0, "Cliente");

			dataSource.AddDataSourceProperty(1, "ClienteId");
			dataSource.AddDataSourceProperty(1, "Giro");
			dataSource.AddDataSourceProperty(1, "Descripción");
			dataSource.AddDataSourceProperty(1, "Resolución");
			dataSource.AddDataSourceProperty(1, "Parte");
			dataSource.AddDataSourceProperty(1, "Categoria");
			dataSource.AddDataSourceProperty(1, "Cantidad");
			dataSource.AddDataSourceProperty(1, "Medida");
			dataSource.AddDataSourceProperty(1, "PotencialDeVenta");

			// Only users with TipoUsuario 2 get the status editor; for others info.StatusAtencion
			// keeps the case's status, so saving leaves it as stored.
			if(CurrentUser.TipoUsuario == 2)
			{
				dataSource.AddDataSourceProperty(2, "StatusDeAtención");
			}

			dataSource.AddDataSourceProperty(2, "FechaDeCreación");
			

			// The delegate is set above, so it is in place when the editors are built here.
			dataSource.BuildLayout();
		}

		public override void ViewDidDisappear(bool animated)
		{
			base.ViewDidDisappear(animated);

			// Runs whenever this screen leaves view, including when Edit pops to the root after a
			// save.
			tabBar.Hidden = false;
		}

		public override void ViewDidAppear(bool animated)
		{
            base.ViewDidAppear(animated);

			if(PlaceholderView.Hidden == true)
			{
				return;
			}

			// The image is 200 points tall and 80 points in from the left, and its bottom sits 92
			// points above the placeholder's bottom. For a 600-point placeholder, y = 600 - 92 -
			// 200 = 308.
			var myView = new UIImageView(UIImage.FromBundle("Images/404")) {
                    Alpha = 0.84f,
                    Frame = new CGRect(80, PlaceholderView.Frame.Height - 92 - 200, View.Frame.Width - 80, 200)
                };

                PlaceholderView.AddSubview(myView);
		}

		#endregion

		#region Actions

		/// <summary>
		/// Each failed check shows a red five-second toast and returns before any write.
		/// </summary>
		void Edit(Object sender, EventArgs e)
		{
			// FirstOrDefault gives null when no row has this CasoLocalId, which happens when the
			// case was deleted after the screen opened.
			data = GlobalSettings.DBConnection.Query<DBCaso> ("SELECT * FROM TBLCasos WHERE CasoLocalId = ? LIMIT 1", data.CasoLocalId).FirstOrDefault ();

			if(data == null)
			{
				var toastStyle = new XamToastStyle()
	            {
	                Duration = 5,
	                IsDismissible = false,
	                BackgroundColor = UIColor.FromRGB(237,30,36),
	                TextColor = UIColor.White
            	};

            	XamToastView.MakeToast(AppConstants.ItemDontExistInDb, XamToastPosition.Bottom, toastStyle);

	            XamToastView.OnDismissClick += (obj, args) =>
	            {
	                XamToastView.Hide();
	            };

				InvokeOnMainThread(() => {
	                XamToastView.Hide();
	            });

				return;
			}


			// The lock is checked after the row is known to exist and before the case status, so
			// the lock message takes precedence over the not-open message.
			if(GlobalSettings.FormLocked == true)
			{
				var toastStyle = new XamToastStyle()
	            {
	                Duration = 5,
	                IsDismissible = false,
	                BackgroundColor = UIColor.FromRGB(237,30,36),
	                TextColor = UIColor.White
            	};

            	XamToastView.MakeToast(AppConstants.FormIsLocked, XamToastPosition.Bottom, toastStyle);

	            XamToastView.OnDismissClick += (obj, args) =>
	            {
	                XamToastView.Hide();
	            };

				InvokeOnMainThread(() => {
	                XamToastView.Hide();
	            });

				return;
			}

			// Only a case whose CaseStatus is exactly Abierto, matched case-sensitively, can be
			// saved.
			if(data.CaseStatus != "Abierto")
			{
				var toastStyle = new XamToastStyle()
	            {
	                Duration = 5,
	                IsDismissible = false,
	                BackgroundColor = UIColor.FromRGB(237,30,36),
	                TextColor = UIColor.White
            	};

            	XamToastView.MakeToast(AppConstants.CasoIsntOpen, XamToastPosition.Bottom, toastStyle);

	            XamToastView.OnDismissClick += (obj, args) =>
	            {
	                XamToastView.Hide();
	            };

				InvokeOnMainThread(() => {
	                XamToastView.Hide();
	            });

				return;
			}

			// Copies every shown column from the re-read row, and StatusAtencion is the only value
			// taken from the form. Index -1 keeps the stored status, while index 2, for example,
			// saves statusAtencions[2].Id as a string. MobileLastUpdate gets today's date with no
			// time, and Synced and ResponseFileName are not set, so they take 0 and null.
			DBCaso dbItem = new DBCaso
			{
				CasoLocalId = data.CasoLocalId,
				CaseNum = data.CaseNum,
                CreatedDate = data.CreatedDate,
                CustNum = data.CustNum,
                CustomerName = data.CustomerName,
                Description = data.Description,
                Giro = data.Giro,
                InvoiceNum = data.InvoiceNum,
                OrderNum = data.OrderNum,
                PartDescription = data.PartDescription,
                StatusAtencion = info.StatusAtencion < 0 ? data.StatusAtencion : statusAtencions[info.StatusAtencion].Id.ToString(),
                CaseStatus = data.CaseStatus,
                Categoria = data.Categoria,
                MobileLastUpdate = DateTime.Today,
                PartNum = data.PartNum,
                PotencialVenta = data.PotencialVenta,
                Quantity = data.Quantity,
                Resolution = data.Resolution,
                UOM = data.UOM
			};

			// sqlite-net Update matches on the CasoLocalId primary key, writes every mapped column
			// and returns the number of rows changed, which is 0 when no row matched.
			int rows = GlobalSettings.DBConnection.Update(dbItem);

			if (rows > 0)
			{
				var toastStyle = new XamToastStyle()
	            {
	                Duration = 5,
	                IsDismissible = false
            	};

            	XamToastView.MakeToast(AppConstants.CaseUpdated, XamToastPosition.Bottom, toastStyle);

	            XamToastView.OnDismissClick += (obj, args) =>
	            {
	                XamToastView.Hide();
	            };

				// Set only after a successful write, before leaving the screen.
				GlobalSettings.HasSentData = true;

			    // Returns to the root of the navigation stack, which runs ViewDidDisappear and
			    // shows the tab bar again.
			    NavigationController.PopToRootViewController(true);

				InvokeOnMainThread(() => {
	                XamToastView.Hide();
	            });
			}
			else
			{
			    var toastStyle = new XamToastStyle()
	            {
	                Duration = 5,
	                IsDismissible = false,
	                BackgroundColor = UIColor.FromRGB(237,30,36),
	                TextColor = UIColor.White
            	};

            	XamToastView.MakeToast(AppConstants.ErrorSavingData, XamToastPosition.Bottom, toastStyle);

	            XamToastView.OnDismissClick += (obj, args) =>
	            {
	                XamToastView.Hide();
	            };

				InvokeOnMainThread(() => {
	                XamToastView.Hide();
	            });
			}
		}

		#endregion

		#region Validation Delegate

		/// <summary>
		/// Fills editors by exported property name and styles the group headers. owner gives it the
		/// case text for the message boxes.
		/// </summary>
		private class ValidationDataFormDelegate : TKDataFormDelegate
		{
			private CasoEditViewController owner;

			public ValidationDataFormDelegate(CasoEditViewController owner)
			{
				this.owner = owner;
			}

			/// <summary>
			/// The casts hold because ViewDidLoad set these editor classes for the same names.
			/// Segments follow statusAtencions in list order, so segment i is statusAtencions[i].
			/// </summary>
			public override void UpdateEditor(TKDataForm dataForm, TKDataFormEditor editor, TKEntityProperty property)
			{
				if(property.Name == "StatusDeAtención")
				{
		            var segmentedEditor = (TKDataFormSegmentedEditor)editor;
		            segmentedEditor.Source = ((CasoEditViewController)dataForm.Controller).statusAtencions.Select(obj => obj.Descr).ToArray();
		        }
				else if(property.Name == "Descripción")
				{
					var disclosureEditor = (TKDataFormDisclosureEditor)editor;
					disclosureEditor.ViewTouchUpInside += ViewDescripcion;
				}
				else if(property.Name == "Resolución")
				{
					var disclosureEditor = (TKDataFormDisclosureEditor)editor;
					disclosureEditor.ViewTouchUpInside += ViewResolucion;
				}
			}

			/// <summary>
			/// Shows the full description in a message box with one Ok button, taking it from
			/// owner.data rather than from info.
			/// </summary>
			void ViewDescripcion(object sender, EventArgs e)
			{
				var message = new XamMessageBox
                {
                    Title = "",
                    Message = owner.data.Description,
                    AccessoryViewBackgroundColor = UIColor.White,
                    MessageTextAlignment = NSTextAlignment.Left,
                    MessageTextFont = UIFont.SystemFontOfSize(15.0f),
                    MessageTextColor = UIColor.FromRGB(89,89,89)
                };

                message.AddButton("Ok");

                message.Show();
			}

			/// <summary>
			/// Works like ViewDescripcion, but for the resolution text.
			/// </summary>
			void ViewResolucion(object sender, EventArgs e)
			{
				var message = new XamMessageBox
                {
                    Title = "",
                    Message = owner.data.Resolution,
                    AccessoryViewBackgroundColor = UIColor.White,
                    MessageTextAlignment = NSTextAlignment.Left,
                    MessageTextFont = UIFont.SystemFontOfSize(15.0f),
                    MessageTextColor = UIColor.FromRGB(89,89,89)
                };

                message.AddButton("Ok");

                message.Show();
			}

			public override void UpdateGroupView(TKDataForm dataForm, TKEntityPropertyGroupView groupView, uint groupIndex) 
			{
				// Sets the checkmark image on each group's header button when the group has one.
				groupView.HeaderButton?.SetImage (UIImage.FromBundle("Images/checkmark.png"), UIControlState.Normal);
			}
		}

		public class CallEditor : TKDataFormSegmentedEditor {
	        /// <summary>
	        /// ActionButton can be set from outside but read only inside this class.
	        /// </summary>
	        public UIButton ActionButton { set; private get; }
	    }

		#endregion
	}
}
