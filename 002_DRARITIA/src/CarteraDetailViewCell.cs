using Foundation;
using UIKit;

using DRARITIA.Business;
using DRARITIA.Entity;

namespace DRARITIA
{
	/// <summary>
	/// Exposes this class to the Objective-C runtime under this name, so storyboards can
	/// instantiate it.
	/// </summary>
	[Register("CarteraDetailViewCell")]
	class CarteraDetailViewCell : UITableViewCell
	{
		#region Methods

		public void UpdateData(CarteraDetailItem item)
		{
		}

		#endregion

		void ReleaseDesignerOutlets()
		{
		}
	}
}
