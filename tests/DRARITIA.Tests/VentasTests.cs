// Sales (Ventas): the four tabs with TOTAL, colours and charts, drill-down, filters, the client figures.
using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json.Linq;
using UIKit;
using Xunit;

namespace DRARITIA.Tests;

[Collection("App")]
public class VentasTests
{
	readonly AppFixture app;
	/// <summary>
	/// Read once when the class is first used, so every test builds its service paths from the same
	/// year and month.
	/// </summary>
	static readonly DateTime Hoy = DateTime.Today;

	public VentasTests(AppFixture app) { this.app = app; }

	// A sales row as the screen prints it: name | target | sale, the sale green when the target is met, else red.
	static string Row(object name, decimal meta, decimal venta) =>
		name + " | " + ((int)meta).ToString("C0") + " | " + ((int)venta).ToString("C0") + (venta >= meta ? " {#66FF00}" : " {red}");

	/// <summary>
	/// Sums the decimal targets and sales of all rows before formatting, so TOTAL's colour comes
	/// from the sums: targets 100 and 200 with sales 150 and 100 give 300 against 250, which is
	/// red.
	/// </summary>
	static string Total(JArray rows) => Row("TOTAL", rows.Sum(r => (decimal)r["TotalMeta"]), rows.Sum(r => (decimal)r["TotalVenta"]));

	/// <summary>
	/// Each call signs in as ana again to get a token, then parses the body as a JSON array.
	/// </summary>
	async Task<JArray> Server(string path) => JArray.Parse(await app.Get(path, "ana", "ana123"));

	/// <summary>
	/// A fresh sign-in restarts the app, so each test starts from the home screen; afterSync runs
	/// at that point, before Reports is opened.
	/// </summary>
	string OpenVentas(int tab, Action afterSync = null)
	{
		app.SignIn("ana", "ana123");
		afterSync?.Invoke();
		// Menu row 0 opens the sales screen, and the tab command then picks the tab.
		app.Do("tap btnReportes", "wait 1", "row tableMenu 0", "wait 1");
		return app.Do("tab " + tab, "wait 1");
	}

	[Fact]
	public async Task Mercado_ShowsTheMonthsRowsTotalColoursAndChart()
	{
		var screen = OpenVentas(0);
		var mercados = await Server($"/GetVentasAnualesMercado/{Hoy.Year}/{Hoy.Month}?userId=1");
		Assert.Contains("ANUAL POR MERCADO", screen);
		Assert.Contains("TODOS LOS MERCADOS - VENTAS DEL " + Hoy.Year, screen);
		Assert.Contains("row 0: " + Total(mercados), screen);
		foreach (var m in mercados)
		{
			Assert.Contains(Row(m["MercadoName"], (decimal)m["TotalMeta"], (decimal)m["TotalVenta"]), screen);
			Assert.Contains("  " + m["MercadoName"] + ": " + (int)(decimal)m["TotalVenta"], screen);
		}
		// Row 0 is TOTAL and rows 1 to Count are the markets, so a row numbered Count+1 would be
		// extra.
		Assert.DoesNotContain("row " + (mercados.Count + 1) + ":", screen);
		// The chart lists each market but no TOTAL entry.
		Assert.DoesNotContain("  TOTAL: ", screen);
	}

	[Fact]
	public async Task AccessoryOnAMarket_ShowsOnlyThatMarketsRegions_OnARegionItsPromoters()
	{
		// A region of another market in the store must stay out of the drill-down.
		OpenVentas(0, () => GlobalSettings.DBConnection.Insert(new DBVentasAnualesRegion { MercadoId = "99", RegionId = "99", RegionName = "Otra", Year = Hoy.Year, Month = Hoy.Month, TotalVenta = 5 }));
		var mercado = (await Server($"/GetVentasAnualesMercado/{Hoy.Year}/{Hoy.Month}?userId=1"))[0];
		var regiones = await Server($"/GetVentasAnualesRegion/{mercado["MercadoId"]}/{Hoy.Year}/{Hoy.Month}");
		// Row 1 is the first market after TOTAL, compared with the service's first market.
		var screen = app.Do("accessory 1", "wait 1");
		// Removed right after the screen is captured and before any assertion can fail, so the
		// extra region does not stay in the store the later tests share.
		GlobalSettings.DBConnection.Execute("DELETE FROM DBVentasAnualesRegion WHERE RegionId = '99'");
		Assert.Contains("ANUAL POR REGIÓN", screen);
		Assert.Contains("row 0: " + Total(regiones), screen);
		foreach (var r in regiones)
			Assert.Contains(Row(r["RegionName"], (decimal)r["TotalMeta"], (decimal)r["TotalVenta"]), screen);
		Assert.DoesNotContain("Otra", screen);
		Assert.DoesNotContain("  TOTAL: ", screen);
		var vendedores = await Server($"/GetVentasAnualesVendedor/{regiones[0]["RegionId"]}/{Hoy.Year}/{Hoy.Month}");
		screen = app.Do("accessory 1", "wait 1");
		Assert.Contains("ANUAL POR PROMOTOR", screen);
		Assert.Contains("row 0: " + Total(vendedores), screen);
		Assert.DoesNotContain("row " + (vendedores.Count + 1) + ":", screen);
		// Back on the market tab the chosen market is its filter: selected, and no TOTAL row.
		screen = app.Do("tab 0", "tap Filtros", "tap Aplicar", "wait 1");
		// The leading * marks the selected row.
		Assert.Contains("*row 0: " + mercado["MercadoName"], screen);
		Assert.DoesNotContain("TOTAL", screen);
	}

	[Fact]
	public async Task Filter_AppliesTheChosenMonthAndYear()
	{
		OpenVentas(0);
		var screen = app.Do("tap Filtros");
		// The month list is zero-based, so March (3) is at index 2.
		Assert.Contains(Utilities.monthNamesShort[Hoy.Month - 1].ToUpper(), screen);
		var year = Hoy.Year - 1;
		screen = app.Do("tap btnSelectMonth", "tap Marzo", "tap btnSelectYear", "tap " + year, "tap Aplicar", "wait 1");
		var mercados = await Server($"/GetVentasAnualesMercado/{year}/3?userId=1");
		Assert.Contains("VENTAS DEL " + year, screen);
		Assert.Contains("row 0: " + Total(mercados), screen);
	}

	[Fact]
	public async Task VendedorFilter_ShowsItsChoicesAndAppliesTheMonth()
	{
		OpenVentas(2);
		var screen = app.Do("tap Filtros", "tap btnSelectRegion");
		var regiones = await Server($"/GetVentasAnualesRegion/1/{Hoy.Year}/{Hoy.Month}");
		Assert.Contains(Hoy.Year.ToString(), screen);
		foreach (var r in regiones)
			Assert.Contains(r["RegionName"].ToString(), screen);
		screen = app.Do("tap " + regiones[0]["RegionName"], "tap btnSelectMonth", "tap Enero", "tap Aplicar", "wait 1");
		// Blocks on each region's request and joins every region's January promoters into one
		// array before summing it.
		var vendedores = new JArray(regiones.SelectMany(r => Server($"/GetVentasAnualesVendedor/{r["RegionId"]}/{Hoy.Year}/1").Result));
		Assert.Contains("ANUAL POR PROMOTOR", screen);
		Assert.Contains("row 0: " + Total(vendedores), screen);
	}

	[Fact]
	public async Task ClienteTab_ChartsTheServicesMonthlyFigures()
	{
		var screen = OpenVentas(3);
		var actual = JObject.Parse(await app.Get($"/Api/Client/GetGraficaVentasMensualesAñoActual/{Hoy.Year}/{Hoy.Month}"));
		// Sent without a user, so no token is added; month 12 asks for the previous year's
		// figures.
		var anterior = JObject.Parse(await app.Get($"/Api/Client/GetGraficaVentasMensualesAñoActual/{Hoy.Year - 1}/12"));
		Assert.Contains("ANUAL POR CLIENTE", screen);
		// The figure is cast to float and then truncated to int, as the chart prints it.
		Assert.Contains("  Ventas: " + (int)(float)actual["VentasActual"], screen);
		Assert.Contains("  Ventas " + (Hoy.Year - 1) + ": " + (int)(float)anterior["VentasActual"], screen);
	}

	[Fact]
	public void ClienteTab_KeepsTheScreenAnsweringWhileTheServiceIsSlow()
	{
		OpenVentas(0);
		// Port 0 lets the system pick a free port; the listener accepts connections but never
		// answers.
		var slow = new TcpListener(IPAddress.Loopback, 0);
		slow.Start();
		Utils.URL_BASE = "http://" + slow.LocalEndpoint;
		// Run on another task because Do does not return while the tab waits for its figures.
		var tab = Task.Run(() => app.Do("tab 3"));
		try
		{
			// The figures are asked for and no answer comes yet: the screen still takes work.
			using var held = slow.AcceptTcpClient();
			// An empty action must get through the UI loop within 2000 ms, which shows the loop is
			// not blocked by the pending request.
			Assert.True(Task.Run(() => UIApplication.Run(() => { })).Wait(2000));
		}
		finally
		{
			Utils.URL_BASE = app.Url;
			slow.Stop();
		}
		// By this point the held connection has been closed and the listener stopped, so the tab
		// command can finish.
		tab.Wait();
	}
}
