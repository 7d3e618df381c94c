using System;
using System.CodeDom.Compiler;
using UIKit;

using Foundation;

using DRARITIA.Business;
using DRARITIA.Entity;

namespace DRARITIA
{
	[Register("CarteraDetailsViewController")]
	partial class CarteraDetailsViewController : UIViewController
	{
		#region UIViewController Methods

		public override void ViewDidLoad()
		{
			base.ViewDidLoad();
		}

		#endregion

		[Outlet]
		[GeneratedCode("iOS Designer", "1.0")]
		UIButton btnClose { get; set; }

		[Outlet]
		[GeneratedCode("iOS Designer", "1.0")]
		UILabel lblTitle { get; set; }

		[Outlet]
		[GeneratedCode("iOS Designer", "1.0")]
		UITableView tableMain { get; set; }

		[Action("btnClose_TouchUpInside:")]
		[GeneratedCode("iOS Designer", "1.0")]
		partial void btnClose_TouchUpInside(UIButton sender);

		void ReleaseDesignerOutlets()
		{
			if (btnClose != null)
			{
				btnClose.Dispose();
				btnClose = null;
			}

			if (lblTitle != null)
			{
				lblTitle.Dispose();
				lblTitle = null;
			}

			if (tableMain != null)
			{
				tableMain.Dispose();
				tableMain = null;
			}
		}
	}
}
