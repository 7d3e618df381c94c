/*
 * Observes a split view controller through its detail controller. At construction, ObserverFactory
 * makes a child observer for that controller, and the child's view changes are passed on as this
 * observer's own. The detail controller is looked at only once, when this observer is constructed.
 */
using System;
using UIKit;

namespace Xamarin.InsightsCore
{
	class UISplitViewControllerObserver : IUIObserver, IDisposable
	{
		public event EventHandler<UIViewController> ViewControllerChanged;
		private readonly IDisposable observer;
		private readonly UISplitViewController controller;
		private IUIObserver childObserver;

		public bool hasChildren { get { return childObserver != null; } }
		/// <summary>
		/// With no detail controller there is no child and this dereferences null, so check
		/// hasChildren first.
		/// </summary>
		public UIViewController CurrentView { get { return this.childObserver.CurrentView; } }
		public IUIObserver CurrentUIObserver { get { return childObserver; } }

		public UISplitViewControllerObserver(ref UISplitViewController controller)
		{
			this.controller = controller;

			TreeMarker.MarkAsIgnored(controller);

			var viewController = controller.DetailViewController;
            if (viewController != null)
                HookUpChildViewChangeEvent(viewController);
		}

		private void HookUpChildViewChangeEvent(UIViewController viewController)
		{
			this.childObserver = ObserverFactory.CreateObserver(viewController);
            this.childObserver.ViewControllerChanged += ChildObserverViewControllerChanged;
		}

		void ChildObserverViewControllerChanged(object sender, UIViewController uiViewController)
        {
            OnViewChanged(uiViewController);
        }

		public void Dispose()
		{
			// Unhooks and disposes the child so it stops calling back into this observer.
			if (this.childObserver != null)
			{
				this.childObserver.ViewControllerChanged -= ChildObserverViewControllerChanged;
				this.childObserver.Dispose();
			}
		}

		protected virtual void OnViewChanged(UIViewController view)
		{
			if (ViewControllerChanged != null)
				ViewControllerChanged(this, view);
		}
	}
}
