using Foundation;
using System.CodeDom.Compiler;
using System.ComponentModel;
using UIKit;

namespace DRARITIA
{
	[Register ("VentasReportViewCell")]
	partial class VentasReportViewCell
	{
		[Outlet]
        [GeneratedCode("iOS Designer", "1.0")]
        private UIKit.UILabel lblMainItem { get; set; }

        [Outlet]
        [GeneratedCode("iOS Designer", "1.0")]
        private UIKit.UILabel lblMeta { get; set; }

        [Outlet]
        [GeneratedCode("iOS Designer", "1.0")]
        private UIKit.UILabel lblVenta { get; set; }
        
		void ReleaseDesignerOutlets()
		{
		}
	}
}
