/*
 * The frosted container and the window manager the screens reach through AppDelegate. The frosted
 * controller is the main navigation after sign-in: setting its content shows that screen (back
 * returns to the one before). The window manager brings the window forward (Push) and shows a
 * screen in the foreground as the frosted controller's only content.
 */
using UIKit;

namespace RevealControllerExample
{
    public class FrostedViewController : UINavigationController
    {
        public bool LimitMenuViewSize { get; set; }

        public UIViewController ContentViewController
        {
            get { return TopViewController; }
            set
            {
                if (value != TopViewController)
                    PushViewController(value, true);
            }
        }
    }

    public class WindowManager
    {
        UIWindow window;
        FrostedViewController frosted;

        public WindowManager(UIWindow window, FrostedViewController frosted)
        {
            this.window = window;
            this.frosted = frosted;
        }

        public void Push()
        {
            window.MakeKeyAndVisible();
        }

        public void ShowForegroundViewController(UIViewController viewController, bool animated)
        {
            frosted.DismissViewController(animated, null);
            frosted.SetViewControllers(new[] { viewController }, animated);
            window.RootViewController = frosted;
        }
    }
}
