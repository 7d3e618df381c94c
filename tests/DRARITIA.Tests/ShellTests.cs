// Start, sign-in (three branches), home, settings and the Utils calls against the service stand-in.
using Newtonsoft.Json.Linq;
using Xunit;

namespace DRARITIA.Tests;

[Collection("App")]
public class ShellTests
{
	readonly AppFixture app;

	public ShellTests(AppFixture app) { this.app = app; }

	[Fact]
	public void Start_ShowsSignInWithLocalStoreReady()
	{
		var screen = app.Restart();
		Assert.Contains("LoginViewController", screen);
		// The app and the data helper use the same connection object.
		Assert.Same(DataSync.dbhelper.database, App.DatabaseConnection);
	}

	[Theory]
	[InlineData("", "", "Ingrese un usuario y una contraseña.")]
	[InlineData("ana", "mala", "Verifique su usuario y contraseña.")]
	[InlineData("ana", "ana123", "No se pudo conectar con el servidor.", "http://127.0.0.1:1")]
	public void SignIn_Refused_ShowsAlertAndStays(string user, string password, string alert, string url = null)
	{
		app.Restart();
		// In the empty case nothing is typed into either field.
		if (user != "")
			app.Do("type txtUsuario " + user, "type txtPassword " + password);
		Utils.URL_BASE = url ?? app.Url;
		try { app.Do("tap btnEntrar"); }
		finally { Utils.URL_BASE = app.Url; }
		// Waits up to 20 s for the alert before reading its text.
		var screen = app.Until("alert:");
		Assert.Contains(alert, screen);
		Assert.DoesNotContain("HomeViewController", screen);
	}

	[Theory]
	[InlineData("ana", "ana123")]
	[InlineData("luis", "luis123")]
	public async Task SignIn_Right_ShowsHomeWithOwnNameRoleCasesAndCatalogues(string user, string password)
	{
		var screen = app.SignIn(user, password);
		var me = JObject.Parse(await app.Get("/api/usuarios/current?usuario=" + user, user, password));
		Assert.Contains("HomeViewController", screen);
		Assert.Contains((string)me["PersonName"], screen);
		Assert.Contains((string)me["RoleName"], screen);
		// The token is shared between Utils and App. The session keeps PersonId as a string, and
		// TipoUsuario holds RoleId.
		Assert.Equal(Utils.TOKEN, App.MyToken);
		Assert.Equal((string)me["PersonId"], App.InMemorySettings["sessionVendedorId"]);
		Assert.Equal((int)me["RoleId"], CurrentUser.TipoUsuario);

		var first = JArray.Parse(await app.Get("/api/casos?from=0&count=10", user, password));
		var stored = App.DatabaseConnection.Table<DBCaso>().ToList().Select(c => c.CaseNum).ToList();
		// The service's first ten cases must already be stored after sign-in.
		Assert.All(first, c => Assert.Contains((int)c["CaseNum"], stored));

		// Waits until the models are loaded and the "Cargando" text is gone, then compares their
		// count with the service catalogue.
		app.WaitFor(() => Utils.Modelos != null && !UIKit.UIApplication.Screen().Contains("Cargando"));
		Assert.Equal(JArray.Parse(await app.Get("/api/catalogos/Modelos", user, password)).Count, Utils.Modelos.Count);
		Assert.DoesNotContain("Cargando", UIKit.UIApplication.Screen());
	}

	[Fact]
	public void Settings_RefreshesCataloguesAndLogsOutToSignIn()
	{
		app.SignIn("ana", "ana123");
		app.WaitFor(() => Utils.Modelos != null);
		// Set to null so that a value afterwards shows that opening the settings reloaded it.
		Utils.TiposDeActividad = null;
		var screen = app.Do("tap btnSettings");
		Assert.Contains("Pasword", screen);
		app.WaitFor(() => Utils.TiposDeActividad != null);
		Assert.NotNull(Utils.TiposDeActividad);

		screen = app.Do("tap Logout");
		Assert.Contains("LoginViewController", screen);
		Assert.DoesNotContain("Exception", screen);
		// After logout another user can sign in, and the home screen shows that user's name.
		app.Do("type txtUsuario luis", "type txtPassword luis123", "tap btnEntrar");
		Assert.Contains("Luis", app.Until("HomeViewController"));
	}

	[Fact]
	public async Task Utils_BandejasKeepTheirStatusAndRefuseABadToken()
	{
		app.SignIn("luis", "luis123");
		await Utils.GetBandejaA();
		await Utils.GetBandejaC();
		await Utils.GetBandejaE();
		Assert.All(Utils.BandejaA, c => Assert.Equal("Abierto", c.CaseStatus));
		Assert.All(Utils.BandejaC, c => Assert.Equal("Cerrado", c.CaseStatus));
		Assert.All(Utils.BandejaE, c => Assert.Equal("En proceso", c.CaseStatus));
		// The three trays split by status together hold all of luis's cases, each counted once.
		Assert.Equal(JArray.Parse(await app.Get("/api/casos?from=0&count=1000", "luis", "luis123")).Count, Utils.BandejaA.Count + Utils.BandejaC.Count + Utils.BandejaE.Count);

		var token = Utils.TOKEN;
		Utils.TOKEN = "caducado";
		// An unknown token makes the tray call throw HttpRequestException. The finally block puts
		// the real token back for later tests.
		try { await Assert.ThrowsAsync<HttpRequestException>(Utils.GetBandejaA); }
		finally { Utils.TOKEN = token; }
	}
}
