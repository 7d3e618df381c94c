/*
 * Drives the Insights facade end to end against a local collector server. The first test sets up a
 * window with a navigation stack, then calls the in-process API. The second starts the example app
 * as a separate dotnet process twice. Both tests check results by polling the collector's list of
 * received items with WaitFor, grouped by endpoint. The first test clears the static Device.core
 * and Config.apiKey before and after it, because those statics hold the initialized state between
 * tests.
 */
using System.Diagnostics;
using System.Text;
using UIKit;
using Xamarin.InsightsCore;
using Xunit;
using static Insights.Tests.Shared;

namespace Insights.Tests
{
	public class InsightsTests
	{
		[Fact]
		public void Initialize_ChecksKey_ThenSendsIdentifyTrackTimedReportDeviceAndScreens()
		{
			// The collector URL must be in the environment before Initialize reads it.
			Environment.SetEnvironmentVariable("INSIGHTS_API_URL", CollectorUrl);
			// Clears any core and key left by an earlier test, so both Initialize calls below
			// start from an uninitialized library.
			Device.core = null;
			Config.apiKey = null;
			UINavigationController nav = null;
			UIApplication.Run(() => {
				var window = new UIWindow();
				window.RootViewController = nav = new UINavigationController(new UIViewController { Title = "First" });
				window.MakeKeyAndVisible();
			});
			// The data folder must exist before the library writes into it.
			Directory.CreateDirectory(Xamarin.Insights.ApplicationInformation.DataPath);
			Device.platformServices = new PlatformServices();
			try {
				// A report made before Initialize must never reach the collector; the
				// DoesNotContain check on the crash endpoint below depends on that.
				Xamarin.Insights.Report(new Exception("before Initialize"));
				// A key as short as "short" is refused. Once a 40-character key has been accepted,
				// a second Initialize throws "already initialized".
				Assert.StartsWith("Invalid API key", Assert.ThrowsAny<Exception>(() => Xamarin.Insights.Initialize("short")).Message);

				Xamarin.Insights.Initialize(Key('f'));
				Assert.Contains("already initialized", Assert.ThrowsAny<Exception>(() => Xamarin.Insights.Initialize(Key('f'))).Message);

				// Lets the UI loop finish pending work before the push, so "Second screen" is seen
				// as a new screen and tracked.
				UIApplication.Idle();
				UIApplication.Run(() => nav.PushViewController(new UIViewController { Title = "Second screen" }, false));
				Xamarin.Insights.Identify("ana-facade", "Role", "Gerente");
				Xamarin.Insights.Track("Opened facade", new Dictionary<string, string> { { "screen", "home" } });
				using (var handle = Xamarin.Insights.TrackTime("Timed facade")) {
					handle.Start();
					Thread.Sleep(20);
					handle.Stop();
				}
				Xamarin.Insights.Report(new InvalidOperationException("facade boom"), "customer", "Acme");
				// A null extra value must not stop the report; "no extra value" is awaited on the
				// crash endpoint.
				Xamarin.Insights.Report(new Exception("no extra value"), "customer", null);

				// Joins the JSON of every collected item sent to one endpoint, so Contains checks
				// can run over all of them at once.
				string Of(string endpoint) => string.Join("\n", Collected().Where(i => (string)i["endpoint"] == endpoint).Select(i => i["data"].ToJsonString()));
				WaitFor(() => Of("identity").Contains("ana-facade") && Of("track").Contains("\"TrackId\":\"Timed facade\"")
					&& Of("track").Contains("Second screen") && Of("crash").Contains("facade boom") && Of("crash").Contains("no extra value") && Of("device").Contains("Model"));
				Assert.DoesNotContain("before Initialize", Of("crash"));
				Assert.Contains("\"customer\":\"Acme\"", Of("crash"));
				var timed = Collected().First(i => (string)i["data"]["TrackId"] == "Timed facade");
				// The timed event's duration property must be a plain run of digits.
				Assert.Matches("^[0-9]+$", (string)timed["data"]["Properties"]["X-Xamarin-Duration"]);
				Assert.Contains("\"viewTitle\":\"Second screen\"", Of("track"));
			} finally {
				Device.core?.Dispose();
				Device.core = null;
				Config.apiKey = null;
			}
		}

		[Fact]
		public void UnhandledCrash_IsSavedAndItsCrashReportSentAtNextStart()
		{
			var key = Key('c');
			// Each run gets its own data home under Home, so the crash saved by the first run is
			// still on disk for the second and is kept apart from the in-process tests.
			string Run(string argument)
			{
				var start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Insights.Example.dll") + "\" " + argument) { RedirectStandardOutput = true, RedirectStandardError = true };
				start.Environment["XDG_DATA_HOME"] = Path.Combine(Home, "example");
				start.Environment["INSIGHTS_API_URL"] = CollectorUrl;
				start.Environment["INSIGHTS_API_KEY"] = key;
				using (var process = Process.Start(start)) {
					// Standard error is drained in the background, so the child cannot block on a
					// full error pipe while standard output is read to the end.
					process.StandardError.ReadToEndAsync();
					var output = process.StandardOutput.ReadToEnd();
					process.WaitForExit();
					return output;
				}
			}

			// The first run crashes and saves the crash. The second run prints "pending" and
			// uploads it.
			Run("crash");
			Assert.Contains("pending", Run(""));

			// The crash blob arrives as Base64, so it is decoded as UTF-8 before its text is
			// searched.
			WaitFor(() => Collected().Any(i => (string)i["endpoint"] == "crashblob"
				&& Encoding.UTF8.GetString(Convert.FromBase64String((string)i["data"]["Blob"])).Contains("The example crashes on purpose")));
			WaitFor(() => Collected().Any(i => (string)i["endpoint"] == "crash" && (string)i["data"]["Source"] == "unhandled"
				&& i["data"].ToJsonString().Contains("The example crashes on purpose")));
		}
	}
}
