using System.Collections.Generic;
using UIKit;
using CoreGraphics;

namespace DRARITIA
{
	/// <summary>
	/// Holds the rows a table view shows; the list is kept by reference, not copied.
	/// </summary>
	public class CarteraDetailTableSource : UITableViewSource
	{
		List<CarteraDetailItem> data;

		public CarteraDetailTableSource (List<CarteraDetailItem> data)
		{
			this.data = data;
		}
	}
}
