/*
 * Reports which view controller is showing inside a tab bar controller. It watches
 * selectedViewController through key-value observing. For each selected tab, it asks
 * ObserverFactory for a nested observer, so changes deeper in that tab are forwarded through the
 * same event. Tabs with no nested observer are reported directly.
 */
using System;
using Foundation;
using UIKit;

namespace Xamarin.InsightsCore
{
    class TabBarControllerObserver : IUIObserver, IDisposable
    {
        event EventHandler<UIViewController> viewControllerChanged;

        public event EventHandler<UIViewController> ViewControllerChanged {
            add {
                viewControllerChanged += value;
                // Adding a handler raises the event at once with the current selection, so a new
                // subscriber learns the visible tab without waiting.
                OnViewChanged (CurrentView);
            }
            remove {
                viewControllerChanged -= value;
                childObserver = null;
            }
        }

        public bool hasChildren => CurrentUIObserver != null;

        readonly IDisposable observer;
        readonly UITabBarController controller;
        IUIObserver childObserver;

        public UIViewController CurrentView => controller.SelectedViewController;
        public IUIObserver CurrentUIObserver => childObserver;
        public TabBarControllerObserver (ref UITabBarController controller)
        {
            this.controller = controller;

            observer = controller.AddObserver ("selectedViewController", NSKeyValueObservingOptions.OldNew,
                OnSelectedViewControllerChanged);

            // Runs before any handler can be attached, so any event raised here reaches no
            // subscribers.
            HookUpChildViewChangeEvent (CurrentView);
        }

        void OnSelectedViewControllerChanged (NSObservedChange change)
        {
            var newChild = change.NewValue as UIViewController;

            // HookUpChildViewChangeEvent reports the new tab, or the view its nested observer
            // shows.
            HookUpChildViewChangeEvent (newChild);
        }

        void HookUpChildViewChangeEvent (UIViewController viewController)
        {
            // The observer of the tab left behind stops forwarding its changes.
            if (childObserver != null) {
                childObserver.ViewControllerChanged -= ChildObserverViewControllerChanged;
                childObserver.Dispose ();
            }

            if (viewController == null) {
                childObserver = null;
                return;
            }

            childObserver = ObserverFactory.Create (viewController);

            if (childObserver == null) {
                OnViewChanged (viewController);
                return;
            }

            // Subscribing to a nested observer makes it raise its own current view immediately,
            // and that view is forwarded as this observer's change.
            childObserver.ViewControllerChanged += ChildObserverViewControllerChanged;
        }

        void ChildObserverViewControllerChanged (object sender, UIViewController uiViewController)
        {
            OnViewChanged (uiViewController);
        }

        public void Dispose ()
        {
            observer?.Dispose ();
        }

        protected virtual void OnViewChanged (UIViewController view)
        {
            viewControllerChanged?.Invoke (this, view);
        }
    }
}
