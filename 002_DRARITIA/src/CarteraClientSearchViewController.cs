using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;

using Foundation;
using UIKit;

using DRARITIA.Entity;
using DRARITIA.Business;

namespace DRARITIA
{
	[Register("CarteraClientSearchViewController")]
	partial class CarteraClientSearchViewController : UIViewController
	{
		public CarteraClientSearchViewController(IntPtr handle) : base(handle)
		{
		}

		#region UIViewController Methods

		public override void ViewDidLoad()
		{
			base.ViewDidLoad();
			tableMain.Source = new CarteraClientesTableSource(this);

			searchMain.TextChanged += (s, e) =>
			{
				lblSubTitle.Text = "Resultado " + e.SearchText;
			};

			searchMain.CancelButtonClicked += (sender, e) =>
			{
				NavigationController.PopViewController(true);
			};

			searchMain.SearchButtonClicked += (sender, e) =>
			{
				View.EndEditing(true);

				((CarteraClientesTableSource)tableMain.Source).items = Clientes.GetClientsUniversal(searchMain.Text);
				tableMain.ReloadData();
			};
		}

		#endregion

		#region Methods

		protected void LoadClientes(bool reload)
		{
			RefineSearchItems();
		}

		protected void RefineSearchItems()
		{
		}

		#endregion

		#region Events

		public override void PrepareForSegue(UIStoryboardSegue segue, NSObject sender)
		{
			base.PrepareForSegue(segue, sender);
		}

		#endregion

		#region TableView

		protected partial class CarteraClientesTableSource : UITableViewSource
		{
			public List<DBCliente> items = new List<DBCliente>();

			public CarteraClientesTableSource(CarteraClientSearchViewController parent)
			{
			}

			public override nint RowsInSection(UITableView tableview, nint section)
			{
				return items.Count;
			}

			public override UITableViewCell GetCell(UITableView tableView, NSIndexPath indexPath)
			{
				var cell = new UITableViewCell(UITableViewCellStyle.Subtitle, "Cell");
				cell.TextLabel.Text = items[indexPath.Row].ClienteName;
				cell.DetailTextLabel.Text = items[indexPath.Row].ClienteId + " " + items[indexPath.Row].City;
				return cell;
			}

			public override void RowSelected(UITableView tableView, NSIndexPath indexPath)
			{
				tableView.DeselectRow(tableView.IndexPathForSelectedRow, true);
			}
		}

		#endregion

		[Outlet]
		[GeneratedCode("iOS Designer", "1.0")]
		UILabel lblSubTitle { get; set; }

		[Outlet]
		[GeneratedCode("iOS Designer", "1.0")]
		UISearchBar searchMain { get; set; }

		[Outlet]
		[GeneratedCode("iOS Designer", "1.0")]
		UITableView tableMain { get; set; }

		void ReleaseDesignerOutlets()
		{
			if (lblSubTitle != null)
			{
				lblSubTitle.Dispose();
				lblSubTitle = null;
			}

			if (searchMain != null)
			{
				searchMain.Dispose();
				searchMain = null;
			}

			if (tableMain != null)
			{
				tableMain.Dispose();
				tableMain = null;
			}
		}
	}		
}
