// Cases: the list, the detail form, saving the status (and its three refusals), the comment screen.
using Newtonsoft.Json.Linq;
using Xunit;

namespace DRARITIA.Tests;

[Collection("App")]
public class CasosTests
{
	readonly AppFixture app;

	public CasosTests(AppFixture app) { this.app = app; }

	/// <summary>
	/// Row numbers in the case list are taken as positions in this CaseNum order, so Open and the
	/// list checks depend on the screen using the same order.
	/// </summary>
	static List<DBCaso> Stored() => App.DatabaseConnection.Table<DBCaso>().OrderBy(c => c.CaseNum).ToList();

	// Signs in, opens the cases and the row of the first stored case with that status.
	(DBCaso caso, string screen) Open(string user, string password, string caseStatus)
	{
		app.SignIn(user, password);
		app.Do("tap btnCasos");
		var casos = Stored();
		var caso = casos.First(c => c.CaseStatus == caseStatus);
		// The row tapped is the case's index in the CaseNum-ordered store, which opens that case's
		// detail.
		return (caso, app.Do("row " + casos.IndexOf(caso)));
	}

	[Fact]
	public async Task List_ShowsTheUsersStoredCasesWithNumberClientAndStatus()
	{
		app.SignIn("luis", "luis123");
		var screen = app.Do("tap btnCasos");
		var mine = JArray.Parse(await app.Get("/api/casos?from=0&count=100", "luis", "luis123"));
		Assert.Contains("CasosListViewController", screen);
		Assert.Contains("tabs: (Casos)", screen);
		var stored = Stored();
		// Each of the first 100 cases the service holds for luis must be in the local store. The
		// store may hold more.
		Assert.All(mine, c => Assert.Contains((int)c["CaseNum"], stored.Select(s => s.CaseNum)));
		// Each stored case is one row, written as "row i: number  customer  status" with two
		// spaces between fields.
		foreach (var (c, i) in stored.Select((c, i) => (c, i)))
			Assert.Contains($"row {i}: {c.CaseNum}  {c.CustomerName}  {c.CaseStatus}", screen);
	}

	[Theory]
	[InlineData("ana", "ana123", true)]
	[InlineData("luis", "luis123", false)]
	public void Detail_ShowsTheFieldsStatusEditorByUserTypeAndFullTexts(string user, string password, bool statusEditor)
	{
		var (caso, screen) = Open(user, password, "Abierto");
		Assert.Contains("CasoEditViewController", screen);
		// The detail form is shown without the tab bar.
		Assert.DoesNotContain("tabs:", screen);
		Assert.Contains("Caso: " + caso.CaseNum, screen);
		Assert.Contains("Cliente: " + caso.CustomerName, screen);
		// The creation date uses the dd-MMM-yyyy pattern, so the month abbreviation follows the
		// current culture.
		Assert.Contains("FechaDeCreación: " + caso.CreatedDate.ToString("dd-MMM-yyyy"), screen);
		Assert.Contains("[Edit]", screen);
		// The editor starts on the case's status (on the first one when its status is not listed).
		var listed = App.DatabaseConnection.Table<DBStatusAtencion>().ToList().Where(s => s.Descr != "NUEVO").ToList();
		// FindIndex gives -1 when the case's StatusAtencion matches no listed id, and Math.Max
		// turns that into 0. For example, a status of "9" that is not in the list marks the first
		// choice as <...>.
		var current = Math.Max(0, listed.FindIndex(s => s.Id.ToString() == caso.StatusAtencion));
		var choices = listed.Select((s, i) => i == current ? "<" + s.Descr + ">" : s.Descr);
		Assert.Equal(statusEditor, screen.Contains("StatusDeAtención: " + string.Join(" | ", choices)));
		// For luis no status label appears at all, not just a different set of choices.
		Assert.Equal(statusEditor, screen.Contains("StatusDeAtención"));

		// Tapping the description opens a message with the full text, and Ok closes it.
		screen = app.Do("tap Descripción");
		Assert.Contains("[message]", screen);
		Assert.Contains(caso.Description, screen);
		Assert.DoesNotContain("[message]", app.Do("tap Ok"));
	}

	[Fact]
	public async Task Edit_SavesTheChosenStatusGoesBackToTheListAndUploadsIt()
	{
		var (caso, _) = Open("ana", "ana123", "Abierto");
		// Cleared first so that a true value afterwards can only come from this save's upload.
		GlobalSettings.HasSentData = false;
		// Segment 1 is the second non-NUEVO status. The query below reads the same status by
		// taking index 1 of the table in stored order.
		app.Do("segment StatusAtencion 1");
		var screen = app.Do("edit");
		var chosen = App.DatabaseConnection.Query<DBStatusAtencion>("SELECT * FROM TBLStatusAtencion WHERE Descr <> 'NUEVO'")[1];
		var row = Stored().Single(c => c.CasoLocalId == caso.CasoLocalId);
		Assert.Equal(chosen.Id.ToString(), row.StatusAtencion);
		// Compared with DateTime.Today, so the save must store the date without a time of day.
		Assert.Equal(DateTime.Today, row.MobileLastUpdate);
		Assert.Equal(caso.Description, row.Description);
		Assert.Contains("[toast Bottom] " + AppConstants.CaseUpdated, screen);
		Assert.True(GlobalSettings.HasSentData);
		Assert.Contains("CasosListViewController", screen);
		Assert.Contains("tabs: (Casos)", screen);
		// The list row now shows the case status and the chosen status description joined by " /
		// ".
		Assert.Contains($"{caso.CaseNum}  {caso.CustomerName}  Abierto / {chosen.Descr}", screen);

		// Syncing pushes the edited case, and the service's copy must then carry the new status
		// id.
		await new DataSync().SyncAll();
		var server = JArray.Parse(await app.Get("/api/casos?from=0&count=100", "ana", "ana123")).Single(c => (int)c["CaseNum"] == caso.CaseNum);
		Assert.Equal(chosen.Id.ToString(), (string)server["StatusAtencion"]);
	}

	[Theory]
	[InlineData("ana", "ana123")]
	[InlineData("luis", "luis123")]
	public void Edit_WithoutChoosingAStatus_KeepsTheStoredOne(string user, string password)
	{
		app.SignIn(user, password);
		app.Do("tap btnCasos");
		// Id of the first status choice, the one the editor starts on when nothing is picked.
		var first = App.DatabaseConnection.Query<DBStatusAtencion>("SELECT * FROM TBLStatusAtencion WHERE Descr <> 'NUEVO'")[0].Id.ToString();
		var casos = Stored();
		// Picks a case whose stored status is not that first choice. If "edit" wrote the editor's
		// default, the final check would then fail.
		var caso = casos.First(c => c.CaseStatus == "Abierto" && c.StatusAtencion != first);
		Assert.Contains("CasosListViewController", app.Do("row " + casos.IndexOf(caso), "edit"));
		Assert.Equal(caso.StatusAtencion, Stored().Single(c => c.CasoLocalId == caso.CasoLocalId).StatusAtencion);
	}

	[Theory]
	[InlineData("gone")]
	[InlineData("locked")]
	[InlineData("closed")]
	public void Edit_Refused_ShowsItsToastAndWritesNothing(string why)
	{
		// "closed" needs a Cerrado case; "gone" and "locked" use an Abierto one.
		var (caso, _) = Open("ana", "ana123", why == "closed" ? "Cerrado" : "Abierto");
		if (why == "gone")
			App.DatabaseConnection.Delete(caso);
		// The lock is a global flag, and the finally block clears it so later tests in the shared
		// fixture are not refused.
		GlobalSettings.FormLocked = why == "locked";
		try
		{
			var screen = app.Do("segment StatusAtencion 1", "edit");
			var toast = why == "gone" ? AppConstants.ItemDontExistInDb : why == "locked" ? AppConstants.FormIsLocked : AppConstants.CasoIsntOpen;
			Assert.Contains("[toast Bottom] " + toast, screen);
			Assert.Contains("CasoEditViewController", screen);
			var row = Stored().SingleOrDefault(c => c.CasoLocalId == caso.CasoLocalId);
			// A deleted case leaves no row, so null is expected. Otherwise the stored status must
			// be unchanged.
			Assert.Equal(why == "gone" ? null : caso.StatusAtencion, row?.StatusAtencion);
		}
		finally
		{
			GlobalSettings.FormLocked = false;
		}
	}

	[Fact]
	public void AddComment_TakesTheTextAndCloses()
	{
		app.SignIn("luis", "luis123");
		var screen = app.Do("tap btnCasos", "tap Agregar comentario");
		Assert.Contains("CasoAddTextViewController: Agregar comentario", screen);
		Assert.Contains("[Nuevo comentario]", screen);
		// Text typed into the comment field appears on the screen before it is added.
		Assert.Contains("Llamar mañana", app.Do("field Commentario Llamar mañana"));
		screen = app.Do("tap Agregar");
		Assert.Contains("CasosListViewController", screen);
		Assert.DoesNotContain("Nuevo comentario", screen);
	}
}
