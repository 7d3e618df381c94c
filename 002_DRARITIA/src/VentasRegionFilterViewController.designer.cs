using Foundation;
using System.CodeDom.Compiler;
using System.ComponentModel;
using UIKit;

namespace DRARITIA
{
	[Register ("VentasRegionFilterViewController")]
	partial class VentasRegionFilterViewController
	{
		[Outlet]
        [GeneratedCode("iOS Designer", "1.0")]
        private UIKit.UIButton btnApplyFilters { get; set; }

        [Outlet]
        [GeneratedCode("iOS Designer", "1.0")]
        private UIKit.UIButton btnSelectMercado { get; set; }

        [Outlet]
        [GeneratedCode("iOS Designer", "1.0")]
        private UIKit.UIButton btnSelectMonth { get; set; }

        [Outlet]
        [GeneratedCode("iOS Designer", "1.0")]
        private UIKit.UIButton btnSelectYear { get; set; }

        [Outlet]
        [GeneratedCode("iOS Designer", "1.0")]
        private UIKit.UIView viewFilters { get; set; }

		void ReleaseDesignerOutlets()
		{
		}
	}
}
