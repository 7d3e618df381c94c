// Shared fixture for the app's tests: the service stand-in in-process on a loopback port, the app's
// data folder in a temp dir, and the app started on the UI loop with its first screen shown.
using System.Net.Http.Headers;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Hosting;
using UIKit;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DRARITIA.Tests;

[CollectionDefinition("App")]
public class AppCollection : ICollectionFixture<AppFixture> { }

public class AppFixture : IDisposable
{
	public WebApplication Server { get; }
	public string Url { get; }
	public string DataDir { get; }

	public AppFixture()
	{
		DataDir = Directory.CreateTempSubdirectory("draritia-tests-").FullName;
		Environment.SetEnvironmentVariable("HOME", DataDir);
		Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataDir);
		Server = ServerHost.Create(new[] { "--urls", "http://127.0.0.1:0" });
		Server.Start();
		Url = Server.Urls.First();
		Environment.SetEnvironmentVariable("DRARITIA_API_URL", Url);
		Utils.URL_BASE = Url;
		Restart();
	}

	/// <summary>Starts the app again as Main does (UIApplication.Launch): a new key window on the sign-in screen; returns it.</summary>
	public string Restart()
	{
		UIApplication.Launch("AppDelegate");
		UIApplication.Run(() => UIApplication.SharedApplication.Delegate.Window.MakeKeyAndVisible());
		return UIApplication.Screen();
	}

	/// <summary>Runs the commands as typed on the console; returns the screen after the last one.</summary>
	public string Do(params string[] commands)
	{
		var screen = "";
		foreach (var c in commands)
			screen = UIApplication.Execute(c);
		return screen;
	}

	/// <summary>Restarts the app and signs in with the sign-in screen; returns the screen then shown.</summary>
	public string SignIn(string user, string password)
	{
		Restart();
		Do("type txtUsuario " + user, "type txtPassword " + password, "tap btnEntrar");
		return Until("HomeViewController");
	}

	/// <summary>Waits until the condition holds (at most 20 s).</summary>
	public void WaitFor(Func<bool> condition)
	{
		for (int i = 0; i < 200 && !condition(); i++)
			UIApplication.Idle(100);
	}

	/// <summary>Waits until the screen shows the text (at most 20 s); returns the screen.</summary>
	public string Until(string text)
	{
		WaitFor(() => UIApplication.Screen().Contains(text));
		return UIApplication.Screen();
	}

	/// <summary>GET from the service stand-in as the given user (signs in for a token); the raw JSON.</summary>
	public async Task<string> Get(string path, string user = null, string password = null)
	{
		using var client = new HttpClient();
		if (user != null)
		{
			var login = await client.PostAsync(Url + "/api/usuarios/login", new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(new { usuario = user, password, clientType = 2 }), System.Text.Encoding.UTF8, "application/json"));
			var token = Newtonsoft.Json.Linq.JObject.Parse(await login.Content.ReadAsStringAsync())["access_token"].ToString();
			client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
		}
		return await client.GetStringAsync(Url + path);
	}

	public void Dispose()
	{
		Server.StopAsync().Wait();
	}
}
