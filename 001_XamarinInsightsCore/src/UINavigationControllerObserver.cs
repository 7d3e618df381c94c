/*
 * Reports the visible view controller of a navigation controller by key-value observing
 * visibleViewController. It never nests child observers, so CurrentUIObserver is always null and
 * hasChildren is always false.
 */
using System;
using Foundation;
using UIKit;

namespace Xamarin.InsightsCore
{
    class UINavigationControllerObserver : IUIObserver, IDisposable
    {
        event EventHandler<UIViewController> viewControllerChanged;

        public event EventHandler<UIViewController> ViewControllerChanged {
            add {
                // Adding a handler raises the event at once with the currently visible controller.
                viewControllerChanged += value;
                OnViewChanged (CurrentView);
            }
            remove {
                viewControllerChanged -= value;
            }
        }

        public bool hasChildren => CurrentUIObserver != null;

        readonly IDisposable observer;
        readonly UINavigationController controller;

        public UIViewController CurrentView => controller.VisibleViewController;
        public IUIObserver CurrentUIObserver => null;
        public UINavigationControllerObserver (ref UINavigationController controller)
        {
            this.controller = controller;

            observer = controller
                       .AddObserver ("visibleViewController", NSKeyValueObservingOptions.OldNew,
                           OnVisibleViewControllerChanged);
        }

        void OnVisibleViewControllerChanged (NSObservedChange change)
        {
            // A new value that is not a view controller, such as null when nothing is visible, is
            // passed on as null.
            OnViewChanged (change.NewValue as UIViewController);
        }

        public void Dispose ()
        {
            // Disposing ends the key-value observation; the controller reference itself is kept.
            observer?.Dispose ();
        }

        protected virtual void OnViewChanged (UIViewController view)
        {
            viewControllerChanged?.Invoke (this, view);
        }
    }
}
