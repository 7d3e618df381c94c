/*
 * Starts the iOS app by setting up Insights error reporting, creating and setting up the local
 * database, and building the root FrostedViewController and WindowManager. The main controllers
 * are kept in public static fields so other code can reach them without a reference to the
 * delegate. If Insights setup throws, the message goes to debug output and launch continues.
 */
using System;
using Foundation;
using UIKit;
using Xamarin;
using RevealControllerExample;

namespace DRARITIA
{
    /// <summary>
    /// The registered name must match the "AppDelegate" string passed to UIApplication.Main, which
    /// is how iOS picks this class as the delegate.
    /// </summary>
    [Register("AppDelegate")]
    public class AppDelegate : UIApplicationDelegate
    {
        public static FrostedViewController mainFrostedViewController;
        public static FrostedViewController mainFrostedView { get { return mainFrostedViewController; } }
        public static WindowManager mainWindowManager;
        public static UINavigationController mainNavigationController;

        public override UIWindow Window
        {
            get;
            set;
        }

        public override bool FinishedLaunching(UIApplication application, NSDictionary launchOptions)
        {
            try
            {
                // The INSIGHTS_API_KEY environment variable wins; XamarinInsights.ApiKey is used
                // only when that variable is unset.
                Insights.Initialize(Environment.GetEnvironmentVariable("INSIGHTS_API_KEY") ?? XamarinInsights.ApiKey);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.Message);
            }
            DataSync.dbhelper = new DBHelper();
            DataSync.dbhelper.SetupDatabase();

            mainFrostedViewController = new FrostedViewController();
            // The same instance is stored in both fields, which compiles only because
            // FrostedViewController is assignable to UINavigationController.
            mainNavigationController = mainFrostedViewController;
            mainWindowManager = new WindowManager(Window, mainFrostedViewController);
            return true;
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
