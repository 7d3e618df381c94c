/*
 * Finds the app's main window on the UI thread and follows its view controllers through a
 * UIWindowObserver, re-raising that observer's ViewControllerChanged as its own. Construction only
 * schedules the search, so hasChildren, CurrentView and CurrentUIObserver return false or null
 * until it has run.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using UIKit;

namespace Xamarin.InsightsCore
{
	internal class UIObserver : IUIObserver, IDisposable
	{
		private IUIObserver uiWindowObserver;

		public event EventHandler<UIViewController> ViewControllerChanged;
		// Until the UI task has found a window there is nothing to observe.
		public bool hasChildren { get { return uiWindowObserver?.hasChildren ?? false; } }
		public UIViewController CurrentView { get { return uiWindowObserver?.CurrentView; } }
		public IUIObserver CurrentUIObserver { get { return uiWindowObserver; } }


		public UIObserver()
		{
			InvokeOnUIThread(ObserveStoryBoardUI);
		}

		private void ObserveStoryBoardUI()
		{
			// This is a deferred query, so the FirstOrDefault fallback enumerates the windows
			// again.
			var windows = UIApplication.SharedApplication.Windows.Where(x => x.RootViewController != null);
			
			UIWindow cw = null;
            foreach (var w in windows)
            {
                // A window whose root controller responds to the _primaryViewController selector
                // is preferred over the others.
                if (w.RootViewController.RespondsToSelector(new ObjCRuntime.Selector("_primaryViewController")))
                {
					cw = w;
                    break;
                }
            }

			// Without a split view root the first window with a root controller is followed; a
			// program without windows has no screens to observe.
			if (cw == null)
				cw = windows.FirstOrDefault();
			if (cw == null)
				return;

			this.uiWindowObserver = new UIWindowObserver(ref cw);

            this.uiWindowObserver.ViewControllerChanged += UIWindowObserverOnViewControllerChanged;
			// Reports the current view once, to anyone who subscribed after construction but
			// before this UI task ran.
			if (this.ViewControllerChanged != null)
				this.ViewControllerChanged(this, CurrentView);
		}

		void UIWindowObserverOnViewControllerChanged(object sender, UIViewController uiViewController)
		{
			if (this.ViewControllerChanged != null)
				this.ViewControllerChanged(sender, uiViewController);	
		}

		private void InvokeOnUIThread(Action action)
		{
			var uiThreadTask = new Task(action);
			uiThreadTask.Start(UIScheduler.Shared);
			// A fault in the scheduled action is passed to the exception catchers instead of being
			// left unobserved.
			uiThreadTask.ContinueWith(t => InsightsCore.ExceptionCatchers.ProcessUnhandledException(t.Exception), TaskContinuationOptions.OnlyOnFaulted);			
		}

		public void Dispose()
		{
			// This only stops forwarding; the window observer itself is not disposed.
			if (this.uiWindowObserver != null)
                this.uiWindowObserver.ViewControllerChanged -= UIWindowObserverOnViewControllerChanged;
		}

		protected virtual void OnViewChanged(UIViewController view)
		{
			if (ViewControllerChanged != null)
				ViewControllerChanged(this, view);
		}
	}
}
