/*
 * Reports screen. It builds a Reportes model whose handler opens an executive report with per-user
 * indicators. It then shows a fresh shared overlay while the indicators download, hides it, and
 * binds the table to a source built from that model.
 */
using System;

using Foundation;
using UIKit;
using DRARITIA.Tools;

namespace DRARITIA
{
    [Register("ReportesViewController")]
    public partial class ReportesViewController : UIViewController
    {
        public ReportesViewController(IntPtr handle) : base(handle)
        {
        }

        public override async void ViewDidLoad ()
        {
            base.ViewDidLoad ();
            tableMenu.Source = new RptMenuTableSource(new System.Collections.Generic.List<string> { "Ventas por Region", "Ventas por Vendedor", "Ventas por Categoria de Cliente", "Pronostico Venta", "Status prospeccion venta", "Ruta de Visitas" }, this);
            
            // Utils.Indicadores is read here, before GetIndicadores below refills that same list.
            Reportes reportes = new Reportes { listaDeIndicadores = Utils.Indicadores, handlerUsuarios = async () => {
                UIStoryboard storyboard = UIStoryboard.FromName("Reportes", null);
                    ReporteEjecutivoFoundViewController view = storyboard.InstantiateViewController("ReporteEjecutivoFoundViewController") as ReporteEjecutivoFoundViewController;
                    await Utils.GetIndicadoresPorUsuario(view.ejecutivo.user,view.ejecutivo.strIdOficinaSVM.ToString(), Utils.strCanal,Application.strJefeVentaComercial);
                    this.PresentViewController(view, true, null);
                } };
            // Replaces the shared overlay, so later Hide calls on Utils.LoadingOverlay act on this
            // instance.
            Utils.LoadingOverlay = new LoadingOverlay(UIScreen.MainScreen.Bounds, "Preparando el sistema.");
            this.View.Add(Utils.LoadingOverlay);
            await Utils.GetIndicadores();
            Utils.LoadingOverlay.Hide();
            var reportesSource = new ReportesTableSource(reportes);
            tableReports.Source = reportesSource;
            reportesSource.Root();
        }


        #region User Actions

        void ReleaseDesignerOutlets()
        {
        }
        #endregion
    }
}
