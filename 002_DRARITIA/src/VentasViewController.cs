/*
 * Shows yearly sales as a table plus pie charts, one level per tab of the enclosing tab bar
 * controller: market, region, vendor and customer. ReloadData picks the level from the selected
 * tab, sets the titles and starts an async chart load, then fills that level's list from
 * ActionServicio; the chart loader waits briefly and turns the list into pie slices, while the
 * customer chart comes from two HTTP requests instead. An accessory tap calls SelectItem, which
 * moves to the next tab and copies period and filters into that tab's controller. The filter
 * screens get this controller through PrepareForSegue, write month, year and filters into it and
 * call ReloadData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;
using UIKit;
using System.Threading.Tasks;
using SQLite;
using TelerikUI; // Telerik Chart & Graph Framework
using XamDialogs;
using CoreGraphics;
using System.Net;
using System.IO;
using Newtonsoft.Json;
using Xamarin;

namespace DRARITIA
{
    partial class VentasViewController : UIViewController
    {
        #region Public Properties
        /// <summary>
        /// Month of the period shown, 1 to 12; the filter screens read monthNamesShort[month - 1],
        /// so a value outside that range fails there.
        /// </summary>
        public int month { get; set; }

        /// <summary>
        /// Year as text; it is passed to the service calls and, in LoadClienteData, parsed with
        /// Convert.ToInt32 to get the previous year.
        /// </summary>
        public string year { get; set; }

        public int monthRegion { private get; set; }

        public string yearRegion { private get; set; }

        public int monthVendedor { private get; set; }

        public string yearVendedor { private get; set; }

        public int monthCliente { private get; set; }

        /// <summary>
        /// Year shown in the subtitles; the filter screens and LoadClienteData set it equal to
        /// year.
        /// </summary>
        public string yearCliente { private get; set; }

        /// <summary>
        /// Id of the market the region and vendor lists are narrowed to; null or blank means no
        /// market filter.
        /// </summary>
        public string mercadoIdFilter { private get; set; }

        /// <summary>
        /// Market name shown in the subtitle; the region filter screen looks this name up in the
        /// local DBMercado table to get mercadoIdFilter.
        /// </summary>
        public string mercadoIdName { get; set; }

        /// <summary>
        /// Id of the region whose vendors are listed; in LoadVendedores it takes precedence over
        /// mercadoIdFilter.
        /// </summary>
        public string regionIdFilter { private get; set; }

        public string regionIdName { get; set; }

        /// <summary>
        /// Id of the vendor whose row is preselected on the vendor tab; while it is set, no TOTAL
        /// row is added there.
        /// </summary>
        public string vendedorIdFilter { private get; set; }

        public string vendedorIdName { get; set; }

        /// <summary>
        /// Highest Venta seen by any list load of this controller; it starts at 0 and the code here
        /// only ever raises it.
        /// </summary>
        public int maxVentaCliente { get; set; }
        #endregion
        #region Private Vars
        /// <summary>
        /// Per-level lists read by the table sources and the chart loaders; each stays null until
        /// its Load method runs, which replaces it with a new list.
        /// </summary>
        private List<DBVentasAnualesMercado> ventasMercados;
        private List<DBVentasAnualesRegion> ventasRegiones;
        private List<DBVentasAnualesVendedor> ventasVendedores;
        private List<DBVentasAnualesCliente> ventasClientes;
        #endregion
        #region Constructors
        public VentasViewController(IntPtr handle) : base(handle)
        {            
            // Starts on today's month, and year and yearCliente share one string made from
            // Utilities.Year.
            month = DateTime.Today.Month;
            year = yearCliente = Utilities.Year.ToString();
        }
        #endregion
        #region Override Methods
        public override void ViewDidLoad()
        {
            base.ViewDidLoad();
            // SetupChart has to run before the first reload, because every chart loader reaches
            // the charts through viewChart.Subviews[0].
            SetupButtons();
            SetupChart();
            // Each tab loads its own level; the chart is drawn after the list load.
            ReloadData(true);
        }
        #endregion
        #region Public Methods
        public void ReloadData(bool reload)
        {
            // In each case the Show method starts the chart loader before the list is loaded; with
            // reload true the loader awaits 350 ms first, so the Load call that follows has
            // already replaced the list when the loader reads it.
            switch ((int)TabBarController.SelectedIndex)
            {
                case 0:
                    ShowMercado(reload);
                    LoadMercados();
                    break;
                case 1:
                    ShowRegion(reload);
                    LoadRegiones();
                    break;
                case 2:
                    ShowVendedor(reload);
                    LoadVendedores();
                    break;
                // The customer tab has no list load; its chart and subtitle come from ShowCliente
                // alone.
                case 3:
                    ShowCliente(reload);
                    break;
            }
        }

        /// <summary>
        /// Drills down from the current tab to the next one. Only the filter for the tapped level
        /// is kept, and the others are cleared, so at most one level filter is active. The index is
        /// a table row, so when no filter was active row 0 is the inserted TOTAL entry. Changing
        /// SelectedIndex switches the tab, whose controller then reloads with these filters.
        /// </summary>
        public void SelectItem(int index)
        {
            switch ((int)TabBarController.SelectedIndex)
            {
                case 0:
                    mercadoIdFilter = ventasMercados[index].MercadoId;
                    mercadoIdName = ventasMercados[index].Nombre;
                    regionIdFilter = null;
                    regionIdName = null;
                    vendedorIdFilter = null;
                    vendedorIdName = null;
                    TabBarController.SelectedIndex = 1;
                    break;
                case 1:
                    mercadoIdFilter = null;
                    mercadoIdName = null;
                    regionIdFilter = ventasRegiones[index].RegionId;
                    regionIdName = ventasRegiones[index].Nombre;
                    vendedorIdFilter = null;
                    vendedorIdName = null;
                    TabBarController.SelectedIndex = 2;
                    break;
                case 2:
                    mercadoIdFilter = null;
                    mercadoIdName = null;
                    regionIdFilter = null;
                    regionIdName = null;
                    vendedorIdFilter = ventasVendedores[index].VendedorId;
                    vendedorIdName = ventasVendedores[index].Nombre;
                    TabBarController.SelectedIndex = 3;
                    break;
            }
            // The next tab has its own controller: it takes this one's period and filters.
            var next = (VentasViewController)TabBarController.SelectedViewController;
            // On the customer tab no case matches, so the selected controller is still this one
            // and nothing is copied or reloaded.
            if (next != this)
            {
                next.month = month; next.year = year; next.yearCliente = yearCliente;
                next.mercadoIdFilter = mercadoIdFilter; next.mercadoIdName = mercadoIdName;
                next.regionIdFilter = regionIdFilter; next.regionIdName = regionIdName;
                next.vendedorIdFilter = vendedorIdFilter; next.vendedorIdName = vendedorIdName;
                next.ReloadData(true);
            }
        }
        #endregion
        #region Private Methods
        private void SetupButtons()
        {
            // The left inset is 200 minus the menu's width, so a menu 320 wide gets -120 and one
            // 200 wide gets 0.
            viewMenu.ContentInset = new UIEdgeInsets(0, -viewMenu.Frame.Width + 200, 0, 0);
        }

        /// <summary>
        /// Hands this controller to the filter screen before its view loads; those screens read vc
        /// in ViewDidLoad. The market and region screens are wired only while tab 0 or tab 1 is
        /// selected, the vendor and customer screens on any tab.
        /// </summary>
        public override void PrepareForSegue(UIStoryboardSegue segue, NSObject sender)
        {
            if (segue.Identifier == "ToFilter" && TabBarController.SelectedIndex == 0)
            {
                var controller = (VentasFilterViewController)segue.DestinationViewController;
                if (controller != null)
                {
                    controller.vc = this;
                }
            }
            if (segue.Identifier == "ToFilterRegion" && TabBarController.SelectedIndex == 1)
            {
                var controller = (VentasRegionFilterViewController)segue.DestinationViewController;
                if (controller != null)
                {
                    controller.vc = this;
                }
            }
            if (segue.Identifier == "ToFilterVendedor")
            {
                ((VentasVendedorFilterViewController)segue.DestinationViewController).vc = this;
            }
            if (segue.Identifier == "ToFilterCliente")
            {
                ((VentasClienteFilterViewController)segue.DestinationViewController).vc = this;
            }
        }

        /// <summary>
        /// Runs only while its own tab is selected: starts the chart load, then builds the subtitle
        /// from the filter name, or an "all" label, followed by " - VENTAS DEL " and yearCliente.
        /// </summary>
        private void ShowMercado(bool reload)
        {
            if (TabBarController.SelectedIndex == 0)
            {
                LoadMercadoData(reload);
                lblTitle.Text = "ANUAL POR MERCADO";
                lblSubTitle.Text = "VENTAS DEL " + yearCliente;
                if (String.IsNullOrWhiteSpace(mercadoIdName))
                {
                    lblSubTitle.Text = "TODOS LOS MERCADOS - " + lblSubTitle.Text;
                }
                else
                {
                    lblSubTitle.Text = mercadoIdName + " - " + lblSubTitle.Text;
                }
            }
        }

        private void ShowRegion(bool reload)
        {
            if (TabBarController.SelectedIndex == 1)
            {
                LoadRegionData(reload);
                lblTitle.Text = "ANUAL POR REGIÓN";
                lblSubTitle.Text = "VENTAS DEL " + yearCliente;
                if (String.IsNullOrWhiteSpace(regionIdName))
                {
                    lblSubTitle.Text = "TODAS LAS REGIONES - " + lblSubTitle.Text;
                }
                else
                {
                    lblSubTitle.Text = regionIdName + " - " + lblSubTitle.Text;
                }
            }
        }

        private void ShowVendedor(bool reload)
        {
            if (TabBarController.SelectedIndex == 2)
            {
                LoadVendedorData(reload);
                lblTitle.Text = "ANUAL POR PROMOTOR";
                lblSubTitle.Text = "VENTAS DEL " + yearCliente;
                if (String.IsNullOrWhiteSpace(vendedorIdName))
                {
                    lblSubTitle.Text = "TODOS LOS PROMOTORES - " + lblSubTitle.Text;
                }
                else
                {
                    lblSubTitle.Text = vendedorIdName + " - " + lblSubTitle.Text;
                }
            }
        }

        private void ShowCliente(bool reload)
        {
            // The customer subtitle carries no filter name, only the year.
            if (TabBarController.SelectedIndex == 3)
            {
                LoadClienteData(reload);
                lblTitle.Text = "ANUAL POR CLIENTE";
                lblSubTitle.Text = "VENTAS DEL " + yearCliente;
            }
        }

        private void SetupChart()
        {
            // One legend and one pie series are created here and attached below to all four
            // charts, each chart with its own PieChartDelegate.
            var legend = new TKChartLegend();
            legend.HorizontalAlignment = TKChartLegendHorizontalAlignment.Right; //Sets the legend horizontal alignment to right
            legend.ItemSpacing = 10; //Sets the legend item's spacing
            legend.Columns = 2;
            legend.AnimationMode = TKChartLegendAnimationMode.Expand;

            var pieSeries = new TKChartPieSeries();
            pieSeries.LabelStyle.LabelsPosition = TKChartSeriesLabelsPosition.Outer;
            pieSeries.LabelStyle.TextColor = UIColor.White;
            pieSeries.LabelStyle.TextFont = UIFont.FromName("Oswald-SemiBold", (nfloat)18f);
            pieSeries.LabelStyle.ConnectorStyle.ShowLine = false;

            var chart = new TKChart();

            chart.AddSeries(pieSeries); //Adds the Pie series to the chart
            chart.Legend = legend; //Sets a legend to the chart
            chart.Delegate = new PieChartDelegate(); //Sets the chart delegate

            var chart2 = new TKChart();
            var chart3 = new TKChart();
            var chart4 = new TKChart();

            chart2.AddSeries(pieSeries);
            chart2.Legend = legend;
            chart2.Delegate = new PieChartDelegate();
            chart3.AddSeries(pieSeries);
            chart3.Legend = legend;
            chart3.Delegate = new PieChartDelegate();
            chart4.AddSeries(pieSeries);
            chart4.Legend = legend;
            chart4.Delegate = new PieChartDelegate();

            // Each of the four charts gets its own wrapper, one per level name.
            var mercadoChart = new MercadoChart(chart);
            var regionChart = new RegionChart(chart2);
            var vendedorChart = new VendedorChart(chart3);
            var clienteChart = new ClienteChart(chart4);

            // The side chart takes the same four chart objects as its center, west, east and south
            // charts.
            var sideChart = new SideChart();
            sideChart.centerChart = chart;
            sideChart.westChart = chart2;
            sideChart.eastChart = chart3;
            sideChart.southChart = chart4;

            // The graph receives five entries in this order, and ClearCharts and the chart loaders
            // set data sources on Charts[0] through Charts[4].
            var graph = new Graph();
            graph.Add(mercadoChart);
            graph.Add(regionChart);
            graph.Add(vendedorChart);
            graph.Add(clienteChart);
            graph.Add(sideChart);
            graph.FrameColorScheme = GraphColorScheme.DEFAULT;

            graph.SetRowSizes(new float[] { 3, 1 });
            graph.SetColSizes(new float[] { 2, 3, 2 });
            graph.EdgeInsets = new UIEdgeInsets(3, 3, 3, 3);

            // Later code finds the graph as viewChart.Subviews[0], so no other subview may be
            // placed ahead of it.
            viewChart.AddSubview(graph);
        }

        /// <summary>
        /// Gives all five chart entries a source with no values and the label "-"; used when no
        /// value is positive, and when the customer requests throw.
        /// </summary>
        private void ClearCharts()
        {
            (viewChart.Subviews[0] as Graph).Charts[0].Chart.DataSource = new PieChartSource(null, "-");
            (viewChart.Subviews[0] as Graph).Charts[1].Chart.DataSource = new PieChartSource(null, "-");
            (viewChart.Subviews[0] as Graph).Charts[2].Chart.DataSource = new PieChartSource(null, "-");
            (viewChart.Subviews[0] as Graph).Charts[3].Chart.DataSource = new PieChartSource(null, "-");
            (viewChart.Subviews[0] as Graph).Charts[4].Chart.DataSource = new PieChartSource(null, "-");
        }

        /// <summary>
        /// Builds the market rows. Example: markets with Venta 100, 200 and 300 and no filter give
        /// a TOTAL of 600 inserted at row 0, which is selected; with mercadoIdFilter matching the
        /// market at index 1, that row is selected, the total is 400 and no TOTAL row is added.
        /// </summary>
        private void LoadMercados()
        {
            int mercadoIndex = 0;
            int totalVenta = 0;
            int totalMax = 0;
            ventasMercados = new List<DBVentasAnualesMercado>();
            var praccion = ActionServicio.GetInstance();
            DBVentasAnualesMercado ventaMercado;
            ventasMercados = praccion.getVentasAnualesMercado(year, 0, month);
            for (int i = 0; i < ventasMercados.Count; i++)
            {
                // The running maximum also counts the filtered market, because this check comes
                // before the filter test.
                if (ventasMercados[i].Venta > maxVentaCliente)
                {
                    maxVentaCliente = ventasMercados[i].Venta;
                }
                ventaMercado = ventasMercados[i];
                // The filtered market only marks the row to select and is left out of the totals;
                // every other market is summed.
                if (!String.IsNullOrWhiteSpace(mercadoIdFilter) && ventaMercado.MercadoId == mercadoIdFilter)
                {
                    mercadoIndex = i;
                }
                else
                {
                    totalVenta = totalVenta + ventasMercados[i].Venta;
                    totalMax = totalMax + ventasMercados[i].Meta;
                }
            }
            ventaMercado = new DBVentasAnualesMercado();
            ventaMercado.Nombre = "TOTAL";
            ventaMercado.Meta = totalMax;
            ventaMercado.Venta = totalVenta;
            // With a filter no TOTAL row is inserted, so mercadoIndex still matches the service
            // order; without one, mercadoIndex stays 0 and points at the inserted TOTAL row.
            if (String.IsNullOrWhiteSpace(mercadoIdFilter))
            {
                ventasMercados.Insert(0, ventaMercado);
            }
            var selectedIndexPath = NSIndexPath.FromItemSection(mercadoIndex, 0);
            // A new source is set on every load; it reads ventasMercados through this controller,
            // so the list must be complete before ReloadData.
            tableMain.Source = new MarketTableSource(this);
            tableMain.ReloadData();
            tableMain.SelectRow(selectedIndexPath, false, UITableViewScrollPosition.Top);
            // Without a filter the list always holds at least the TOTAL row, so red shows only
            // when a filter is set and the service returns no markets.
            if (ventasMercados.Count > 0)
            {
                lblSubTitle.TextColor = UIColor.White;
            }
            else
            {
                lblSubTitle.TextColor = UIColor.Red;
            }
        }

        private void LoadRegiones()
        {
            int regionIndex = 0;
            int totalVenta = 0;
            int totalMax = 0;
            ventasRegiones = new List<DBVentasAnualesRegion>();
            var praccion = ActionServicio.GetInstance();
            DBVentasAnualesRegion ventaRegion;

            // A market chosen on the previous tab narrows the regions through a separate service
            // call.
            if (String.IsNullOrWhiteSpace(mercadoIdFilter))
            {
                ventasRegiones = praccion.getVentasAnualesRegion(year, 0, month);
            }
            else
            {
                ventasRegiones = praccion.getVentasAnualesRegionByMercado(year, month, mercadoIdFilter);
            }
            for (int i = 0; i < ventasRegiones.Count; i++)
            {
                if (ventasRegiones[i].Venta > maxVentaCliente)
                {
                    maxVentaCliente = ventasRegiones[i].Venta;
                }
                ventaRegion = ventasRegiones[i];
                // Same shape as LoadMercados: the filtered region marks the selected row and is
                // left out of the totals, and the other regions are summed.
                if (!String.IsNullOrWhiteSpace(regionIdFilter) && ventaRegion.RegionId == regionIdFilter)
                {
                    regionIndex = i;
                }
                else
                {
                    totalVenta = totalVenta + ventasRegiones[i].Venta;
                    totalMax = totalMax + ventasRegiones[i].Meta;
                }
            }
            ventaRegion = new DBVentasAnualesRegion();
            ventaRegion.Nombre = "TOTAL";
            ventaRegion.Meta = totalMax;
            ventaRegion.Venta = totalVenta;
            // TOTAL is inserted only without a region filter, so regionIndex 0 then selects it.
            if (String.IsNullOrWhiteSpace(regionIdFilter))
            {
                ventasRegiones.Insert(0, ventaRegion);
            }
            var selectedIndexPath = NSIndexPath.FromItemSection(regionIndex, 0);
            tableMain.Source = new RegionTableSource(this);
            tableMain.ReloadData();
            tableMain.SelectRow(selectedIndexPath, false, UITableViewScrollPosition.Top);
            if (ventasRegiones.Count > 0)
            {
                lblSubTitle.TextColor = UIColor.White;
            }
            else
            {
                lblSubTitle.TextColor = UIColor.Red;
            }
        }

        private void LoadVendedores()
        {
            int vendedorIndex = 0;
            int totalVenta = 0;
            int totalMax = 0;
            ventasVendedores = new List<DBVentasAnualesVendedor>();
            var praccion = ActionServicio.GetInstance();
            DBVentasAnualesVendedor ventaVendedor;

            // Vendors are filtered by the region chosen on the previous tab, else by market.
            if (!String.IsNullOrWhiteSpace(regionIdFilter))
            {
                // Where compares RegionId by ordinal string equality, so ids must match exactly,
                // including case and spaces.
                ventasVendedores = praccion.getVentasAnualesVendedor(year, 0, month).Where(v => v.RegionId == regionIdFilter).ToList();
            }
            else if (String.IsNullOrWhiteSpace(mercadoIdFilter))
            {
                ventasVendedores = praccion.getVentasAnualesVendedor(year, 0, month);
            }
            else
            {
                ventasVendedores = praccion.getVentasAnualesVendedorByMercado(year, month, mercadoIdFilter);
            }
            for (int i = 0; i < ventasVendedores.Count; i++)
            {
                if (ventasVendedores[i].Venta > maxVentaCliente)
                {
                    maxVentaCliente = ventasVendedores[i].Venta;
                }
                ventaVendedor = ventasVendedores[i];
                // The filtered vendor marks the row to select and is excluded from the totals, as
                // in the other Load methods.
                if (!String.IsNullOrWhiteSpace(vendedorIdFilter) && ventaVendedor.VendedorId == vendedorIdFilter)
                {
                    vendedorIndex = i;
                }
                else
                {
                    totalVenta = totalVenta + ventasVendedores[i].Venta;
                    totalMax = totalMax + ventasVendedores[i].Meta;
                }
            }
            ventaVendedor = new DBVentasAnualesVendedor();
            ventaVendedor.Nombre = "TOTAL";
            ventaVendedor.Meta = totalMax;
            ventaVendedor.Venta = totalVenta;
            if (String.IsNullOrWhiteSpace(vendedorIdFilter))
            {
                ventasVendedores.Insert(0, ventaVendedor);
            }
            var selectedIndexPath = NSIndexPath.FromItemSection(vendedorIndex, 0);
            tableMain.Source = new VendedorTableSource(this);
            tableMain.ReloadData();
            tableMain.SelectRow(selectedIndexPath, false, UITableViewScrollPosition.Top);
            if (ventasVendedores.Count > 0)
            {
                lblSubTitle.TextColor = UIColor.White;
            }
            else
            {
                lblSubTitle.TextColor = UIColor.Red;
            }
        }

        /// <summary>
        /// Turns ventasMercados into pie slices and gives the same values and names to all five
        /// chart entries.
        /// </summary>
        private async void LoadMercadoData(bool reload)
        {
            var alert = new Alert(this);
            // With reload true the await yields, so ReloadData's LoadMercados runs before the loop
            // below; with reload false nothing is awaited and the loop reads the list left by the
            // previous load.
            if (reload)
            {
                alert.ShowActivity("Cargando...");
                await Task.Delay(350);
            }
            try
            {
                List<int> mercadoValues = new List<int>();
                List<string> mercadoNames = new List<string>();
                // Stays 1 until a slice is added; 1 afterwards means nothing to draw.
                int quitaActivate = 1;
                // Only entries with Venta > 0 become slices, so zero and negative sales are left
                // out, and so is the TOTAL row (it has no id). If no entry is positive, the
                // charts are cleared.
                for (int i = 0; i < ventasMercados.Count; i++)
                {
                    if (ventasMercados[i].Venta > 0 && ventasMercados[i].MercadoId != null)
                    {
                        mercadoValues.Add(ventasMercados[i].Venta);
                        mercadoNames.Add(ventasMercados[i].Nombre);
                        quitaActivate = 0;
                    }
                }
                // Each chart entry gets its own PieChartSource, built from fresh arrays of the
                // same values and names.
                if (quitaActivate == 1)
                {
                    ClearCharts();
                }
                else
                {
                    (viewChart.Subviews[0] as Graph).Charts[0].Chart.DataSource = new PieChartSource(mercadoValues.ToArray(), mercadoNames.ToArray());
                    (viewChart.Subviews[0] as Graph).Charts[1].Chart.DataSource = new PieChartSource(mercadoValues.ToArray(), mercadoNames.ToArray());
                    (viewChart.Subviews[0] as Graph).Charts[2].Chart.DataSource = new PieChartSource(mercadoValues.ToArray(), mercadoNames.ToArray());
                    (viewChart.Subviews[0] as Graph).Charts[3].Chart.DataSource = new PieChartSource(mercadoValues.ToArray(), mercadoNames.ToArray());
                    (viewChart.Subviews[0] as Graph).Charts[4].Chart.DataSource = new PieChartSource(mercadoValues.ToArray(), mercadoNames.ToArray());
                }
                viewChart.SetNeedsDisplay(); // Redraw view
            }
            catch (Exception e)
            {
                // Any exception in the try is reported to Insights and written to debug output;
                // the charts keep whatever sources they had before.
                Insights.Report(e);
                System.Diagnostics.Debug.WriteLine(e);
            }
            finally
            {
				// The activity indicator is hidden only when it was shown, which depends on
				// reload.
				if (reload)
				{
					alert.Hide();
				}
            }
        }

        /// <summary>
        /// Same steps as LoadMercadoData, with region rows; the TOTAL row has no RegionId set and
        /// gives no slice.
        /// </summary>
        private async void LoadRegionData(bool reload)
        {
            var alert = new Alert(this);
            if (reload)
            {
                alert.ShowActivity("Cargando...");
                await Task.Delay(350);
            }
            try
            {
                List<int> regionValues = new List<int>();
                List<string> regionNames = new List<string>();
                int quitaActivate = 1;
                // Regions with Venta 0 or less, or with a null RegionId, give no slice.
                for (int i = 0; i < ventasRegiones.Count; i++)
                {
                    if (ventasRegiones[i].Venta > 0 && ventasRegiones[i].RegionId != null)
                    {
                        regionValues.Add(ventasRegiones[i].Venta);
                        regionNames.Add(ventasRegiones[i].Nombre);
                        quitaActivate = 0;
                    }
                }
                if (quitaActivate == 1)
                {
                    ClearCharts();
                }
                else
                {
                    (viewChart.Subviews[0] as Graph).Charts[0].Chart.DataSource = new PieChartSource(regionValues.ToArray(), regionNames.ToArray());
                    (viewChart.Subviews[0] as Graph).Charts[1].Chart.DataSource = new PieChartSource(regionValues.ToArray(), regionNames.ToArray());
                    (viewChart.Subviews[0] as Graph).Charts[2].Chart.DataSource = new PieChartSource(regionValues.ToArray(), regionNames.ToArray());
                    (viewChart.Subviews[0] as Graph).Charts[3].Chart.DataSource = new PieChartSource(regionValues.ToArray(), regionNames.ToArray());
                    (viewChart.Subviews[0] as Graph).Charts[4].Chart.DataSource = new PieChartSource(regionValues.ToArray(), regionNames.ToArray());
                }
                viewChart.SetNeedsDisplay(); // Redraw view
            }
            catch (Exception e)
            {
                Insights.Report(e);
                System.Diagnostics.Debug.WriteLine(e);
            }
            finally
            {
				if (reload)
				{
					alert.Hide();
				}
            }
        }

        /// <summary>
        /// Same steps as LoadMercadoData, with vendor rows keyed by VendedorId.
        /// </summary>
        private async void LoadVendedorData(bool reload)
        {
            var alert = new Alert(this);
            if (reload)
            {
                alert.ShowActivity("Cargando...");
                await Task.Delay(350);
            }
            try
            {
                List<int> vendedorValues = new List<int>();
                List<string> vendedorNames = new List<string>();
                int quitaActivate = 1;
                // Vendors with Venta 0 or less, or with a null VendedorId, give no slice.
                for (int i = 0; i < ventasVendedores.Count; i++)
                {
                    if (ventasVendedores[i].Venta > 0 && ventasVendedores[i].VendedorId != null)
                    {
                        vendedorValues.Add(ventasVendedores[i].Venta);
                        vendedorNames.Add(ventasVendedores[i].Nombre);
                        quitaActivate = 0;
                    }
                }
                if (quitaActivate == 1)
                {
                    ClearCharts();
                }
                else
                {
                    (viewChart.Subviews[0] as Graph).Charts[0].Chart.DataSource = new PieChartSource(vendedorValues.ToArray(), vendedorNames.ToArray());
                    (viewChart.Subviews[0] as Graph).Charts[1].Chart.DataSource = new PieChartSource(vendedorValues.ToArray(), vendedorNames.ToArray());
                    (viewChart.Subviews[0] as Graph).Charts[2].Chart.DataSource = new PieChartSource(vendedorValues.ToArray(), vendedorNames.ToArray());
                    (viewChart.Subviews[0] as Graph).Charts[3].Chart.DataSource = new PieChartSource(vendedorValues.ToArray(), vendedorNames.ToArray());
                    (viewChart.Subviews[0] as Graph).Charts[4].Chart.DataSource = new PieChartSource(vendedorValues.ToArray(), vendedorNames.ToArray());
                }
                viewChart.SetNeedsDisplay(); // Redraw view
            }
            catch (Exception e)
            {
                Insights.Report(e);
                System.Diagnostics.Debug.WriteLine(e);
            }
            finally
            {
				if (reload)
				{
					alert.Hide();
				}
            }
        }

        /// <summary>
        /// Customer figures come from two GET requests, awaited so the UI thread is not held: the
        /// selected year and month, then month 12 of the previous year.
        /// </summary>
        private async void LoadClienteData(bool reload)
        {
            var alert = new Alert(this);
            if (reload)
            {
                alert.ShowActivity("Cargando...");
                await Task.Delay(350);
            }
            try
            {
                List<int> clienteValues = new List<int>();
                List<string> clienteNames = new List<string>();
                int quitaActivate = 1;
                var praccion = ActionServicio.GetInstance();
                DBVentasAnualesCliente ventaCliente;
				// The first request asks for the selected year and month; the body is read to the
				// end, parsed from JSON into GraficaMensualViewModel, and only VentasActual is
				// used.
				var url = new Uri(Utils.URL_BASE + "/Api/Client/GetGraficaVentasMensualesAñoActual/" + year + "/" + month);
				var httpRequest = (HttpWebRequest)WebRequest.Create(url);
				httpRequest.Method = "GET";
				httpRequest.ContentType = "application/json";
				var sr = new StreamReader((await httpRequest.GetResponseAsync()).GetResponseStream());
				var content = await sr.ReadToEndAsync();
				var model = new GraficaMensualViewModel();
				model = JsonConvert.DeserializeObject<GraficaMensualViewModel>(content);
				float venta = 0;
				// yearCliente is reset to year here; the previous year is kept apart below, so the
				// subtitles keep showing the selected year.
				yearCliente = year;
				venta = model.VentasActual;

                if (venta > 0)
                {
					// The float is truncated for the slice, so 1234.9 becomes 1234; a value of 0
					// or less adds no slice.
					clienteValues.Add((int)venta);
					clienteNames.Add("Ventas");
                    quitaActivate = 0;
                }

				// Asks for month 12 of the year before the selected one; text in year that is not
				// a number makes Convert.ToInt32 throw FormatException, and the catch then clears
				// the charts.
				url = new Uri(Utils.URL_BASE + "/Api/Client/GetGraficaVentasMensualesAñoActual/" + (Convert.ToInt32(yearCliente) - 1).ToString() + "/12");
				httpRequest = (HttpWebRequest)WebRequest.Create(url);
				httpRequest.Method = "GET";
				httpRequest.ContentType = "application/json";
				sr = new StreamReader((await httpRequest.GetResponseAsync()).GetResponseStream());
				content = await sr.ReadToEndAsync();
				model = new GraficaMensualViewModel();
				model = JsonConvert.DeserializeObject<GraficaMensualViewModel>(content);
				// The same previous year is computed again, only for the slice label "Ventas "
				// plus that year.
				var yearAnterior = (Convert.ToInt32(yearCliente) - 1).ToString();
				venta = model.VentasActual;
                if (venta > 0)
                {
					clienteValues.Add((int)venta);
					clienteNames.Add("Ventas " + yearAnterior);
                    quitaActivate = 0;
                }
                // When neither request gives a positive VentasActual, all five charts are cleared.
                if (quitaActivate == 1)
                {
                    ClearCharts();
                }
                else
                {
                    (viewChart.Subviews[0] as Graph).Charts[0].Chart.DataSource = new PieChartSource(clienteValues.ToArray(), clienteNames.ToArray());
                    (viewChart.Subviews[0] as Graph).Charts[1].Chart.DataSource = new PieChartSource(clienteValues.ToArray(), clienteNames.ToArray());
                    (viewChart.Subviews[0] as Graph).Charts[2].Chart.DataSource = new PieChartSource(clienteValues.ToArray(), clienteNames.ToArray());
                    (viewChart.Subviews[0] as Graph).Charts[3].Chart.DataSource = new PieChartSource(clienteValues.ToArray(), clienteNames.ToArray());
                    (viewChart.Subviews[0] as Graph).Charts[4].Chart.DataSource = new PieChartSource(clienteValues.ToArray(), clienteNames.ToArray());
                }
                viewChart.SetNeedsDisplay(); // Redraw view
            }
            catch (Exception e)
            {
				// Network, JSON and parsing failures all end here, are reported to Insights and
				// written to debug output.
				Insights.Report(e);
                System.Diagnostics.Debug.WriteLine(e);
                // No stale figures stay on the charts when the service fails.
                ClearCharts();
            }
            finally
            {
				if (reload)
				{
					alert.Hide();
				}
            }
        }
        #endregion
        #region Public Members
        /// <summary>
        /// Gives every legend item of a pie series the accent fill, whatever its slice.
        /// </summary>
        public class PieChartDelegate : TKChartDelegate
        {
            public override void UpdateLegendItem(TKChart chart, TKChartLegendItem item, TKChartSeries series, nuint index)
            {
                if (series is TKChartPieSeries)
                {
                    item.Fill = Utilities.accentColor;
                }
            }
        }

        /// <summary>
        /// Table source for the market tab; its row count includes the TOTAL row when one was
        /// inserted.
        /// </summary>
        public class MarketTableSource : UITableViewSource
        {
            private VentasViewController parent;

            public MarketTableSource(VentasViewController parent)
            {
                this.parent = parent;
            }

            public override nint RowsInSection(UITableView tableview, nint section)
            {
                return parent.ventasMercados.Count;
            }

            public override UITableViewCell GetCell(UITableView tableView, NSIndexPath indexPath)
            {
                // The cast needs every cell dequeued under "VentasReportViewCell" to be a
                // VentasReportViewCell.
                var cell = (VentasReportViewCell)tableView.DequeueReusableCell("VentasReportViewCell");
                cell.UpdateData(parent.ventasMercados[indexPath.Row]);
                return cell;
            }

            public override void AccessoryButtonTapped(UITableView tableView, NSIndexPath indexPath)
            {
                System.Diagnostics.Debug.WriteLine("AccessoryButtonTapped: {0}", indexPath.Row);
                // The row index is passed unchanged; tapping the TOTAL row passes 0, whose entry
                // gets no MercadoId in LoadMercados, so the region tab then loads with no market
                // filter.
                parent.SelectItem(indexPath.Row);
            }

            public override void RowSelected(UITableView tableView, NSIndexPath indexPath)
            {
                // Selecting a row only logs it; drilling down happens through the accessory
                // button.
                System.Diagnostics.Debug.WriteLine("RowSelected: {0}", indexPath.Row);
            }
        }

        /// <summary>
        /// Table source for the region tab, reading ventasRegiones through the parent controller.
        /// </summary>
        public class RegionTableSource : UITableViewSource
        {
            private VentasViewController parent;

            public RegionTableSource(VentasViewController parent)
            {
                this.parent = parent;
            }

            public override nint RowsInSection(UITableView tableview, nint section)
            {
                return parent.ventasRegiones.Count;
            }

            public override UITableViewCell GetCell(UITableView tableView, NSIndexPath indexPath)
            {
                var cell = (VentasReportViewCell)tableView.DequeueReusableCell("VentasReportViewCell");
                cell.UpdateData(parent.ventasRegiones[indexPath.Row]);
                return cell;
            }

            public override void AccessoryButtonTapped(UITableView tableView, NSIndexPath indexPath)
            {
                System.Diagnostics.Debug.WriteLine("AccessoryButtonTapped: {0}", indexPath.Row);
                // Tapping the TOTAL row passes an entry with no RegionId, and SelectItem also
                // clears the market filter, so the vendor tab then lists all vendors.
                parent.SelectItem(indexPath.Row);
            }

            public override void RowSelected(UITableView tableView, NSIndexPath indexPath)
            {
                System.Diagnostics.Debug.WriteLine("RowSelected: {0}", indexPath.Row);
            }
        }

        /// <summary>
        /// Table source for the vendor tab; an accessory tap drills down to the customer tab.
        /// </summary>
        public class VendedorTableSource : UITableViewSource
        {
            private VentasViewController parent;

            public VendedorTableSource(VentasViewController parent)
            {
                this.parent = parent;
            }

            public override nint RowsInSection(UITableView tableview, nint section)
            {
                return parent.ventasVendedores.Count;
            }

            public override UITableViewCell GetCell(UITableView tableView, NSIndexPath indexPath)
            {
                var cell = (VentasReportViewCell)tableView.DequeueReusableCell("VentasReportViewCell");
                cell.UpdateData(parent.ventasVendedores[indexPath.Row]);
                return cell;
            }

            public override void AccessoryButtonTapped(UITableView tableView, NSIndexPath indexPath)
            {
                System.Diagnostics.Debug.WriteLine("AccessoryButtonTapped: {0}", indexPath.Row);
                parent.SelectItem(indexPath.Row);
            }

            public override void RowSelected(UITableView tableView, NSIndexPath indexPath)
            {
                System.Diagnostics.Debug.WriteLine("RowSelected: {0}", indexPath.Row);
            }
        }

        /// <summary>
        /// Only logs accessory taps and selections; unlike the other sources it never calls
        /// SelectItem, so the customer tab ends the drill-down.
        /// </summary>
        public class ClienteTableSource : UITableViewSource
        {
            private VentasViewController parent;

            public ClienteTableSource(VentasViewController parent)
            {
                this.parent = parent;
            }

            public override void AccessoryButtonTapped(UITableView tableView, NSIndexPath indexPath)
            {
                System.Diagnostics.Debug.WriteLine("AccessoryButtonTapped: {0}", indexPath.Row);
            }

            public override void RowSelected(UITableView tableView, NSIndexPath indexPath)
            {
                System.Diagnostics.Debug.WriteLine("RowSelected: {0}", indexPath.Row);
            }
        }
        #endregion
    }
}
