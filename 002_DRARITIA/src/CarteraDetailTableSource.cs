/*
 * Feeds a UIKit table from a list of detail items, one row per item, each shown in a reused cell.
 */
using System.Collections.Generic;
using Foundation;
using UIKit;
using CoreGraphics;

namespace DRARITIA
{
	public class CarteraDetailTableSource : UITableViewSource
	{
		List<CarteraDetailItem> data;

		public CarteraDetailTableSource (List<CarteraDetailItem> data)
		{
			this.data = data;
		}

		public override nint RowsInSection(UITableView tableview, nint section)
		{
			return data.Count;
		}

		public override UITableViewCell GetCell(UITableView tableView, NSIndexPath indexPath)
		{
			// The table needs a CarteraDetailViewCell registered under this identifier beforehand.
			var cell = (CarteraDetailViewCell)tableView.DequeueReusableCell("CarteraDetailViewCell");
			cell.UpdateData(data[indexPath.Row]);
			return cell;
		}
	}
}
