using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using UIKit;

using Foundation;

using DRARITIA.Business;
using DRARITIA.Entity;

namespace DRARITIA
{
	[Register("CarteraDetailsViewController")]
	partial class CarteraDetailsViewController : UIViewController
	{
		public List<CarteraDetailItem> items;

		public CarteraDetailsViewController(IntPtr handle) : base(handle)
		{
		}

		#region UIViewController Methods

		public override void ViewDidLoad()
		{
			base.ViewDidLoad();
			lblTitle.Text = Title;
			tableMain.Source = new CarteraDetailTableSource(items);
		}

		partial void btnClose_TouchUpInside(UIButton sender)
		{
			DismissViewController(true, null);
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
