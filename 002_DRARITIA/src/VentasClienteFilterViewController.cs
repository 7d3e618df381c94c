using System;
using System.CodeDom.Compiler;
using System.Linq;

using Foundation;
using UIKit;

using DRARITIA.Entity;
using DRARITIA.Business;

using XamDialogs.iOS;
using XamDialogs.iOS.Enums;
using System.Globalization;

namespace DRARITIA
{
	[Register("VentasClienteFilterViewController")]
	partial class VentasClienteFilterViewController : UIViewController
	{
		public VentasViewController vc			{ get; set; }

		public override void ViewDidLoad()
		{
			base.ViewDidLoad();

			ShowFilterView();

			btnSelectYear.SetTitle(Utilities.Year.ToString(), UIControlState.Normal);
			btnSelectMonth.SetTitle(CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedMonthName(vc.month).ToUpper().Substring(0, 3), UIControlState.Normal);
			btnSelectVendedor.SetTitle(vc.vendedorIdName, UIControlState.Normal);
		}

		public VentasClienteFilterViewController(IntPtr handle) : base(handle)
		{
		}

		DropDown[] popups;

		void ShowFilterView()
		{
			popups = new[] {
				new DropDown(btnSelectYear, Utilities.ventaYears),
				new DropDown(btnSelectMonth, Utilities.monthNames),
				new DropDown(btnSelectVendedor, ActionServicio.GetInstance().getVentasAnualesVendedor(vc.year, 0, vc.month).Select(r => r.Nombre))
			};
			popups[0].SelectedIndexChanged += YearSelected;
			popups[1].SelectedIndexChanged += MonthSelected;
			popups[2].SelectedIndexChanged += VendedorSelected;
		}

		void DismissPopup()
		{
			foreach (var popup in popups)
			{
				popup.Hide();
			}
		}

		partial void btnApplyFilters_TouchUpInside(UIButton sender)
		{
			vc.month = Utilities.GetMonthByName(btnSelectMonth.TitleLabel.Text);
			vc.year = btnSelectYear.TitleLabel.Text;
			vc.yearCliente = vc.year;
			vc.vendedorIdName = btnSelectVendedor.TitleLabel.Text;
			vc.DismissViewController(true, null);
			vc.ReloadData(true);
		}

		void YearSelected(object s, string e)
		{
			if (!string.IsNullOrEmpty(e))
			{
				btnSelectYear.SetTitle(e, UIControlState.Normal);
			}
			DismissPopup();
		}

		void MonthSelected(object s, string e)
		{
			if (!string.IsNullOrEmpty(e))
			{
				btnSelectMonth.SetTitle(e, UIControlState.Normal);
			}
			DismissPopup();
		}

		void VendedorSelected(object s, string e)
		{
			if (!string.IsNullOrEmpty(e))
			{
				btnSelectVendedor.SetTitle(e, UIControlState.Normal);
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
		UIButton btnSelectMonth { get; set; }

		[Outlet]
		[GeneratedCode("iOS Designer", "1.0")]
		UIButton btnSelectVendedor { get; set; }

		[Outlet]
		[GeneratedCode("iOS Designer", "1.0")]
		UIButton btnSelectYear { get; set; }

		[Outlet]
		[GeneratedCode("iOS Designer", "1.0")]
		UIView viewFilters { get; set; }

		[Action("btnApplyFilters_TouchUpInside:")]
		[GeneratedCode("iOS Designer", "1.0")]
		partial void btnApplyFilters_TouchUpInside(UIButton sender);

		[Action("btnSelectMonth_TouchUpInside:")]
		[GeneratedCode("iOS Designer", "1.0")]
		partial void btnSelectMonth_TouchUpInside(UIButton sender);

		[Action("btnSelectVendedor_TouchUpInside:")]
		[GeneratedCode("iOS Designer", "1.0")]
		partial void btnSelectVendedor_TouchUpInside(UIButton sender);

		[Action("btnSelectYear_TouchUpInside:")]
		[GeneratedCode("iOS Designer", "1.0")]
		partial void btnSelectYear_TouchUpInside(UIButton sender);

		void ReleaseDesignerOutlets()
		{
			if (btnApplyFilters != null)
			{
				btnApplyFilters.Dispose();
				btnApplyFilters = null;
			}

			if (btnSelectMonth != null)
			{
				btnSelectMonth.Dispose();
				btnSelectMonth = null;
			}

			if (btnSelectVendedor != null)
			{
				btnSelectVendedor.Dispose();
				btnSelectVendedor = null;
			}

			if (btnSelectYear != null)
			{
				btnSelectYear.Dispose();
				btnSelectYear = null;
			}

			if (viewFilters != null)
			{
				viewFilters.Dispose();
				viewFilters = null;
			}
		}
	}
}
