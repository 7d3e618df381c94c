/*
 * Helpers shared by the Insights tests. A module initializer points the data home at a temporary
 * folder, and a local collector server is started on first use. WaitFor, Field and Key support
 * polling, reflection and per-test keys. FakePoster records the JSON the upload worker posts and
 * can fail on demand. TestCore builds a Core around a FakePoster and clears the static Device.core
 * and Config.apiKey when disposed. Test parallelization is turned off because all tests share
 * these statics.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Hosting;
using Xamarin;
using Xunit;
using Xamarin.InsightsCore;
using Xamarin.InsightsCore.States;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Insights.Tests
{
	static class Shared
	{
		// Everything the library and the stand-ins keep goes under a temp folder, never the real home.
		internal static readonly string Home = Path.Combine(Path.GetTempPath(), "insights-tests-" + Guid.NewGuid().ToString("N"));
		static WebApplication server;
		static string url;

		/// <summary>
		/// Runs before any test code in the module, so the library's data path resolves under Home
		/// from the start.
		/// </summary>
		[ModuleInitializer]
		internal static void Init()
		{
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", Home);
		}

		internal static void Platform()
		{
			// Platform services are created only when none are set, so repeated calls keep the
			// existing instance.
			Directory.CreateDirectory(Xamarin.Insights.ApplicationInformation.DataPath);
			if (Device.platformServices == null)
				Device.platformServices = new PlatformServices();
		}

		internal static string CollectorUrl
		{
			get
			{
				// Home is used as the lock object, so the server is created once even if two
				// callers ask together. Port 0 lets the system choose a free port, which is read
				// back from Urls after Start.
				lock (Home)
					if (server == null)
					{
						server = ServerHost.Create(new[] { "--urls", "http://127.0.0.1:0" });
						server.Start();
						url = server.Urls.First() + "/api";
					}
				return url;
			}
		}

		/// <summary>
		/// Fetches the collector's list of received items as JSON nodes, each with an endpoint and
		/// data.
		/// </summary>
		internal static List<JsonNode> Collected() =>
			JsonNode.Parse(new HttpClient().GetStringAsync(CollectorUrl + "/collected/items").Result).AsArray().ToList();

		internal static void WaitFor(Func<bool> condition, int ms = 30000)
		{
			var until = DateTime.UtcNow.AddMilliseconds(ms);
			// Polls every 50 ms for up to ms milliseconds (30000 by default). The last check is an
			// assertion, so a timeout fails the test.
			while (!condition() && DateTime.UtcNow < until)
				Thread.Sleep(50);
			Assert.True(condition());
		}

		internal static T Field<T>(object owner, string name) =>
			(T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);

		/// <summary>
		/// Forty copies of one character, for example Key('r'), give each test a distinct API key
		/// of the same length.
		/// </summary>
		internal static string Key(char c) => new string(c, 40);
	}

	/// <summary>
	/// Records what the communication worker posts; Fail makes a post throw.
	/// </summary>
	class FakePoster : IWebPoster
	{
		public readonly List<string> Posts = new List<string>();
		/// <summary>
		/// Volatile, so that a failure set or cleared by the test is seen by the worker thread on
		/// its next post.
		/// </summary>
		public volatile Func<Exception> Fail;
		public int Attempts;

		public void WebPostBlob(string host, string apikey, ApiBlob blob) { }
		public void WebPostBytes(string endpoint, byte[] data, CompressionType compressionType = CompressionType.GZip) { }
		public IDictionary<string, string> TestPing(string host, string apiKey) => null;

		public void WebPostString(string endpoint, string json, CompressionType compressionType = CompressionType.GZip)
		{
			// The attempt is counted before any failure is thrown, so failed posts also raise
			// Attempts.
			Interlocked.Increment(ref Attempts);
			var failure = Fail?.Invoke();
			if (failure != null)
				throw failure;
			lock (Posts)
				Posts.Add(json);
		}

		/// <summary>
		/// Each recorded post is parsed as a JSON array, and each item's DataString is searched for
		/// the text.
		/// </summary>
		public bool Sent(string text)
		{
			lock (Posts)
				return Posts.SelectMany(p => JsonNode.Parse(p).AsArray()).Any(i => i["DataString"].GetValue<string>().Contains(text));
		}
	}

	/// <summary>
	/// A core initialized as the library does it, with a fake poster.
	/// </summary>
	sealed class TestCore : IDisposable
	{
		public readonly Core Core;
		public readonly FakePoster Poster;
		public readonly WebApi WebApi;

		public TestCore(string key, FakePoster poster = null)
		{
			Shared.Platform();
			// Clears any key left by an earlier test before this core is initialized.
			Config.apiKey = null;
			Poster = poster ?? new FakePoster();
			WebApi = new WebApi(Poster);
			// The new core is also stored in Device.core, so platform callbacks such as the
			// reachability handler reach it.
			Device.core = Core = new Core(Device.platformServices);
			Core.Initialize(key, WebApi, new NetworkAvailability(Poster), Poster);
		}

		public JournalManager Journals => Core.JournalManager;
		/// <summary>
		/// Read through reflection from the core's private field each time it is asked for.
		/// </summary>
		public CommunicationManager Communication => Shared.Field<CommunicationManager>(Core, "communicationManager");

		public void Dispose()
		{
			// The core is disposed first, then the shared statics are cleared for the next test.
			Core.Dispose();
			Device.core = null;
			Config.apiKey = null;
		}
	}
}
