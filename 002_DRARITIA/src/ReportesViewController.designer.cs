using Foundation;
using System.CodeDom.Compiler;
using UIKit;

namespace DRARITIA
{
    partial class ReportesViewController
    {
        [Outlet]
        [GeneratedCode("iOS Designer", "1.0")]
        UITableView tableReports { get; set; }

        [Outlet]
        [GeneratedCode("iOS Designer", "1.0")]
        UITableView tableMenu { get; set; }
    }
}
