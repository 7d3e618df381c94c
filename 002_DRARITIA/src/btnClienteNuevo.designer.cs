using System;
using UIKit;
using TelerikUI;
using Foundation;
using ObjCRuntime;

namespace DRARITIA
{
	[Register ("btnClienteNuevo")]
	internal class btnClienteNuevo : UIButton
	{
		public btnClienteNuevo(IntPtr handle) : base(handle)
		{
		}
		
		void ReleaseDesignerOutlets()
		{
		}
	}
}
