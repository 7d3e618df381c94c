using System;
using Foundation;
using UIKit;

namespace DRARITIA
{
    partial class VentasFilterViewController : UIViewController
    {
        #region Public Properties 
        public VentasViewController vc { private get; set; }
        #endregion
        public VentasFilterViewController(IntPtr handle) : base(handle)
        {
        }

        #region Override Methods
        public override void ViewDidLoad()
        {
            base.ViewDidLoad();
            btnSelectMonth.SetTitle(Utilities.monthNamesShort[vc.month - 1].ToUpper(), UIControlState.Normal);
            btnSelectYear.SetTitle(vc.year, UIControlState.Normal);
            DropDown dropDownMonth = new DropDown(btnSelectMonth, Utilities.monthNames);
            dropDownMonth.SelectedIndexChanged += (object s, string e) =>
            {
                btnSelectMonth.SetTitle(e.ToUpper(), UIControlState.Normal);
            };
            DropDown dropDownYear = new DropDown(btnSelectYear, Utilities.ventaYears);
            dropDownYear.SelectedIndexChanged += (object s, string e) =>
            {
                btnSelectYear.SetTitle(e, UIControlState.Normal);
            };
        }

        public override void TouchesBegan(NSSet touches, UIEvent evt)
        {
            View.EndEditing(true);
        }
        #endregion
        #region Action Methods
        [Action("btnApplyFilters_TouchUpInside:")]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("iOS Designer", "1.0")]
        private void btnApplyFilters_TouchUpInside(UIButton sender)
        {
            vc.month = Utilities.GetMonthByName(btnSelectMonth.TitleLabel.Text);
            vc.year = btnSelectYear.TitleLabel.Text;
            vc.yearCliente = vc.year;
            vc.DismissViewController(true, null);
            vc.ReloadData(true);
        }

        [Action("btnSelectMonth_TouchUpInside:")]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("iOS Designer", "1.0")]
        private void btnSelectMonth_TouchUpInside(UIButton sender)
        {

        }

        [Action("btnSelectYear_TouchUpInside:")]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("iOS Designer", "1.0")]
        private void btnSelectYear_TouchUpInside(UIButton sender)
        {

        }
        #endregion
    }
}
