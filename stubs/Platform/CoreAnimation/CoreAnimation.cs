// Stand-in for the iOS binding surface (CoreAnimation layers), written from the project's calls:
// a view's layer keeps its border and corner settings.
using CoreGraphics;
using Foundation;

namespace CoreAnimation
{
	public class CALayer : NSObject
	{
		public CGColor BorderColor { get; set; }
		public nfloat BorderWidth { get; set; }
	}
}
