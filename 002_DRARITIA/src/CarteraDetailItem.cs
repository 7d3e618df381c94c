/*
 * Plain row record: label, value text, value color and image name.
 */
using UIKit;
using CoreGraphics;

namespace DRARITIA
{
	public class CarteraDetailItem {
		public string ItemDescription;
		public string ItemValue;
		public UIColor ItemValueColor;
		public string ItemImage;
	}
}
