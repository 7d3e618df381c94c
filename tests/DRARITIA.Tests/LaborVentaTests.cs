// Sales labour: the new visit form and its group rules, the project picker, the visit kept and uploaded.
using Xunit;

namespace DRARITIA.Tests;

[Collection("App")]
public class LaborVentaTests
{
	readonly AppFixture app;

	public LaborVentaTests(AppFixture app) { this.app = app; }

	/// <summary>
	/// Null whenever the main content is not the new labour form.
	/// </summary>
	static LaborVentaNewViewController Form() => AppDelegate.mainFrostedViewController.ContentViewController as LaborVentaNewViewController;

	/// <summary>
	/// Group headers in display order. Their positions are what the group rules are checked by.
	/// </summary>
	static string[] Headers() => Form().EntityForm.Groups.Select(g => g.HeaderText).ToArray();

	/// <summary>
	/// Builds the expected segment text: entries not deleted or dirty that pass the filter, sorted
	/// ordinally and joined by " | ", with the first one in angle brackets as selected. For
	/// example, Correo, Videollamada and Visita give "&lt;Correo&gt; | Videollamada | Visita".
	/// </summary>
	static string Segments<T>(Func<T, bool> shown) where T : WSBasicCatalog, new() =>
		string.Join(" | ", App.DatabaseConnection.Table<T>().ToList().Where(c => !c.DeletedFlag && !c.Dirty && shown(c)).Select(c => c.Descripcion).OrderBy(d => d, StringComparer.Ordinal).Select((d, i) => i == 0 ? "<" + d + ">" : d));

	string OpenForm()
	{
		app.SignIn("luis", "luis123");
		// Waits half a second after tapping so the form is built before it is read.
		return app.Do("tap btnLaborDeVenta", "wait 0.5");
	}

	[Fact]
	public void NewVisit_ShowsTheStoredChoicesInOrderAndCallsAndLocates()
	{
		var screen = OpenForm();
		Assert.Contains("ASCapturaVisitaViewController", screen);
		Assert.Equal(new[] { "", "Opciones", "Información general" }, Headers());
		// The contact choices leave out id 1 and the prospect choices leave out id 3.
		Assert.Contains("FormaContacto: " + Segments<DBFormaContacto>(f => f.FormaContactoId != 1), screen);
		Assert.Contains("TipoProspecto: " + Segments<DBTipoProspecto>(t => t.TipoProspectoId != 3), screen);

		screen = app.Do("field FormaContacto Visita");
		var rangos = App.DatabaseConnection.Table<DBRangoInventario>().ToList().Select(r => r.Descripcion);
		// Choosing Visita brings a picker listing the inventory ranges in stored order.
		Assert.Contains("(picker: " + string.Join(", ", rangos) + ")", screen);

		// Tapping the phone field opens a tel: URL with the number typed.
		Assert.Contains("opened tel:8110001234", app.Do("field Telefono 8110001234", "tap Telefono"));
		app.Do("tap Guardar", "alert Ok");
		var visita = App.DatabaseConnection.Table<DBLaborVenta>().ToList().Last();
		// The saved visit carries these fixed check-in coordinates.
		Assert.Equal(19.4326m, visita.CheckInUbicacionLatitud);
		Assert.Equal(-99.1332m, visita.CheckInUbicacionLongitud);
	}

	[Fact]
	public void ContactForm_VisitaAddsTheProductGroupAt3AndAnotherRemovesIt()
	{
		OpenForm();
		app.Do("field FormaContacto Visita");
		// Visita adds "Catálogo de productos" as group 3, and another contact form removes it.
		Assert.Equal(new[] { "", "Opciones", "Información general", "Catálogo de productos" }, Headers());
		app.Do("field FormaContacto Correo");
		Assert.Equal(new[] { "", "Opciones", "Información general" }, Headers());
		// Without the catalog the one project group follows the general info, and stays when the contact changes.
		app.Do("field TipoProspecto Proyecto", "field TipoProspecto Cotizado");
		// Only one project group remains after switching from Proyecto to Cotizado.
		Assert.Equal(new[] { "", "Opciones", "Información general", "Cotizado" }, Headers());
		app.Do("field FormaContacto Videollamada");
		Assert.Equal(new[] { "", "Opciones", "Información general", "Cotizado" }, Headers());
	}

	[Theory]
	[InlineData("Proyecto", 1, false, "Proyecto", false)]
	[InlineData("Proyecto", 1, true, "Proyecto nuevo", true)]
	[InlineData("Cotizado", 2, false, "Cotizado", false)]
	[InlineData("Cotizado", 2, true, "Cotizado nuevo", true)]
	public void ProspectType_PutsItsProjectGroupAt4AndValidation(string tipo, int proyectoTipo, bool noneStored, string group, bool validates)
	{
		OpenForm();
		if (noneStored)
			App.DatabaseConnection.Execute("DELETE FROM TBLProyecto WHERE ProyectoTipoId = ?", proyectoTipo);
		app.Do("field FormaContacto Visita", "field TipoProspecto " + tipo);
		// Visita puts the catalog at 3, so the project group is at 4.
		Assert.Equal(group, Headers()[4]);
		Assert.Equal(validates, Form().EntityForm.ShouldValidate);
		Assert.Equal(!noneStored, Form().EntityForm.Groups[4].GroupView.HeaderButton != null);

		// Seguimiento drops the project group, leaving four groups and no validation.
		app.Do("field TipoProspecto Seguimiento");
		Assert.Equal(4, Headers().Length);
		Assert.False(Form().EntityForm.ShouldValidate);
	}

	[Fact]
	public async Task PickerAndSave_KeepsTheVisitWithItsProjectAndUploadsIt()
	{
		OpenForm();
		app.Do("field FormaContacto Visita", "field TipoProspecto Proyecto", "field Cliente Obras Sur", "field Pedido si",
			"field InvRollosVellalio 2", "field ProductoPedido si", "field MontoCobrado 1500.5", "field Notas Pedido urgente");
		// Captured before the picker opens. After a project is added its title must read "-".
		var plus = Form().EntityForm.Groups[4].GroupView.HeaderButton;
		var screen = app.Do("tap +");
		var proyectos = App.DatabaseConnection.Table<DBProyecto>().ToList();
		Assert.Contains("LaborVentaProyectoViewController", screen);
		Assert.Contains("(picker: " + string.Join(", ", proyectos.Select(p => p.ProyectoDesc).OrderBy(d => d)) + ")", screen);
		// Picks the last project by description.
		var elegido = proyectos.OrderBy(p => p.ProyectoDesc).Last();
		screen = app.Do("field Proyecto " + elegido.ProyectoDesc, "field Metros 120", "tap Agregar");
		Assert.Contains("ASCapturaVisitaViewController", screen);
		Assert.Equal("-", plus.CurrentTitle);

		Assert.Contains("Visita guardada", app.Do("tap Guardar"));
		app.Do("alert Ok");
		var visita = App.DatabaseConnection.Table<DBLaborVenta>().ToList().Last();
		var rangos = App.DatabaseConnection.Table<DBRangoInventario>().ToList();
		Assert.Equal("Obras Sur", visita.ClienteNombre);
		Assert.Equal(App.DatabaseConnection.Table<DBFormaContacto>().ToList().Single(f => f.Descripcion == "Visita").FormaContactoId, visita.FormaContactoId);
		Assert.Equal(App.DatabaseConnection.Table<DBTipoProspecto>().ToList().Single(t => t.Descripcion == "Proyecto").TipoProspectoId, visita.TipoProspectoId);
		Assert.True(visita.PC_PedidoFlag && visita.PedidoFlag);
		Assert.Equal(rangos[2].Id, visita.InventarioRangoSelvinix);
		Assert.Equal(1500.5m, visita.MontoCobrado);
		Assert.Equal("Pedido urgente", visita.Comentarios);
		// Metres are stored as a float next to the chosen project's id.
		Assert.Equal((elegido.Id, 120f), (visita.PedidoProyectoId, visita.PedidoMetros));
		// ProyectoTipoId 1 matches the Proyecto type, and CreatedBy 2 is luis's person id.
		Assert.Equal(1, visita.ProyectoTipoId);
		Assert.Equal(2, visita.CreatedBy);
		// The visit stays dirty until a sync uploads it.
		Assert.True(visita.Dirty);

		await new DataSync().SyncAll();
		var subidas = App.DatabaseConnection.Table<DBLaborVenta>().ToList().Where(l => l.ClienteNombre == "Obras Sur").ToList();
		Assert.NotEmpty(subidas);
		// Every Obras Sur labour in the shared store must have a service id and be marked synced
		// after the sync.
		Assert.All(subidas, l => Assert.True(l.LaborVentaId > 0 && l.Synced == 1));
	}
}
