using Foundation;
using System.CodeDom.Compiler;
using System.ComponentModel;
using UIKit;

namespace DRARITIA
{
	[Register ("VentasViewController")]
	partial class VentasViewController
	{
		[Outlet]
        [GeneratedCode("iOS Designer", "1.0")]
        private UIKit.UILabel lblSubTitle { get; set; }

        [Outlet]
        [GeneratedCode("iOS Designer", "1.0")]
        private UIKit.UILabel lblTitle { get; set; }

        [Outlet]
        [GeneratedCode("iOS Designer", "1.0")]
        private UIKit.UITableView tableMain { get; set; }

        [Outlet]
        [GeneratedCode("iOS Designer", "1.0")]
        private UIKit.UIView viewChart { get; set; }

        [Outlet]
        [GeneratedCode("iOS Designer", "1.0")]
        private UIKit.UIScrollView viewMenu { get; set; }
        
		void ReleaseDesignerOutlets()
		{
		}
	}
}
