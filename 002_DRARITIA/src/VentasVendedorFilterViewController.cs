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
	[Register("VentasVendedorFilterViewController")]
	partial class VentasVendedorFilterViewController : UIViewController
	{
		public VentasViewController vc { get; set; }

		public override void ViewDidLoad()
		{
			base.ViewDidLoad();

			ShowFilterView();

			btnSelectYear.SetTitle(Utilities.Year.ToString(), UIControlState.Normal);
			btnSelectMonth.SetTitle(CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedMonthName(vc.month).ToUpper().Substring(0, 3), UIControlState.Normal);
			btnSelectRegion.SetTitle(vc.regionIdName, UIControlState.Normal);
		}

		public VentasVendedorFilterViewController(IntPtr handle) : base(handle)
		{
		}

		DropDown[] popups;

		void ShowFilterView()
		{
			popups = new[] {
				new DropDown(btnSelectYear, Utilities.ventaYears),
				new DropDown(btnSelectMonth, Utilities.monthNames),
				new DropDown(btnSelectRegion, ActionServicio.GetInstance().getVentasAnualesRegion(vc.year, 0, vc.month).Select(r => r.Nombre))
			};
			popups[0].SelectedIndexChanged += YearSelected;
			popups[1].SelectedIndexChanged += MonthSelected;
			popups[2].SelectedIndexChanged += RegionSelected;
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
			vc.regionIdName = btnSelectRegion.TitleLabel.Text;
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

		void RegionSelected(object s, string e)
		{
			if (!string.IsNullOrEmpty(e))
			{
				btnSelectRegion.SetTitle(e, UIControlState.Normal);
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
		UIButton btnSelectRegion { get; set; }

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

		[Action("btnSelectRegion_TouchUpInside:")]
		[GeneratedCode("iOS Designer", "1.0")]
		partial void btnSelectRegion_TouchUpInside(UIButton sender);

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

			if (btnSelectRegion != null)
			{
				btnSelectRegion.Dispose();
				btnSelectRegion = null;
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
