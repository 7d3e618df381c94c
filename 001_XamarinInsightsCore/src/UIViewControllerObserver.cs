/*
 * Leaf observer for a single view controller. It has no children and no nested observer, and its
 * current view stays fixed to the controller it was built with.
 */
using System;
using UIKit;
using Foundation;

namespace Xamarin.InsightsCore
{
	internal class UIViewControllerObserver : IUIObserver, IDisposable
	{
		public event EventHandler<UIViewController> ViewControllerChanged;

		public bool hasChildren { get { return false; } }

		public UIViewController CurrentView { get; private set; }
		public IUIObserver CurrentUIObserver { get { return null; } }

		public UIViewControllerObserver(ref UIViewController controller)
		{
			TreeMarker.MarkAsIgnored(controller);

			this.CurrentView = controller;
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
