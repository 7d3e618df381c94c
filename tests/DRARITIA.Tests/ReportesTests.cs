// Reports: the downloaded indicators, the executive report per user, the report menu into sales.
using Newtonsoft.Json.Linq;
using UIKit;
using Xunit;

namespace DRARITIA.Tests;

[Collection("App")]
public class ReportesTests
{
	readonly AppFixture app;

	public ReportesTests(AppFixture app) { this.app = app; }

	[Fact]
	public async Task Reportes_ListsTheDownloadedIndicatorsAndTheMenu()
	{
		app.SignIn("ana", "ana123");
		// Cleared so that waiting for "luis - " waits for a fresh download.
		Utils.Indicadores.Clear();
		app.Do("tap btnReportes");
		var screen = app.Until("luis - ");
		var indicadores = JArray.Parse(await app.Get("/api/indicadores", "ana", "ana123"));
		Assert.NotEmpty(indicadores);
		// Each indicator is written as "user - name: value".
		Assert.All(indicadores, i => Assert.Contains(i["user"] + " - " + i["Nombre"] + ": " + i["Valor"], screen));
		Assert.Contains("Ventas por Region", screen);
	}

	[Fact]
	public async Task Reportes_UserRowOpensThatUsersExecutiveReport()
	{
		app.SignIn("ana", "ana123");
		app.Do("tap btnReportes");
		app.Until("luis - ");
		// The row tapped is the position of luis's first indicator, so the table must list
		// indicators in Utils.Indicadores order.
		int row = Utils.Indicadores.FindIndex(i => i.user == "luis");
		app.Do("row tableReports " + row);
		var screen = app.Until("ReporteEjecutivoFoundViewController");
		// The service query uses that indicator's office id, an empty channel and ana as the
		// manager.
		var propios = JArray.Parse(await app.Get("/api/indicadores/luis?oficina=" + Utils.Indicadores[row].strIdOficinaSVM + "&canal=&jefe=ana", "ana", "ana123"));
		Assert.Contains("ReporteEjecutivoFoundViewController", screen);
		Assert.All(propios, i => Assert.Contains("luis - " + i["Nombre"] + ": " + i["Valor"], screen));
		// Only luis's indicators appear, none of ana's.
		Assert.DoesNotContain("ana - ", screen);
	}

	[Fact]
	public void Reportes_SalesMenuEntryOpensSalesOnItsTab()
	{
		app.SignIn("ana", "ana123");
		app.Do("tap btnReportes", "row tableMenu 0");
		var ventas = AppDelegate.mainFrostedViewController.TopViewController as UITabBarController;
		Assert.NotNull(ventas);
		// SelectedIndex is cast to int. Tab 1 is the sales tab opened by the first menu entry.
		Assert.Equal(1, (int)ventas.SelectedIndex);
	}
}
