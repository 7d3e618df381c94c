// Stand-in of the reporting library's collector service: POST /api/{name} for the library's Api names,
// API key (40 characters) in the X-Api-Key header, body plain or gzip. A "collected" post is a batch of
// journal items, each naming its own endpoint; any other post is one item. Prints one line per item and
// keeps the items (GET /api/collected/items returns them).
using System.IO.Compression;
using System.Text.Json;
using System.Text.Json.Nodes;

public static class Collector
{
	static readonly string[] Names = { "track", "identity", "crash", "crashblob", "device", "ping", "session", "collected" };

	public static void Map(WebApplication app)
	{
		var items = new List<JsonObject>();
		app.MapGet("/api/collected/items", () => { lock (items) return Results.Text(new JsonArray(items.Select(i => i.DeepClone()).ToArray()).ToJsonString(), "application/json"); });
		app.MapPost("/api/{name}", async (string name, HttpRequest request) => {
			if (!Names.Contains(name))
				return Results.NotFound();
			if (request.Headers["X-Api-Key"].ToString().Length != 40)
				return Results.Unauthorized();
			var body = request.Headers.ContentEncoding.ToString() == "gzip" ? new GZipStream(request.Body, CompressionMode.Decompress) : request.Body;
			var text = await new StreamReader(body).ReadToEndAsync();
			JsonNode posted;
			try {
				posted = text.Trim().Length == 0 ? new JsonObject() : JsonNode.Parse(text);
			} catch (JsonException e) {
				return Results.BadRequest(e.Message);
			}
			var received = name == "collected"
				? posted.AsArray().Select(i => (i["Endpoint"]?.GetValue<string>(), JsonNode.Parse(i["DataString"]?.GetValue<string>() ?? "{}")))
				: new[] { (name, posted) };
			foreach (var (endpoint, data) in received) {
				var item = new JsonObject { ["endpoint"] = endpoint, ["data"] = data };
				lock (items)
					items.Add(item);
				var line = data.ToJsonString();
				Console.WriteLine("collector: " + endpoint + " " + (line.Length > 240 ? line.Substring(0, 240) + "..." : line));
			}
			return name == "ping" ? Results.Json(new Dictionary<string, string> { ["status"] = "ok" }) : Results.Ok();
		});
	}
}
