// The data layer against the service stand-in: the local store set up, the sync after sign-in
// (download of every table, upload of changed cases and labours) and the cleanup rules.
using System.Reflection;
using Newtonsoft.Json.Linq;
using SQLite;
using Xunit;

namespace DRARITIA.Tests;

[Collection("App")]
public class DataTests
{
	readonly AppFixture app;

	public DataTests(AppFixture app) { this.app = app; }

	/// <summary>
	/// Reads the data helper's own connection. ShellTests checks that this is the same object as
	/// App.DatabaseConnection.
	/// </summary>
	static SQLiteConnection Db => DataSync.dbhelper.database;
	/// <summary>
	/// Taken once when the class loads and used for every year, month and age filter below.
	/// </summary>
	static readonly DateTime Now = DateTime.Now;

	/// <summary>
	/// Turns the callback-based sign-in into an awaitable task. It completes only when the callback
	/// runs, and a null user means the sign-in was refused.
	/// </summary>
	static Task<User> SignIn(string user, string password)
	{
		var done = new TaskCompletionSource<User>();
		DRARITIAService.AuthenticateAsync(user, password, u => done.SetResult(u));
		return done.Task;
	}

	static async Task Sync(string user)
	{
		// Passwords follow the user name plus "123" convention of the seeded users, and SyncAll
		// returning 1 is taken as a complete sync.
		Assert.NotNull(await SignIn(user, user + "123"));
		Assert.Equal(1, await new DataSync().SyncAll());
	}

	/// <summary>
	/// Row counts per table, in the order of Tables, so two results can be compared position by
	/// position.
	/// </summary>
	static List<int> Counts() => Tables.Select(t => Db.ExecuteScalar<int>("SELECT COUNT(*) FROM " + t)).ToList();

	/// <summary>
	/// SQLite table names, not class names. For example, DBCaso lives in TBLCasos and
	/// DBStatusAtencion in TBLStatusAtencion.
	/// </summary>
	static readonly string[] Tables = ("DBVendedor DBCliente DBPromocion DBCarteraSnapshot DBVentasAnualesMercado DBVentasAnualesRegion DBVentasAnualesVendedor " +
		"DBVentasAnualesCliente TBLProyecto TBLStatusAtencion DBTipoProspecto DBFormaContacto DBProyectoTipo DBLaborVenta DBRangoInventario DBMercado DBRegion TBLCasos").Split(' ');

	[Fact]
	public void SetupCreatesEveryTable()
	{
		DataSync.dbhelper.SetupDatabase();
		var tables = Db.QueryScalars<string>("SELECT name FROM sqlite_master WHERE type = 'table'");
		// Setup must also create these tables, which the sync does not fill.
		foreach (var t in Tables.Concat("DBAlert DBError DBRuta DBConfiguracion DBColor DBInventario DBBitacora DBOperativosVendedor DBOperativosRegion DBOperativosMercado".Split(' ')))
			Assert.Contains(t, tables);
	}

	[Fact]
	public async Task SignInRefusesAWrongPassword()
	{
		Assert.Null(await SignIn("ana", "mal"));
	}

	[Theory]
	[InlineData("ana", 1, new[] { 101, 102, 103, 104 })]
	[InlineData("luis", 2, new[] { 101, 102 })]
	public async Task SyncFillsEveryTableWithTheUsersRows(string user, int personId, int[] clientes)
	{
		await Sync(user);

		Assert.All(Counts(), n => Assert.True(n > 0));
		Assert.Equal(clientes, Db.Table<DBCliente>().ToList().Select(c => c.ClienteId).OrderBy(c => c));
		// ClienteId in the client sales table is a string, so it is parsed before comparing. Only
		// the current month's rows are counted.
		Assert.Equal(clientes, Db.Table<DBVentasAnualesCliente>().Where(v => v.Year == Now.Year && v.Month == Now.Month).ToList().Select(v => int.Parse(v.ClienteId)).OrderBy(c => c));
		// Market sales cover 24 distinct year and month pairs.
		Assert.Equal(24, Db.Table<DBVentasAnualesMercado>().ToList().Select(v => (v.Year, v.Month)).Distinct().Count());
		var snapshots = Db.Table<DBCarteraSnapshot>().ToList();
		Assert.All(clientes, c => Assert.Contains(snapshots, s => s.ClienteId == c));
		var casos = JArray.Parse(await app.Get("/GetCasos?UserId=" + personId, user, user + "123")).Select(c => (int)c["CaseNum"]);
		// Assert.Subset takes the superset first. Every case the service returns for the person
		// must be in the local store, which may hold more.
		Assert.Subset(Db.Table<DBCaso>().ToList().Select(c => c.CaseNum).ToHashSet(), casos.ToHashSet());
	}

	[Fact]
	public async Task SecondSyncReplacesTheRowsAlreadyStored()
	{
		await Sync("ana");
		var counts = Counts();

		Assert.Equal(1, await new DataSync().SyncAll());

		// Equal counts after a second sync show the sync replaces stored rows instead of adding
		// them again.
		Assert.Equal(counts, Counts());
	}

	[Fact]
	public async Task ChangedAndNewCasesGoUpAndComeBackSyncedWithTheirServerNumber()
	{
		await Sync("luis");
		var caso = Db.Table<DBCaso>().First(c => c.CaseNum == 1002);
		caso.StatusAtencion = "3";
		// Synced = 0 marks the edited case for upload. The inserted case has no CaseNum, so it
		// must get one from the service.
		caso.Synced = 0;
		Db.Update(caso);
		Db.Insert(new DBCaso { CustNum = 102, CustomerName = "Materiales Beta", Description = "Caso nuevo en el iPad", CaseStatus = "Abierto", StatusAtencion = "1" });

		await new DataSync().SyncAll();

		var nuevo = Db.Table<DBCaso>().ToList().Single(c => c.Description == "Caso nuevo en el iPad");
		// The new case must come back with a service number beyond 1007 instead of its default.
		Assert.True(nuevo.CaseNum > 1007);
		Assert.Equal(1, nuevo.Synced);
		Assert.Equal(1, Db.Table<DBCaso>().First(c => c.CaseNum == 1002).Synced);
		var server = JArray.Parse(await app.Get("/GetCasos?UserId=2", "luis", "luis123"));
		Assert.Equal("3", (string)server.Single(c => (int)c["CaseNum"] == 1002)["StatusAtencion"]);
		Assert.Single(server, c => (int)c["CaseNum"] == nuevo.CaseNum);
	}

	[Fact]
	public async Task NewLabourGoesUpOnceAndKeepsItsServerId()
	{
		await Sync("luis");
		DataSync.dbhelper.AddDBLaborVentas(new DBLaborVenta { CheckInFecha = Now, FormaContactoId = 2, ClienteId = 101, ClienteNombre = "Constructora Alfa", CreatedBy = 2, Comentarios = "Visita de prueba" });

		// Two syncs in a row. The Single check on the service below proves the labour was not
		// uploaded twice.
		await new DataSync().SyncAll();
		await new DataSync().SyncAll();

		var labor = Db.Table<DBLaborVenta>().ToList().Single(l => l.Comentarios == "Visita de prueba");
		Assert.Equal(1, labor.Synced);
		var server = JArray.Parse(await app.Get($"/GetLaboresVenta/2/{Now.Month}/{Now.Year}?userId=2", "luis", "luis123"));
		Assert.Equal(labor.LaborVentaId, (int)server.Single(l => (string)l["Comentarios"] == "Visita de prueba")["LaborVentaId"]);
	}

	[Fact]
	public async Task CleanDropsOldSyncedRowsAndCataloguesOnlyOnRequest()
	{
		await Sync("ana");
		// Fifteen days back, old enough for the cleanup rules checked here.
		var old = Now.AddDays(-15);
		var recent = Counts();
		// Rows 9001 are old and synced, and rows 9002 are old and unsynced, for both cases and
		// labours. Snapshot 9001 is old.
		Db.InsertAll(new[] { new DBCaso { CaseNum = 9001, Synced = 1, MobileLastUpdate = old }, new DBCaso { CaseNum = 9002, MobileLastUpdate = old } });
		Db.InsertAll(new[] { new DBLaborVenta { LaborVentaId = 9001, Synced = 1, UltimaActualizacion = old }, new DBLaborVenta { LaborVentaId = 9002, UltimaActualizacion = old } });
		Db.Insert(new DBCarteraSnapshot { CarteraClientesSnapshotId = 9001, UltimaActualizacion = old });

		// With false, the cleanup empties clients, drops the old synced case and labour and the
		// old snapshot, keeps both unsynced rows, and leaves catalogues alone.
		DataSync.dbhelper.CleanDatabase(false);

		Assert.Empty(Db.Table<DBCliente>().ToList());
		Assert.Equal(new[] { 9002 }, Db.Table<DBCaso>().Where(c => c.CaseNum > 9000).ToList().Select(c => c.CaseNum));
		Assert.Equal(new int?[] { 9002 }, Db.Table<DBLaborVenta>().Where(l => l.LaborVentaId > 9000).ToList().Select(l => l.LaborVentaId));
		// Expected counts: DBCliente drops to 0, and TBLCasos and DBLaborVenta gain one each for
		// the kept unsynced row. For example, 5 cases become 6. Every other table,
		// DBCarteraSnapshot included, stays as before, so snapshot 9001 must be gone.
		Assert.Equal(recent.Select((n, i) => Tables[i] == "DBCliente" ? 0 : Tables[i] == "TBLCasos" || Tables[i] == "DBLaborVenta" ? n + 1 : n), Counts());

		// With true, catalogues such as markets and statuses are emptied as well.
		DataSync.dbhelper.CleanDatabase(true);

		Assert.Empty(Db.Table<DBMercado>().ToList());
		Assert.Empty(Db.Table<DBStatusAtencion>().ToList());
		// Removes the kept unsynced rows so later tests sharing this store do not upload or count
		// them.
		Db.Execute("DELETE FROM TBLCasos WHERE CaseNum = 9002");
		Db.Execute("DELETE FROM DBLaborVenta WHERE LaborVentaId = 9002");
	}

	[Fact]
	public async Task SyncStoresEachEntityFieldByFieldAndTheScreensQueriesReadIt()
	{
		await Sync("ana");
		int y = Now.Year, m = Now.Month;

		await Same<DBMercado>("/GetMercados/1?userId=1", "MercadoId");
		await Same<DBRegion>("/GetRegiones?userId=1", "RegionId");
		await Same<DBVendedor>("/getusers/1", "PersonId");
		await Same<DBCliente>("/GetClientesPedidos/1/1?userId=1", "ClienteId");
		await Same<DBPromocion>("/GetPromociones?userId=1", "Identificador");
		// LastUpdatedOnLocal is skipped because it is not compared with the service's value.
		await Same<DBCarteraSnapshot>($"/GetCarteraSnapshot/1/{m}/{y}?userId=1", "CarteraClientesSnapshotId", "LastUpdatedOnLocal");
		await Same<DBCaso>("/GetCasos?UserId=1", "CaseNum");
		await Same<DBLaborVenta>($"/GetLaboresVenta/1/{m}/{y}?userId=1", "LaborVentaId");
		await Same<DBFormaContacto>("/GetFormasContacto?UserId=1", "Id");
		await Same<DBTipoProspecto>("/GetTiposProspecto?UserId=1", "Id");
		await Same<DBProyecto>("/GetProyectos?UserId=1", "Id");
		await Same<DBProyectoTipo>("/GetProyectoTipos?UserId=1", "Id");
		await Same<DBRangoInventario>("/GetRangosInventario?UserId=1", "Id");
		await Same<DBStatusAtencion>("/GetStatusAtencion?UserId=1", "Id");
		// The sales tables hold 24 months, so only the current year and month are matched against
		// the service.
		await Same<DBVentasAnualesMercado>($"/GetVentasAnualesMercado/{y}/{m}?userId=1", "MercadoId", v => v.Year == y && v.Month == m);
		await Same<DBVentasAnualesRegion>($"/GetVentasAnualesRegion/1/{y}/{m}", "RegionId", v => v.Year == y && v.Month == m);
		await Same<DBVentasAnualesVendedor>($"/GetVentasAnualesVendedor/1/{y}/{m}", "VendedorId", v => v.Year == y && v.Month == m);
		await Same<DBVentasAnualesCliente>($"/GetVentasAnualesCliente/1/{y}/{m}", "ClienteId", v => v.Year == y && v.Month == m);

		// Same filter and order as the form's query: not deleted, not dirty, id 1 left out, sorted
		// by description.
		var formas = from s in Db.Table<DBFormaContacto>() where s.DeletedFlag == false && s.Dirty == false && s.FormaContactoId != 1 orderby s.Descripcion select s.Descripcion;
		Assert.Equal(new[] { "Correo", "Videollamada", "Visita" }, formas.ToList());
		// Statuses other than NUEVO come back in stored order, not sorted.
		Assert.Equal(new[] { "EN REVISIÓN", "RESUELTO", "CERRADO" }, Db.Query<DBStatusAtencion>("SELECT * FROM TBLStatusAtencion WHERE Descr <> 'NUEVO'").Select(s => s.Descr));
		Assert.Contains("Torre Norte", Db.Query<DBProyecto>("SELECT * FROM TBLProyecto").Select(p => p.ProyectoDesc));
	}

	/// <summary>Every field the service sends that the table also has holds the service's value.</summary>
	async Task Same<T>(string path, string key, params string[] skip) where T : new() => await Same<T>(path, key, null, skip);

	/// <summary>
	/// Matches each service row to exactly one local row by the key, converted to the property's
	/// type; Single fails on none or on duplicates. It then compares every field the service sends
	/// that T also has, except those in skip. Fields T lacks are ignored.
	/// </summary>
	async Task Same<T>(string path, string key, Func<T, bool> where, params string[] skip) where T : new()
	{
		var rows = JArray.Parse(await app.Get(path, "ana", "ana123"));
		var local = Db.Table<T>().ToList().Where(where ?? (x => true)).ToList();
		var id = typeof(T).GetProperty(key);
		Assert.NotEmpty(rows);
		foreach (JObject row in rows)
		{
			var item = local.Single(x => Equals(id.GetValue(x), row[key].ToObject(id.PropertyType)));
			foreach (var p in row.Properties().Where(p => !skip.Contains(p.Name)))
				if (typeof(T).GetProperty(p.Name) is PropertyInfo prop)
					Assert.True(Equals(p.Value.ToObject(prop.PropertyType), prop.GetValue(item)), typeof(T).Name + "." + p.Name + " " + p.Value + " " + prop.GetValue(item));
		}
	}
}
