using System;
using System.Threading.Tasks;
using UIKit;

namespace DRARITIA
{
	/// <summary>
	/// Runs work off the UI thread for a screen, showing the network indicator meanwhile.
	/// </summary>
	public class InvokeInBackgroundHelper
	{
		UIViewController owner;

		public InvokeInBackgroundHelper(UIViewController owner)
		{
			this.owner = owner;
		}

		/// <summary>
		/// Runs the first action, then the second, in the background.
		/// </summary>
		public void Invoke(Action<object, EventArgs> primero, Action<object, EventArgs> segundo)
		{
			UIApplication.SharedApplication.NetworkActivityIndicatorVisible = true;
			Task.Run(() => {
				primero(owner, EventArgs.Empty);
				segundo(owner, EventArgs.Empty);
				owner.InvokeOnMainThread(() => UIApplication.SharedApplication.NetworkActivityIndicatorVisible = false);
			});
		}
	}
}
