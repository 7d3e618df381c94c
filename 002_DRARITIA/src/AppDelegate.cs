using Foundation;
using UIKit;

namespace DRARITIA
{
    /// <summary>
    /// The string must match the delegate class name passed to UIApplication.Main, or the app
    /// cannot find its delegate at launch.
    /// </summary>
    [Register("AppDelegate")]
    public class AppDelegate : UIApplicationDelegate
    {
        /// <summary>
        /// UIKit sets this window when the app loads its initial storyboard; it stays null
        /// otherwise.
        /// </summary>
        public override UIWindow Window
        {
            get;
            set;
        }

        public override void OnResignActivation(UIApplication application)
        {
        }

        public override void DidEnterBackground(UIApplication application)
        {
        }

        public override void WillEnterForeground(UIApplication application)
        {
        }

        public override void OnActivated(UIApplication application)
        {
        }

        public override void WillTerminate(UIApplication application)
        {
        }
    }
}
