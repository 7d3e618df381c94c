/*
 * Executive report (storyboard "Reportes"): the indicators of the executive chosen on the reports
 * screen, as downloaded by Utils.GetIndicadoresPorUsuario before this screen is presented.
 */
using System;
using Foundation;
using UIKit;

namespace DRARITIA
{
    [Register("ReporteEjecutivoFoundViewController")]
    public class ReporteEjecutivoFoundViewController : UIViewController
    {
        public Indicador ejecutivo = Reportes.ejecutivo;

        [Outlet]
        UILabel lblEjecutivo { get; set; }

        [Outlet]
        UITableView tableIndicadores { get; set; }

        protected ReporteEjecutivoFoundViewController(IntPtr handle) : base(handle)
        {
        }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();
            lblEjecutivo.Text = ejecutivo.user;
            var source = new ReportesTableSource(new Reportes { listaDeIndicadores = Utils.IndicadoresPorUsuario });
            tableIndicadores.Source = source;
            source.Root();
        }

        [Action("btnCerrar_TouchUpInside:")]
        void btnCerrar_TouchUpInside(UIButton sender)
        {
            DismissViewController(true, null);
        }
    }
}
