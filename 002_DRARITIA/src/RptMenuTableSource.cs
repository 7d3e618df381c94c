using System.Collections.Generic;
using Foundation;
using UIKit;
using MonoTouch.Dialog;
using CoreGraphics;
using System.Drawing;

namespace DRARITIA
{
	public class RptMenuTableSource : UITableViewSource
	{

		private List<string> tableItems;
		private string cellIdentifier = "TableCell";

		/// <summary>
		/// The parent controller is accepted but not kept; only the item list is stored.
		/// </summary>
		public RptMenuTableSource (List<string> items, ReportesViewController parent)
		{

			tableItems = items;

		}

		#region Table Methods
		public override void AccessoryButtonTapped (UITableView tableView, NSIndexPath indexPath)
		{

		}
		#endregion
		#region Table Selection

		public override void RowSelected (UITableView tableView, NSIndexPath indexPath)
		{

            // Matches the row's text exactly, so renaming a menu entry silently sends it to
            // default. Every case currently does nothing.
            switch ((string)tableItems [indexPath.Row])
            {
                case "Ventas por Region":
                    break;
                case "Ventas por Vendedor":
                    break;
                case "Ventas por Categoria de Cliente":
                    break;
                case "Pronostico Venta":
                    break;
                case "Status prospeccion venta":
                    break;
				case "Ruta de Visitas":
					break;
                default:
                    break;
            }
		}

		#endregion





	}

}
