/*
 * Creates the shared Utils.LoadingOverlay over the whole screen at 0.8 alpha and adds it to this
 * view, where later Show and Hide calls act on it.
 */
using Foundation;
using System;
using UIKit;
using DRARITIA.Tools;

namespace DRARITIA
{
    [Register ("InitialScreenViewController")]
    class InitialScreenViewController : UIViewController
    {
        public InitialScreenViewController(IntPtr handle) : base(handle)
        {
        }

		public override void ViewDidLoad ()
		{
			base.ViewDidLoad ();

            Utils.LoadingOverlay = new LoadingOverlay(UIScreen.MainScreen.Bounds, "Preparando el sistema.", (nfloat)0.8);
            this.View.Add(Utils.LoadingOverlay);
            
        }

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
