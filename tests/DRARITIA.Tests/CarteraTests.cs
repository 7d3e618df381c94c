// Receivables (Cartera): markets, regions and detail summed from the stored snapshots; market filter; client search.
using DRARITIA.Business;
using DRARITIA.Entity;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DRARITIA.Tests;

[Collection("App")]
public class CarteraTests
{
	readonly AppFixture app;
	/// <summary>
	/// These are the snapshot field names, in the order Figures passes them to its nine format
	/// slots {0} to {8}. Reordering this array would mislabel every printed figure.
	/// </summary>
	static readonly string[] Buckets = { "Corriente", "Hasta30", "De31Hasta60", "De61Hasta90", "De91Hasta120", "Mas120", "Cartera", "VtasContado", "VtasCredito" };

	public CarteraTests(AppFixture app) { this.app = app; }

	/// <summary>
	/// Sets the filter to Mercado before signing in so the receivables tab opens on the market
	/// level. It then goes Reports, first menu row, tab 4, and returns that screen.
	/// </summary>
	string OpenCartera()
	{
		GlobalSettings.Cartera = CarteraFilter.Mercado;
		app.SignIn("ana", "ana123");
		app.Do("tap btnReportes", "wait 1", "row tableMenu 0", "wait 1");
		return app.Do("tab 4", "wait 1");
	}

	/// <summary>
	/// Fetches the snapshots of person 1 for the current month and year as ana, the same rows the
	/// sync stores for her.
	/// </summary>
	async Task<List<JObject>> Snapshots() =>
		JArray.Parse(await app.Get($"/GetCarteraSnapshot/1/{DateTime.Today.Month}/{DateTime.Today.Year}?userId=1", "ana", "ana123")).Cast<JObject>().ToList();

	// The figures of a row summed from the service's snapshots of one group, as the row prints them.
	static string Figures(IEnumerable<JObject> group) =>
		string.Format("Corriente {0:C0} | 1-30 {1:C0} | 31-60 {2:C0} | 61-90 {3:C0} | 91-120 {4:C0} | +120 {5:C0} | Cartera {6:C0} | Contado {7:C0} | Crédito {8:C0}",
			Buckets.Select(b => (object)group.Sum(s => (decimal)s[b])).ToArray());

	[Fact]
	public async Task Mercados_SumTheStoredSnapshotsPerMarket()
	{
		var screen = OpenCartera();
		var snapshots = await Snapshots();
		Assert.NotEmpty(snapshots);
		// Each market row prints the market name, " | ", then the bucket sums of all its snapshots
		// with C0 formatting, which drops decimals. For example, two snapshots of one market with
		// Corriente 100 and 50 make its row read "Corriente " followed by 150 in currency format.
		foreach (var m in snapshots.GroupBy(s => (int)s["MercadoId"]))
			Assert.Contains(m.First()["MercadoName"] + " | " + Figures(m), screen);
	}

	[Fact]
	public async Task MarketOpensItsRegions_RegionOpensItsDetail_CloseReturns()
	{
		OpenCartera();
		var snapshots = await Snapshots();
		// The first group follows the order of the service's rows, and the test expects screen row
		// 0 to be that market.
		var mercado = snapshots.GroupBy(s => (int)s["MercadoId"]).First();
		var screen = app.Do("row 0");
		Assert.Contains("[" + mercado.First()["MercadoName"] + "]", screen);
		var regiones = mercado.GroupBy(s => (int)s["RegionId"]).ToList();
		foreach (var r in regiones)
			Assert.Contains(r.First()["RegionName"] + " | " + Figures(r), screen);
		// A second "row 0" opens the detail of the first region of the opened market.
		screen = app.Do("row 0");
		Assert.Contains("CarteraDetailsViewController", screen);
		// The detail shows the first region's Corriente total on a line of its own, not the
		// combined row.
		Assert.Contains("Corriente | " + regiones[0].Sum(s => (decimal)s["Corriente"]).ToString("C0"), screen);
		screen = app.Do("tap btnClose");
		Assert.DoesNotContain("CarteraDetailsViewController", screen);
		// Tapping the control labelled with the market's name leads back to a screen that again
		// shows the market row with its full totals.
		screen = app.Do("tap " + mercado.First()["MercadoName"]);
		Assert.Contains(mercado.First()["MercadoName"] + " | " + Figures(mercado), screen);
	}

	[Fact]
	public async Task MarketFilter_ShowsTheCurrentMarketAndAppliesTheChosenOne()
	{
		OpenCartera();
		var mercado = (await Snapshots()).GroupBy(s => (int)s["MercadoId"]).First();
		var name = mercado.First()["MercadoName"].ToString();
		app.Do("row 0");
		// The filter screen shows the name of the market currently open before any choice is made.
		var screen = app.Do("tap Filtro");
		Assert.Contains(name, screen);
		screen = app.Do("tap btnSelectMercado", "tap " + name, "tap Aplicar");
		foreach (var r in mercado.GroupBy(s => (int)s["RegionId"]))
			Assert.Contains(r.First()["RegionName"] + " | " + Figures(r), screen);
	}

	[Fact]
	public void ClientSearch_ListsTheMatchingClientsOnly()
	{
		OpenCartera();
		// Typing alone only shows the "Resultado alfa" line. Results are listed only after the
		// "search" command.
		var screen = app.Do("tap Buscar cliente", "type searchMain alfa");
		Assert.Contains("Resultado alfa", screen);
		screen = app.Do("search searchMain");
		Assert.Contains("Constructora Alfa", screen);
		// Without a "row 1:" entry, at most one client matched "alfa".
		Assert.DoesNotContain("row 1:", screen);
		screen = app.Do("cancel searchMain");
		Assert.DoesNotContain("CarteraClientSearchViewController", screen);
	}

	[Fact]
	public async Task Reports_SumEachLevelWithinItsParent()
	{
		OpenCartera();
		var snapshots = await Snapshots();
		var mercado = (int)snapshots[0]["MercadoId"];
		// Calls the report query directly with the Detalle filter and a market id. The expected
		// result is one entry per client of that market, with the client id in CategoryId and
		// Cartera summed over that client's snapshots.
		var clientes = Reports.GetRegiones(Utilities.UserCurrent, CarteraFilter.Detalle, mercado);
		var esperados = snapshots.Where(s => (int)s["MercadoId"] == mercado).GroupBy(s => (int)s["ClienteId"]).ToList();
		Assert.Equal(esperados.Count, clientes.Count);
		foreach (var c in esperados)
			Assert.Equal(c.Sum(s => (decimal)s["Cartera"]), clientes.Single(x => x.CategoryId == c.Key).Cartera);
	}
}
