// Stand-in of the app's REST service: every endpoint the app calls, answered from data.json (see ServiceData),
// plus the library's collector (Collector.Map).
using System.Collections.Concurrent;
using System.Text.Json.Nodes;
using static ServiceData;

/// <summary>
/// Builds the web app by loading data.json (from the given path, or else from whichever of the
/// content root and the app folder has it first) into one ServiceData, and maps every route onto
/// that data. The login route checks the username and password against the people rows and records
/// a random hex token for that person's id in an in-memory map. Routes mapped through Get look up
/// the bearer token in that map, answer 401 when it is not there, and run their query under a lock
/// on the data, where a null answer becomes 404. Uploads go through Store under the same lock
/// without a token, and the collector routes are added last.
/// </summary>
public static class ServerHost
{
	public static WebApplication Create(string[] args, string dataFile = null)
	{
		var builder = WebApplication.CreateBuilder(args);
		builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
		var app = builder.Build();
		dataFile ??= new[] { builder.Environment.ContentRootPath, AppContext.BaseDirectory }.Select(d => Path.Combine(d, "data.json")).First(File.Exists);
		var db = new ServiceData(JsonNode.Parse(File.ReadAllText(dataFile), Insensitive).AsObject());
		var tokens = new ConcurrentDictionary<string, int>();

		IResult Json(JsonNode node) => Results.Text(node.ToJsonString(Options), "application/json");
		JsonArray Array(IEnumerable<JsonNode> rows) => new JsonArray(rows.ToArray());
		string R(HttpContext c, string key) => c.Request.RouteValues[key]?.ToString();
		string Q(HttpContext c, string key) => c.Request.Query[key].ToString();
		int Int(string v) => int.TryParse(v, out var n) ? n : 0;
		// Calls that send a bearer token: refused (401) unless the token came from the login.
		void Get(string pattern, Func<HttpContext, JsonObject, JsonNode> answer) =>
			app.MapGet(pattern, (HttpContext c) => {
				var auth = c.Request.Headers.Authorization.ToString();
				var user = auth.StartsWith("Bearer ") && tokens.TryGetValue(auth.Substring(7).Trim(), out var id) ? db.Person(id) : null;
				if (user == null) return Results.Unauthorized();
				lock (db) {
					var node = answer(c, user);
					return node == null ? Results.NotFound() : Json(node);
				}
			});
		async Task<JsonArray> Body(HttpContext c) => (await JsonNode.ParseAsync(c.Request.Body, Insensitive)) as JsonArray;

		// Shell (Utils) calls.
		app.MapPost("/api/usuarios/login", async (HttpContext c) => {
			var body = await JsonNode.ParseAsync(c.Request.Body, Insensitive);
			var user = db.PersonByName(S(body, "usuario"));
			if (user == null || S(user, "Password") != S(body, "password")) return Results.Unauthorized();
			var token = Convert.ToHexString(System.Security.Cryptography.RandomNumberGenerator.GetBytes(24));
			tokens[token] = I(user, "PersonId");
			return Json(new JsonObject { ["access_token"] = token });
		});
		Get("/api/usuarios/current", (c, u) => db.PersonByName(Q(c, "usuario")) is JsonObject p ? db.User(p) : null);
		IEnumerable<JsonNode> CasesOf(JsonObject u) => db["casos"].Where(k => In(db.Team(I(u, "PersonId")), I(k, "UserId"))).OrderBy(k => I(k, "CaseNum")).Select(k => Out(k, "UserId"));
		Get("/api/casos", (c, u) => Array(CasesOf(u).Skip(Int(Q(c, "from"))).Take(Q(c, "count") == "" ? int.MaxValue : Int(Q(c, "count")))));
		Get("/api/bandeja/{estado}", (c, u) => new Dictionary<string, string> { ["A"] = "Abierto", ["C"] = "Cerrado", ["E"] = "En proceso" }
			.TryGetValue(R(c, "estado").ToUpperInvariant(), out var status) ? Array(CasesOf(u).Where(k => S(k, "CaseStatus") == status)) : null);
		Get("/api/catalogos/{name}", (c, u) => {
			var list = (db.Catalogs[R(c, "name")] as JsonArray)?.Select(x => S(x, null)).ToList();
			return list == null ? null : Array(list.Select((d, i) => (JsonNode)new JsonObject { ["Id"] = i + 1, ["Descripcion"] = d }));
		});
		IEnumerable<JsonNode> Indicators(string user) => db["indicadores"].Where(x => string.Equals(S(x, "user"), user, StringComparison.OrdinalIgnoreCase)).Select(x => Out(x));
		Get("/api/indicadores", (c, u) => Array(db.Team(I(u, "PersonId")).OrderBy(id => id).SelectMany(id => Indicators(S(db.Person(id), "Username")))));
		Get("/api/indicadores/{user}", (c, u) => Array(Indicators(R(c, "user")).Where(x => Q(c, "oficina") == "" || S(x, "strIdOficinaSVM") == Q(c, "oficina"))));

		// DRARITIAService calls.
		Get("/GetCasos", (c, u) => Array(db["casos"].Where(k => In(db.Scope(Q(c, "userId")), I(k, "UserId"))).OrderBy(k => I(k, "CaseNum")).Select(k => Out(k, "UserId"))));
		Get("/GetClientesPedidos/{mercadoId}/{vendedorId}", (c, u) => Array(db.Clients(db.Scope(R(c, "vendedorId"), Q(c, "userId")))
			.Where(x => Int(R(c, "mercadoId")) <= 0 || I(x, "MercadoId") == Int(R(c, "mercadoId"))).Select(x => Out(x))));
		Get("/GetCarteraSnapshot/{vendedorId}/{mes}/{anio}", (c, u) => Array(db.Snapshots(Int(R(c, "anio")), Int(R(c, "mes")), db.Scope(R(c, "vendedorId"), Q(c, "userId")))));
		Get("/GetLaboresVenta/{vendedorId}/{mes}/{anio}", (c, u) => {
			var scope = db.Scope(R(c, "vendedorId"), Q(c, "userId"));
			return Array(db["labores"].Where(l => In(scope, I(l, "CreatedBy")) && DateTime.TryParse(S(l, "CheckInFecha"), out var d)
				&& d.Month == Int(R(c, "mes")) && d.Year == Int(R(c, "anio"))).Select(l => Out(l)));
		});
		// Markets and regions where the reps in scope work or have clients.
		(HashSet<int>, HashSet<int>) Places(HashSet<int> scope)
		{
			var people = db["usuarios"].Where(p => In(scope, I(p, "PersonId"))).Concat(db.Clients(scope)).ToList();
			return (people.Select(p => I(p, "MercadoId")).ToHashSet(), people.Select(p => I(p, "RegionId")).ToHashSet());
		}
		Get("/GetMercados/{vendedorId}", (c, u) => {
			var (mercados, _) = Places(db.Scope(R(c, "vendedorId"), Q(c, "userId")));
			return Array(db["mercados"].Where(m => mercados.Contains(I(m, "MercadoId"))).Select(m => { var o = Out(m); o["MercadoName"] = S(m, "MercadoDesc"); return (JsonNode)o; }));
		});
		Get("/GetRegiones", (c, u) => {
			var (_, regiones) = Places(db.Scope(Q(c, "userId")));
			return Array(db["regiones"].Where(r => regiones.Contains(I(r, "RegionId"))).Select(r => { var o = Out(r); o["RegionName"] = S(r, "RegionDesc"); return (JsonNode)o; }));
		});
		Get("/GetPromociones", (c, u) => Array(db["promociones"].Select(p => Out(p))));
		foreach (var (path, list, id) in new[] { ("/GetFormasContacto", "formasContacto", "FormaContactoId"), ("/GetTiposProspecto", "tiposProspecto", "TipoProspectoId"),
			("/GetProyectos", "proyectos", "ProyectoId"), ("/GetProyectoTipos", "proyectoTipos", "ProyectoTipoId"),
			("/GetRangosInventario", "rangosInventario", "RangoInventarioId"), ("/GetStatusAtencion", "statusAtencion", "StatusAtencionId") })
			Get(path, (c, u) => Array(db[list].Select(x => Catalog(x, id))));
		Get("/getusers/{mercado}", (c, u) => {
			var m = R(c, "mercado");
			var mercado = db["mercados"].FirstOrDefault(x => S(x, "MercadoId") == m || string.Equals(S(x, "SelvinixId"), m, StringComparison.OrdinalIgnoreCase)
				|| string.Equals(S(x, "MercadoDesc"), m, StringComparison.OrdinalIgnoreCase));
			return Array(db["usuarios"].Where(p => m == "0" || (mercado != null && I(p, "MercadoId") == I(mercado, "MercadoId"))).Select(p => db.User(p)));
		});

		// Annual sales: the client rows of the year and month summed per market, region, rep or client.
		Get("/GetVentasAnualesMercado/{year}/{month}", (c, u) => {
			int y = Int(R(c, "year")), mo = Int(R(c, "month"));
			return Array(db.Sales(y, mo, db.Scope(Q(c, "userId"))).GroupBy(s => I(s.c, "MercadoId")).OrderBy(g => g.Key).Select(g => db.SalesRow(y, mo, g, g.Key)));
		});
		Get("/GetVentasAnualesRegion/{mercadoId}/{year}/{month}", (c, u) => {
			int y = Int(R(c, "year")), mo = Int(R(c, "month")), m = Int(R(c, "mercadoId"));
			return Array(db.Sales(y, mo).Where(s => I(s.c, "MercadoId") == m).GroupBy(s => I(s.c, "RegionId")).OrderBy(g => g.Key).Select(g => db.SalesRow(y, mo, g, m, g.Key)));
		});
		Get("/GetVentasAnualesVendedor/{regionId}/{year}/{month}", (c, u) => {
			int y = Int(R(c, "year")), mo = Int(R(c, "month")), r = Int(R(c, "regionId"));
			return Array(db.Sales(y, mo).Where(s => I(s.c, "RegionId") == r).GroupBy(s => I(s.c, "VendedorId")).OrderBy(g => g.Key)
				.Select(g => db.SalesRow(y, mo, g, I(g.First().c, "MercadoId"), r, g.Key)));
		});
		Get("/GetVentasAnualesCliente/{vendedorId}/{year}/{month}", (c, u) => {
			int y = Int(R(c, "year")), mo = Int(R(c, "month"));
			var all = db.Sales(y, mo);
			return Array(db.Sales(y, mo, db.Scope(R(c, "vendedorId"))).OrderBy(s => I(s.c, "ClienteId")).Select(s => {
				var row = db.SalesRow(y, mo, new[] { s }, I(s.c, "MercadoId"), I(s.c, "RegionId"), I(s.c, "VendedorId"), I(s.c, "ClienteId"));
				row["VendedorMeta"] = all.Where(x => I(x.c, "VendedorId") == I(s.c, "VendedorId")).Sum(x => x.meta);
				return row;
			}));
		});
		app.MapGet("/Api/Client/GetGraficaVentasMensualesAñoActual/{year}/{month}", (int year, int month) => {
			lock (db) return Json(new JsonObject { ["VentasActual"] = (float)db.Sales(year, month).Sum(s => s.venta) });
		});

		// Uploads (no auth): stored in memory, seen by later GETs; one result per item.
		app.MapPost("/UpdateCasos", async (HttpContext c) => {
			var items = await Body(c);
			if (items == null) return Results.BadRequest();
			lock (db) return Json(db.Store("casos", "CaseNum", items,
				(item, id, insert) => new JsonObject { ["CaseLocalId"] = I(item, "CasoLocalId") is int l && l > 0 ? l : null, ["CaseNum"] = id, ["UpdatedOK"] = true, ["SyncType"] = "U" },
				(row, item) => row["UserId"] = I(db.Find("clientes", "ClienteId", I(item, "CustNum")), "VendedorId")));
		});
		app.MapPost("/UpdateLaboresVenta", async (HttpContext c) => {
			var items = await Body(c);
			if (items == null) return Results.BadRequest();
			lock (db) return Json(db.Store("labores", "LaborVentaId", items,
				(item, id, insert) => new JsonObject { ["LaborVentaLocalId"] = item["LocalId"]?.DeepClone(), ["LaborVentaId"] = id, ["UpdatedOK"] = true, ["SyncType"] = insert ? "I" : "U" }));
		});

		Collector.Map(app);
		return app;
	}
}
