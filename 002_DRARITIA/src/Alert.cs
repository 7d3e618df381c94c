using UIKit;
using DRARITIA.Tools;

namespace DRARITIA
{
    /// <summary>
    /// A loading overlay over one screen while its data loads.
    /// </summary>
    public class Alert
    {
        UIViewController controller;
        LoadingOverlay overlay;

        public Alert(UIViewController controller)
        {
            this.controller = controller;
        }

        public void ShowActivity(string message)
        {
            overlay = new LoadingOverlay(controller.View.Bounds, message);
            controller.View.AddSubview(overlay);
        }

        public void Hide()
        {
            overlay.RemoveFromSuperview();
        }
    }
}
