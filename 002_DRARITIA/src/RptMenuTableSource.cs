/*
 * Feeds a report menu table from a list of strings, one row per string in list order, and acts on
 * row taps. RowSelected matches the tapped row's text against fixed titles. The three sales titles
 * call ShowVentas, which builds VentasTabBarController from the Main storyboard, selects a tab and
 * makes it the content of AppDelegate.mainFrostedViewController.
 */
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

		public RptMenuTableSource (List<string> items, ReportesViewController parent)
		{

			tableItems = items;

		}

		#region Table Methods
		public override nint RowsInSection (UITableView tableview, nint section)
		{
			return tableItems.Count;
		}

		public override UITableViewCell GetCell (UITableView tableView, NSIndexPath indexPath)
		{
			var cell = new UITableViewCell (UITableViewCellStyle.Default, cellIdentifier);
			cell.TextLabel.Text = tableItems [indexPath.Row];
			return cell;
		}

		/// <summary>
		/// A new tab bar controller is built on each tap, and SelectedIndex is set before it
		/// becomes the visible content. Example: "Ventas por Vendedor" passes 2, the third tab, and
		/// index 0 is never chosen from this menu.
		/// </summary>
		void ShowVentas (int tab)
		{
			var ventas = UIStoryboard.FromName ("Main", null).InstantiateViewController ("VentasTabBarController") as UITabBarController;
			ventas.SelectedIndex = tab;
			AppDelegate.mainFrostedViewController.ContentViewController = ventas;
		}

		public override void AccessoryButtonTapped (UITableView tableView, NSIndexPath indexPath)
		{

		}
		#endregion
		#region Table Selection

		public override void RowSelected (UITableView tableView, NSIndexPath indexPath)
		{

            // Matches the row's text exactly, so renaming a menu entry silently sends it to
            // default. The last three have no screen yet.
            switch (tableItems [indexPath.Row])
            {
                case "Ventas por Region":
                    ShowVentas (1);
                    break;
                case "Ventas por Vendedor":
                    ShowVentas (2);
                    break;
                case "Ventas por Categoria de Cliente":
                    ShowVentas (3);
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
