using System;
using System.CodeDom.Compiler;
using System.Linq;

using Foundation;
using UIKit;

using DRARITIA.Entity;
using DRARITIA.Business;

using XamDialogs.iOS;
using XamDialogs.iOS.Enums;

namespace DRARITIA
{
	[Register("CarteraMercadoFilterViewController")]
	partial class CarteraMercadoFilterViewController : UIViewController
	{
		public CarteraViewController vc { get; set; }

		public override void ViewDidLoad()
		{
			base.ViewDidLoad();

			ShowFilterView();
						
			btnSelectMercado.SetTitle(vc.mercadoIdName, UIControlState.Normal);
		}

		public CarteraMercadoFilterViewController(IntPtr handle) : base(handle)
		{
		}

		DropDown popup;

		void ShowFilterView()
		{
			popup = new DropDown(btnSelectMercado, Utilities.mercadoNames);
			popup.SelectedIndexChanged += MercadoSelected;
		}

		void DismissPopup()
		{
			popup.Hide();
		}

		partial void btnApplyFilters_TouchUpInside(UIButton sender)
		{
			vc.mercadoIdName = btnSelectMercado.TitleLabel.Text;
			vc.mercadoIdFilter = GlobalSettings.DBConnection.Table<DBMercado>().ToList().Where(m => m.MercadoDesc == vc.mercadoIdName).Select(m => m.MercadoId).FirstOrDefault();
			GlobalSettings.Cartera = CarteraFilter.Region;
			vc.DismissViewController(true, null);
			vc.LoadRegiones();
		}

		void MercadoSelected(object s, string e)
		{
			if (!string.IsNullOrEmpty(e))
			{
				btnSelectMercado.SetTitle(e, UIControlState.Normal);
			}
			DismissPopup();
		}

		public override void TouchesBegan(NSSet touches, UIEvent evt)
		{

			base.TouchesBegan(touches, evt);

			UITouch touch = touches.AnyObject as UITouch;

			if (touch != null && touch.View != viewFilters)
			{
				DismissPopup();
			}
		}

		[Outlet]
		[GeneratedCode("iOS Designer", "1.0")]
		UIButton btnApplyFilters { get; set; }

		[Outlet]
		[GeneratedCode("iOS Designer", "1.0")]
		UIButton btnSelectMercado { get; set; }

		[Outlet]
		[GeneratedCode("iOS Designer", "1.0")]
		UILabel lblOption { get; set; }

		[Outlet]
		[GeneratedCode("iOS Designer", "1.0")]
		UIView viewFilters { get; set; }

		[Action("btnApplyFilters_TouchUpInside:")]
		[GeneratedCode("iOS Designer", "1.0")]
		partial void btnApplyFilters_TouchUpInside(UIButton sender);

		[Action("btnSelectMercado_TouchUpInside:")]
		[GeneratedCode("iOS Designer", "1.0")]
		partial void btnSelectMercado_TouchUpInside(UIButton sender);

		void ReleaseDesignerOutlets()
		{
			if (btnApplyFilters != null)
			{
				btnApplyFilters.Dispose();
				btnApplyFilters = null;
			}

			if (btnSelectMercado != null)
			{
				btnSelectMercado.Dispose();
				btnSelectMercado = null;
			}

			if (lblOption != null)
			{
				lblOption.Dispose();
				lblOption = null;
			}

			if (viewFilters != null)
			{
				viewFilters.Dispose();
				viewFilters = null;
			}
		}
	}
}
