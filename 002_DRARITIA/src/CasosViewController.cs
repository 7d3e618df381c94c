using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;
using UIKit;

namespace DRARITIA
{
	/// <summary>
	/// The cases screen: a tab bar whose first tab is a navigation controller around the list of
	/// the stored cases, so the case detail can hide the tab bar and pop back to the list.
	/// </summary>
	[Register("CasosViewController")]
	public class CasosViewController : UITabBarController
	{
		protected CasosViewController(IntPtr handle) : base(handle)
		{
		}
	}

	/// <summary>
	/// The stored cases, one row each with its number, client and status; a row opens the case.
	/// </summary>
	[Register("CasosListViewController")]
	public class CasosListViewController : UIViewController
	{
		[Outlet]
		public UITableView tableCasos { get; set; }

		protected CasosListViewController(IntPtr handle) : base(handle)
		{
		}

		public override void ViewDidLoad()
		{
			base.ViewDidLoad();

			// Comments are added by a screen that closes through the main navigation controller.
			AppDelegate.mainNavigationController = NavigationController;
		}

		public override void ViewDidAppear(bool animated)
		{
			base.ViewDidAppear(animated);

			// Read again each time, so a status saved in the detail shows on return.
			tableCasos.Source = new CasosTableSource(this, GlobalSettings.DBConnection.Table<DBCaso>().OrderBy(c => c.CaseNum).ToList());
			tableCasos.ReloadData();
		}

		class CasosTableSource : UITableViewSource
		{
			CasosListViewController owner;
			List<DBCaso> casos;
			List<DBStatusAtencion> status;

			public CasosTableSource(CasosListViewController owner, List<DBCaso> casos)
			{
				this.owner = owner;
				this.casos = casos;
				status = GlobalSettings.DBConnection.Table<DBStatusAtencion>().ToList();
			}

			public override nint RowsInSection(UITableView tableview, nint section)
			{
				return casos.Count;
			}

			public override UITableViewCell GetCell(UITableView tableView, NSIndexPath indexPath)
			{
				var caso = casos[indexPath.Row];
				var atencion = status.FirstOrDefault(s => s.Id.ToString() == caso.StatusAtencion);
				var cell = tableView.DequeueReusableCell("Caso") ?? new UITableViewCell(UITableViewCellStyle.Default, "Caso");
				cell.TextLabel.Text = caso.CaseNum + "  " + caso.CustomerName + "  " + caso.CaseStatus + (atencion == null ? "" : " / " + atencion.Descr);
				return cell;
			}

			public override void RowSelected(UITableView tableView, NSIndexPath indexPath)
			{
				owner.NavigationController.PushViewController(new CasoEditViewController(casos[indexPath.Row]), true);
			}
		}
	}
}
