using Foundation;
using UIKit;
using TelerikUI;

namespace DRARITIA
{
    partial class CasoAddTextViewController
    {
        [Outlet]
        UIButton ButtonEdit { get; set; }

        /// <summary>
        /// The data form of this screen.
        /// </summary>
        TKDataForm DataView => DataFormView;
    }
}
