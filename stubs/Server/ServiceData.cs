// Stand-in of the app's REST service: the seed data of data.json and the queries the endpoints answer from.
using System.Globalization;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

public class ServiceData
{
	public static readonly JsonSerializerOptions Options = new JsonSerializerOptions { PropertyNamingPolicy = null, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
	public static readonly JsonNodeOptions Insensitive = new JsonNodeOptions { PropertyNameCaseInsensitive = true };
	readonly JsonObject data;

	public ServiceData(JsonObject data) { this.data = data; }

	public JsonArray this[string name] => data[name]?.AsArray() ?? new JsonArray();
	public JsonObject Catalogs => data["catalogos"].AsObject();

	public static string S(JsonNode o, string key) => (key == null ? o : o?[key])?.ToString();
	public static int I(JsonNode o, string key) => int.TryParse(S(o, key), out var n) ? n : 0;
	public static decimal D(JsonNode o, string key) => decimal.TryParse(S(o, key), NumberStyles.Any, CultureInfo.InvariantCulture, out var n) ? n : 0;

	/// <summary>A copy of the row without the keys only the service keeps (passwords, owners).</summary>
	public static JsonObject Out(JsonNode o, params string[] drop)
	{
		var copy = o.DeepClone().AsObject();
		foreach (var k in drop) copy.Remove(k);
		return copy;
	}

	public JsonObject Find(string list, string key, int id) => this[list].FirstOrDefault(x => I(x, key) == id)?.AsObject();
	public JsonObject Person(int id) => Find("usuarios", "PersonId", id);
	public JsonObject PersonByName(string name) => this["usuarios"].FirstOrDefault(x => string.Equals(S(x, "Username"), name, StringComparison.OrdinalIgnoreCase))?.AsObject();

	/// <summary>The person and, recursively, the reps whose jefe he is.</summary>
	public HashSet<int> Team(int id)
	{
		var team = new HashSet<int> { id };
		foreach (var p in this["usuarios"].Where(p => I(p, "JefeId") == id && I(p, "PersonId") != id))
			team.UnionWith(Team(I(p, "PersonId")));
		return team;
	}

	/// <summary>The reps seen through every positive id given (path vendedorId, query userId); null = no filter.</summary>
	public HashSet<int> Scope(params string[] ids)
	{
		HashSet<int> scope = null;
		foreach (var v in ids)
			if (int.TryParse(v, out var n) && n > 0) {
				var team = Team(n);
				if (scope == null) scope = team; else scope.IntersectWith(team);
			}
		return scope;
	}

	public static bool In(HashSet<int> scope, int id) => scope == null || scope.Contains(id);

	/// <summary>The User JSON: the person with his region and market names, without password nor jefe.</summary>
	public JsonObject User(JsonNode p)
	{
		var u = Out(p, "Password", "JefeId");
		u["RegionName"] = S(Find("regiones", "RegionId", I(p, "RegionId")), "RegionDesc");
		u["MercadoName"] = S(Find("mercados", "MercadoId", I(p, "MercadoId")), "MercadoDesc");
		return u;
	}

	public IEnumerable<JsonObject> Clients(HashSet<int> scope) => this["clientes"].Select(c => c.AsObject()).Where(c => In(scope, I(c, "VendedorId")));

	/// <summary>One row per client with his sale (base of the year × factor of the month) and target of that month.</summary>
	public List<(JsonObject c, decimal venta, decimal meta)> Sales(int year, int month, HashSet<int> scope = null)
	{
		var rows = new List<(JsonObject, decimal, decimal)>();
		var ventas = data["ventas"];
		if (month < 1 || month > 12) return rows;
		var factor = D(ventas["Factores"][month - 1], null);
		foreach (var v in ventas["Clientes"].AsArray()) {
			var c = Find("clientes", "ClienteId", I(v, "ClienteId"));
			if (c == null || v["Venta"]?[year.ToString()] == null || !In(scope, I(c, "VendedorId"))) continue;
			rows.Add((c, Math.Round(D(v["Venta"], year.ToString()) * factor), D(v["Meta"], year.ToString())));
		}
		return rows;
	}

	/// <summary>A sales total row carrying the names of every level given (market, region, rep, client).</summary>
	public JsonObject SalesRow(int year, int month, IEnumerable<(JsonObject c, decimal venta, decimal meta)> rows, int mercado, int region = 0, int vendedor = 0, int cliente = 0)
	{
		var r = new JsonObject();
		if (mercado > 0) { r["MercadoId"] = mercado.ToString(); r["MercadoName"] = S(Find("mercados", "MercadoId", mercado), "MercadoDesc"); }
		if (region > 0) { r["RegionId"] = region.ToString(); r["RegionName"] = S(Find("regiones", "RegionId", region), "RegionDesc"); }
		if (vendedor > 0) { r["VendedorId"] = vendedor.ToString(); r["VendedorName"] = S(Person(vendedor), "PersonName"); }
		if (cliente > 0) { r["ClienteId"] = cliente.ToString(); r["ClienteName"] = S(Find("clientes", "ClienteId", cliente), "ClienteName"); }
		decimal venta = rows.Sum(x => x.venta), meta = rows.Sum(x => x.meta);
		r["Year"] = year; r["Month"] = month; r["TotalVenta"] = venta; r["TotalMeta"] = meta; r["Diferencia"] = venta - meta;
		return r;
	}

	/// <summary>The receivables of each client in scope at the end of that month (base amounts × factor of the month).</summary>
	public IEnumerable<JsonObject> Snapshots(int year, int month, HashSet<int> scope)
	{
		var cartera = data["cartera"];
		if (month < 1 || month > 12 || !cartera["Years"].AsArray().Any(y => I(y, null) == year)) yield break;
		var factor = D(data["ventas"]["Factores"][month - 1], null);
		var date = new DateTime(year, month, DateTime.DaysInMonth(year, month), 18, 0, 0);
		foreach (var b in cartera["Clientes"].AsArray()) {
			var c = Find("clientes", "ClienteId", I(b, "ClienteId"));
			if (c == null || !In(scope, I(c, "VendedorId"))) continue;
			int v = I(c, "VendedorId"), r = I(c, "RegionId"), m = I(c, "MercadoId"), jefe = I(Person(v), "JefeId");
			var s = new JsonObject {
				["CarteraClientesSnapshotId"] = year * 100000 + month * 1000 + I(c, "ClienteId"),
				["SalesRepList"] = jefe > 0 ? v + "," + jefe : v.ToString(),
				["MercadoId"] = m, ["MercadoName"] = S(Find("mercados", "MercadoId", m), "MercadoDesc"),
				["RegionId"] = r, ["RegionName"] = S(Find("regiones", "RegionId", r), "RegionDesc"),
				["VendedorId"] = v, ["VendedorName"] = S(Person(v), "PersonName"),
				["ClienteId"] = I(c, "ClienteId"), ["ClienteName"] = S(c, "ClienteName")
			};
			decimal total = 0;
			foreach (var k in new[] { "Corriente", "Hasta30", "De31Hasta60", "De61Hasta90", "De91Hasta120", "Mas120" }) {
				var amount = Math.Round(D(b, k) * factor);
				s[k] = amount;
				total += amount;
			}
			s["Cartera"] = total;
			s["VtasContado"] = Math.Round(D(b, "VtasContado") * factor);
			s["VtasCredito"] = Math.Round(D(b, "VtasCredito") * factor);
			s["LastUpdatedOnServer"] = date;
			s["LastUpdatedOnLocal"] = date;
			yield return s;
		}
	}

	/// <summary>A catalogue row with the base names and the names the screens read (…Id, Descripcion, DeletedFlag, Descr, ProyectoDesc).</summary>
	public static JsonObject Catalog(JsonNode row, string idName)
	{
		var r = Out(row);
		r[idName] ??= I(row, "Id");
		r["Descripcion"] = S(row, "Description");
		r["DeletedFlag"] = S(row, "ActiveFlag") != "true";
		if (idName == "StatusAtencionId") r["Descr"] = S(row, "Description");
		if (idName == "ProyectoId") r["ProyectoDesc"] = S(row, "Description");
		return r;
	}

	/// <summary>
	/// Stores the uploaded items (only the fields the seed rows have) under their id, giving the next id to new ones,
	/// and answers one result per item.
	/// </summary>
	public JsonArray Store(string list, string idKey, JsonArray items, Func<JsonObject, int, bool, JsonObject> result, Action<JsonObject, JsonObject> onInsert = null)
	{
		var rows = this[list];
		var keys = rows.SelectMany(r => r.AsObject().Select(p => p.Key)).Distinct().Where(k => k != "UserId").ToList();
		var results = new JsonArray();
		foreach (var node in items) {
			var item = node.AsObject();
			int id = I(item, idKey);
			var row = id > 0 ? rows.FirstOrDefault(r => I(r, idKey) == id)?.AsObject() : null;
			bool insert = row == null;
			if (insert) {
				row = new JsonObject();
				onInsert?.Invoke(row, item);
				rows.Add(row);
				if (id <= 0) id = rows.Max(r => I(r, idKey)) + 1;
			}
			foreach (var k in keys)
				if (item.TryGetPropertyValue(k, out var v)) row[k] = v?.DeepClone();
			row[idKey] = id;
			results.Add(result(item, id, insert));
		}
		return results;
	}
}
