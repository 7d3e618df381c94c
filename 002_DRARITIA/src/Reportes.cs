/*
 * The reports model: the indicators listed on the reports screen and the handler that opens the
 * executive report of the row's user (kept in Reportes.ejecutivo). ReportesTableSource shows one
 * row per indicator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Foundation;
using UIKit;

namespace DRARITIA
{
    public class Indicador
    {
        public string user { get; set; }
        public string strIdOficinaSVM { get; set; }
        public string Nombre { get; set; }
        public string Valor { get; set; }
    }

    public class Reportes
    {
        /// <summary>
        /// Static so the report screen can read the chosen row when its fields are initialised;
        /// RowSelected sets it before invoking the handler.
        /// </summary>
        public static Indicador ejecutivo;

        public List<Indicador> listaDeIndicadores;
        /// <summary>
        /// Optional; the Task it returns is discarded, not awaited.
        /// </summary>
        public Func<Task> handlerUsuarios;
    }

    public class ReportesTableSource : UITableViewSource
    {
        Reportes reportes;
        /// <summary>
        /// Empty until Root runs, so the table shows no rows before then.
        /// </summary>
        List<string> rows = new List<string>();

        public ReportesTableSource(Reportes reportes)
        {
            this.reportes = reportes;
        }

        public void Root()
        {
            // An indicator with user u1, Nombre Ventas and Valor 10 gives the row "u1 - Ventas:
            // 10".
            rows = reportes.listaDeIndicadores.Select(i => i.user + " - " + i.Nombre + ": " + i.Valor).ToList();
        }

        public override nint RowsInSection(UITableView tableview, nint section)
        {
            return rows.Count;
        }

        public override UITableViewCell GetCell(UITableView tableView, NSIndexPath indexPath)
        {
            var cell = new UITableViewCell(UITableViewCellStyle.Default, "Indicador");
            cell.TextLabel.Text = rows[indexPath.Row];
            return cell;
        }

        public override void RowSelected(UITableView tableView, NSIndexPath indexPath)
        {
            // The row index maps to listaDeIndicadores because Root keeps its order with one row
            // per indicator; changing the list after Root breaks that match.
            Reportes.ejecutivo = reportes.listaDeIndicadores[indexPath.Row];
            reportes.handlerUsuarios?.Invoke();
        }
    }
}
