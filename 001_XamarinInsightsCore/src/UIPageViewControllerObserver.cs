/*
 * Observes a page view controller. Its current view is the last controller in ViewControllers, or
 * null when there is none, and hasChildren is true exactly when such a view exists.
 */
using System;
using UIKit;

namespace Xamarin.InsightsCore
{
	class UIPageViewControllerObserver : IUIObserver, IDisposable
	{
		public event EventHandler<UIViewController> ViewControllerChanged;

		public bool hasChildren { get { return CurrentView != null; } }

		public UIViewController CurrentView { get { return controller.ViewControllers.Length > 0 ? controller.ViewControllers[controller.ViewControllers.Length - 1] : null; } }
		/// <summary>
		/// Builds a new leaf observer around the page controller itself on every read.
		/// </summary>
		public IUIObserver CurrentUIObserver { get { UIViewController viewController = controller; return new UIViewControllerObserver(ref viewController); } }

		readonly UIPageViewController controller;

		public UIPageViewControllerObserver(ref UIPageViewController controller)
		{
			this.controller = controller;

			TreeMarker.MarkAsIgnored(controller);
		}

		public void Dispose()
		{

		}

		protected virtual void OnViewChanged(UIViewController view)
		{
			if (ViewControllerChanged != null)
				ViewControllerChanged(this, view);
		}
	}
}
