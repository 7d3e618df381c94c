/*
 * Follows a window's root view controller through key-value observing of rootViewController. Each
 * new root gets a child observer from ObserverFactory, whose changes are re-raised as this
 * observer's ViewControllerChanged. The view reported therefore always comes from the current
 * root.
 */
using System;
using Foundation;
using UIKit;

namespace Xamarin.InsightsCore
{
	class UIWindowObserver : IUIObserver, IDisposable
	{
		public event EventHandler<UIViewController> ViewControllerChanged;
		private readonly IDisposable observer;
		private readonly UIWindow uiWindow;
		private IUIObserver childObserver;
		
		public bool hasChildren { get { return childObserver != null; } }
		/// <summary>
		/// This dereferences null while the window has no root controller; hasChildren tells
		/// whether a child exists.
		/// </summary>
		public UIViewController CurrentView { get { return this.childObserver.CurrentView; } }
		public IUIObserver CurrentUIObserver { get { return childObserver; } }

		public UIWindowObserver(ref UIWindow uiWindow)
		{
			this.uiWindow = uiWindow;

			TreeMarker.MarkAsIgnored(uiWindow);
			
			// Only new values are delivered, and the observation does not report the current root,
			// so that root is read separately on the next line.
			this.observer = uiWindow.AddObserver(new NSString("rootViewController"), Foundation.NSKeyValueObservingOptions.New,
			                                   OnRootViewControllerChanged);
			var viewController = uiWindow.RootViewController;
            if (viewController != null)
                HookUpChildViewChangeEvent(viewController);
		}

		private void OnRootViewControllerChanged(NSObservedChange change)
		{
			// A change to a null root is ignored, leaving the previous child observer in place.
			var viewController = (change.NewValue as UIViewController);
            if (viewController != null)
                HookUpChildViewChangeEvent(viewController);
		}

		private void HookUpChildViewChangeEvent(UIViewController viewController)
		{
			// The previous child observer stops forwarding before it is replaced.
			if (this.childObserver != null)
			{
				this.childObserver.ViewControllerChanged -= ChildObserverViewControllerChanged;
				this.childObserver.Dispose();
			}
			this.childObserver = ObserverFactory.CreateObserver(viewController);
            this.childObserver.ViewControllerChanged += ChildObserverViewControllerChanged;
            // A plain root controller never raises its own change, so the new root is reported here.
            if (this.childObserver is UIViewControllerObserver)
                OnViewChanged(viewController);
		}

		void ChildObserverViewControllerChanged(object sender, UIViewController uiViewController)
        {
            OnViewChanged(uiViewController);
        }

		public void Dispose()
		{
			// Ends the key-value observation; the child observer is not disposed here.
			this.observer.Dispose();
		}

		protected virtual void OnViewChanged(UIViewController view)
		{
			if (ViewControllerChanged != null)
				ViewControllerChanged(this, view);
		}
	}
}
