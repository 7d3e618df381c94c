using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Drawing;

using Foundation;
using UIKit;

using DRARITIA.Business;
using DRARITIA.Entity;

namespace DRARITIA
{
	[Register("CarteraViewController")]
	class CarteraViewController : UIViewController
	{
		public int mercadoIdFilter { get; set; }
		public string mercadoIdName { get; set; }

		public int regionIdFilter { get; set; }
		public string regionIdName { get; set; }

		public CarteraViewController(System.IntPtr handle) : base(handle)
		{
		}

		public override void ViewDidLoad()
		{
			base.ViewDidLoad();
			SetupButtons();

			LoadMercados();
		}

		public void ReloadData(bool reload)
		{
			var index = -1;

			LoadData(reload, index);
		}

		public void SelectItem(int index)
		{
			if (tableMain.Source != null)
				((CarteraRegionTableSource)tableMain.Source).CurrentIndex = index;

			tableMain.ReloadData();
			tableMain.SelectRow(NSIndexPath.FromRowSection(index, 0), false, UITableViewScrollPosition.Top);
		}

		void SetupButtons()
		{
			var menuButtons = viewMenu.Subviews;
			foreach (var item in menuButtons)
			{
				if (item is UIButton)
				{
					CustomCoreGraphic.DrawCustomBorderForView(item as UIButton, UIColor.White, 1, UIRectCorner.TopLeft | UIRectCorner.TopRight);
					((UIButton)item).SetTitle(GlobalSettings.Cartera.Name, UIControlState.Normal);

					((UIButton)item).TouchUpInside += (sender, e) =>
					{
						ClearCharts();
						GlobalSettings.Cartera = DRARITIA.Entity.CarteraFilter.Mercado;
						LoadMercados();
					};
					break;
				}
			}

			CustomCoreGraphic.DrawCustomBorderForView(viewChart, UIColor.White, 0, UIRectCorner.TopLeft | UIRectCorner.TopRight);
		}

		public override void PrepareForSegue(UIStoryboardSegue segue, NSObject sender)
		{
			base.PrepareForSegue(segue, sender);
			var filter = segue.DestinationViewController as CarteraMercadoFilterViewController;
			if (filter != null)
				filter.vc = this;
		}

		void SetupChart()
		{
		}

		void ClearCharts()
		{
		}

		void LoadMercados()
		{
			CarteraFilter cartera;
			if (GlobalSettings.Cartera == CarteraFilter.Mercado)
				cartera = CarteraFilter.Mercado;
			else
				cartera = CarteraFilter.Region;

			var datos = Reports.GetMercado(Utilities.UserCurrent, cartera);

			if (tableMain.Source == null)
				tableMain.Source = new CarteraRegionTableSource(this, 0);
			((CarteraRegionTableSource)tableMain.Source).CurrentIndex = 0;
			((CarteraRegionTableSource)tableMain.Source).type = 0;
			((CarteraRegionTableSource)tableMain.Source).items = datos;

			tableMain.ReloadData();
		}

		public void LoadRegiones()
		{
			var cartera = GlobalSettings.Cartera;

			var datos = Reports.GetRegiones(Utilities.UserCurrent, cartera, mercadoIdFilter);

			if (tableMain.Source == null)
				tableMain.Source = new CarteraRegionTableSource(this, 1);
			((CarteraRegionTableSource)tableMain.Source).CurrentIndex = 0;
			((CarteraRegionTableSource)tableMain.Source).type = 1;
			((CarteraRegionTableSource)tableMain.Source).items = datos;

			tableMain.ReloadData();
		}

		void LoadData(bool reload, int type)
		{
			if (type == 0)
			{
				LoadMercadoData(reload);
			}
			else
			{
				LoadRegionData(reload);
			}
		}

		void LoadMercadoData(bool reload)
		{
		}

		void LoadRegionData(bool reload)
		{
			if (tableMain.Source == null)
				tableMain.Source = new CarteraRegionTableSource(this, 0);

			var selectedIndex = ((CarteraRegionTableSource)tableMain.Source).CurrentIndex;
			if (selectedIndex >= 0)
			{
				var parent = ((CarteraRegionTableSource)tableMain.Source).items[selectedIndex];

				var cartera = CarteraFilter.Region;

				var datos = Reports.GetRegiones(Utilities.UserCurrent, cartera);
			}
		}

		[Outlet]
		[GeneratedCode("iOS Designer", "1.0")]
		UILabel lblSubTitle { get; set; }

		[Outlet]
		[GeneratedCode("iOS Designer", "1.0")]
		UILabel lblTitle { get; set; }

		[Outlet]
		[GeneratedCode("iOS Designer", "1.0")]
		UITableView tableMain { get; set; }

		[Outlet]
		[GeneratedCode("iOS Designer", "1.0")]
		UIView viewChart { get; set; }

		[Outlet]
		[GeneratedCode("iOS Designer", "1.0")]
		UIScrollView viewMenu { get; set; }

		void ReleaseDesignerOutlets()
		{
			if (lblSubTitle != null)
			{
				lblSubTitle.Dispose();
				lblSubTitle = null;
			}

			if (lblTitle != null)
			{
				lblTitle.Dispose();
				lblTitle = null;
			}

			if (tableMain != null)
			{
				tableMain.Dispose();
				tableMain = null;
			}

			if (viewChart != null)
			{
				viewChart.Dispose();
				viewChart = null;
			}

			if (viewMenu != null)
			{
				viewMenu.Dispose();
				viewMenu = null;
			}
		}

		public class CarteraRegionTableSource : UITableViewSource
		{
			public List<CarteraFilterRegion> items;

			CarteraViewController parentController;

			public int type;

			public int CurrentIndex;

			public CarteraRegionTableSource(CarteraViewController parent, int type)
			{
				this.parentController = parent;
				this.type = type;
			}

			public override nint RowsInSection(UITableView tableview, nint section)
			{
				return items.Count;
			}

			public override UITableViewCell GetCell(UITableView tableView, NSIndexPath indexPath)
			{
				var item = items[indexPath.Row];
				var cell = new UITableViewCell(UITableViewCellStyle.Value1, "Cell");
				cell.TextLabel.Text = item.Name;
				cell.DetailTextLabel.Text = string.Format("Corriente {0:C0} | 1-30 {1:C0} | 31-60 {2:C0} | 61-90 {3:C0} | 91-120 {4:C0} | +120 {5:C0} | Cartera {6:C0} | Contado {7:C0} | Crédito {8:C0}",
					item.Corriente, item.Hasta30, item.De31Hasta60, item.De61Hasta90, item.De91Hasta120, item.Mas120, item.Cartera, item.VtasContado, item.VtasCredito);
				return cell;
			}

			public override void AccessoryButtonTapped(UITableView tableView, NSIndexPath indexPath)
			{
			}			
			public override void RowSelected(UITableView tableView, NSIndexPath indexPath)
			{
				CarteraFilter cartera;
				if (type == 0)
				{
					var menuButtons = parentController.viewMenu.Subviews;
					foreach (var item in menuButtons)
					{
						if (item is UIButton)
						{
							if (parentController.regionIdFilter == 0)
							{
								cartera = CarteraFilter.Mercado;
								GlobalSettings.Cartera = CarteraFilter.Region;
							}
							else
							{
								cartera = CarteraFilter.Region;
								GlobalSettings.Cartera = CarteraFilter.Detalle;
							}
							
							var btnTitle = items[indexPath.Row].Name;
							parentController.mercadoIdFilter = items[indexPath.Row].CategoryId;
							parentController.mercadoIdName = btnTitle;
							((UIButton)item).SetTitle(items[indexPath.Row].Name, UIControlState.Normal);

							((UIButton)item).TouchUpInside += (sender, e) =>
							{
								parentController.ClearCharts();
								GlobalSettings.Cartera = DRARITIA.Entity.CarteraFilter.Mercado;
								parentController.LoadMercados();
							};
							break;
						}
					}
					CurrentIndex = indexPath.Row;
					parentController.LoadRegiones();
				}
				else
				{
					cartera = CarteraFilter.Mercado;
					var datos = Reports.GetReportCarteraWithSKUs(Utilities.UserCurrent, items[indexPath.Row], cartera);
					var detail = (CarteraDetailsViewController)parentController.Storyboard.InstantiateViewController("CarteraDetailsViewController");
					detail.Title = items[indexPath.Row].Name;
					detail.items = datos;
					parentController.PresentViewController(detail, true, null);
					
				}
			}
		}
	}
}
