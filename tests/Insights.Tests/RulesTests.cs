/*
 * Unit checks of the library's smaller pieces. They cover track-data sanitizing of timer keys,
 * MessageBus listeners that change the bus while it fires, TrackHandle firing, the
 * DisableCollection setting in user defaults with its "_h" companion entry, TinyJson at limited
 * depth under a comma-decimal culture, platform pieces used before a core exists, and the tab bar
 * observer. Several reach private members by reflection and restore static state in finally
 * blocks.
 */
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.Json.Nodes;
using Foundation;
using UIKit;
using Xamarin.InsightsCore;
using Xunit;

namespace Insights.Tests
{
	public class RulesTests
	{
		[Fact]
		public void SanitizeTrackData_PairsTimerKeys_AndDropsBadOnes()
		{
			var guid = Guid.NewGuid();
			IDictionary<string, string> data = new Dictionary<string, string> {
				{ "timer_expr$" + guid, "start" }, { "timer_expr$not-a-guid", "x" }, { "timer_expr$" + guid + "$a$b", "many" }, { "plain", "kept" } };
			// Kept: the key with a valid GUID, the same GUID followed by extra segments, and the
			// plain key. Dropped: the key whose GUID part does not parse.
			Utilities.SanitizeTrackData(ref data);
			Assert.Equal(new[] { "plain", "timer_expr$" + guid, "timer_expr$" + guid + "$a$b" }, data.Keys.OrderBy(k => k));

			// A key ending in "$stop" is dropped on its own, leaving the dictionary empty.
			IDictionary<string, string> end = new Dictionary<string, string> { { "timer_expr$" + guid + "$stop", "end" } };
			Utilities.SanitizeTrackData(ref end);
			Assert.Empty(end);
		}

		[Fact]
		public void MessageBus_ListenersMayChangeTheBusWhileItFires_AndCanBeRemoved()
		{
			var calls = new List<string>();
			MessageBus.Listener late = (name, data) => calls.Add("late");
			MessageBus.Listener first = null;
			// The listener removes itself and adds "late" while the bus is firing it, which must
			// neither throw nor call "late" in that same fire.
			first = (name, data) => {
				calls.Add("first " + data);
				MessageBus.RemoveListener(name, first);
				MessageBus.AddListener(name, late);
			};
			MessageBus.AddListener(MessageBusEvent.HintInvalidKey, first);
			// Fire 1 calls only first and logs "first 1". Fire 2 calls late. Fire 3 comes after
			// late is removed, so it calls nothing.
			MessageBus.FireEvent(MessageBusEvent.HintInvalidKey, 1);
			MessageBus.FireEvent(MessageBusEvent.HintInvalidKey, 2);
			MessageBus.RemoveListener(MessageBusEvent.HintInvalidKey, late);
			MessageBus.FireEvent(MessageBusEvent.HintInvalidKey, 3);
			Assert.Equal(new[] { "first 1", "late" }, calls);
		}

		[Fact]
		public void TrackHandle_StopWithoutStartDropsTheDuration_AndTracksOnce()
		{
			Shared.Platform();
			var fired = new List<IDictionary<string, string>>();
			var handle = new TrackHandle("once", null, (sender, e) => fired.Add(e.Table));
			// Stop without Start fires once with an empty table, so no duration is sent. Both
			// Dispose calls then add no second event.
			handle.Stop();
			handle.Dispose();
			handle.Dispose();
			Assert.Single(fired);
			Assert.Empty(fired[0]);
			// Once the handle has fired, Start throws TrackAlreadyFired.
			Assert.Throws<TrackAlreadyFired>(() => handle.Start());
		}

		[Fact]
		public void DisableCollection_IsKeptInTheUserDefaults_AndATamperedValueIsDropped()
		{
			var core = new Core(null);
			core.DisableCollection = true;
			try {
				Assert.True(Config.disableCollection);
				// The "_h" companion key is written alongside the value and may land later, so it
				// is polled for.
				Shared.WaitFor(() => NSUserDefaults.StandardUserDefaults.StringForKey("Xamarin.Insights.DisableCollection_h") != null);
				Assert.Equal("True", new CachedString("Xamarin.Insights.DisableCollection").Value);

				// Writing "False" directly, without a matching "_h" entry, makes CachedString
				// return null rather than the written value.
				NSUserDefaults.StandardUserDefaults.SetString("False", "Xamarin.Insights.DisableCollection");
				Assert.Null(new CachedString("Xamarin.Insights.DisableCollection").Value);
			} finally {
				core.DisableCollection = false;
				// Waits until the reset value is stored, so later tests read False.
				Shared.WaitFor(() => NSUserDefaults.StandardUserDefaults.StringForKey("Xamarin.Insights.DisableCollection") == "False");
			}
		}

		class Holder { public string Value; }

		/// <summary>
		/// Each field covers one serializer case: an escaped string, a double, a nested list, a
		/// map, an empty map, an object with no fields, an object whose only field is null, and a
		/// null self-reference. The const and static members must be left out.
		/// </summary>
		class Sample
		{
			public const string Kind = "sample";
			public static int Instances = 1;
			public string Name = "say \"hi\"\\\n";
			public double Ratio = 1.5;
			public List<object> Items = new List<object> { "ab", 2, true, new List<int> { 1 } };
			public Dictionary<string, object> Map = new Dictionary<string, object> { { "k", "v" } };
			public Dictionary<string, int> None = new Dictionary<string, int>();
			public object Bare = new object();
			public Holder Empty = new Holder();
			public Sample Next;
		}

		[Fact]
		public void TinyJson_WritesValidJson_AtEveryDepth_WithAndWithoutIndent()
		{
			// Calls the private SerializeSomething with a builder, value, depth, 0 and options;
			// the output is read back from the builder in args[0].
			string Write(object value, uint depth, TinyJson.JsonOptions options)
			{
				var args = new object[] { new StringBuilder(), value, depth, 0, options };
				typeof(TinyJson).GetMethod("SerializeSomething", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
				return args[0].ToString();
			}
			var culture = CultureInfo.CurrentCulture;
			// Under de-DE, 1.5 formats as "1,5" by default, so parsing it back as 1.5 shows the
			// number was written culture-independently.
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			try {
				var json = JsonNode.Parse(Write(new Sample(), 3, TinyJson.JsonOptions.None));
				Assert.Equal("say \"hi\"\\\n", (string)json["Name"]);
				Assert.Equal(1.5, (double)json["Ratio"]);
				// At depth 3 the innermost list [1] lies beyond the limit and is replaced by the
				// max-recursion marker object.
				Assert.Equal("[\"ab\",2,true,[{\"X-Xamarin-MaxRecursionLevelReached\":1}]]", json["Items"].ToJsonString());
				Assert.Equal("v", (string)json["Map"]["k"]);
				// The empty map, the field-less object and the Holder with a null value are each
				// written as the marker object.
				foreach (var empty in new[] { json["None"], json["Bare"], json["Empty"] })
					Assert.Equal(1, (int)empty[TinyJson.MaxRecursionLevelReached]);
				// Const and static fields are not serialized.
				Assert.Null(json["Kind"] ?? json["Instances"]);
				// Indented output must still parse as JSON.
				JsonNode.Parse(Write(new Sample(), 3, TinyJson.JsonOptions.Indent));
				// At depth 1, Items itself is already past the limit and becomes the marker.
				Assert.Equal(1, (int)JsonNode.Parse(Write(new Sample(), 1, TinyJson.JsonOptions.None))["Items"][TinyJson.MaxRecursionLevelReached]);
			} finally {
				CultureInfo.CurrentCulture = culture;
			}
			var key = new StringBuilder();
			// Escape wraps the text in quotes and leaves the space as it is.
			TinyJson.Escape(ref key, "a key");
			Assert.Equal("\"a key\"", key.ToString());
		}

		[Fact]
		public void PlatformPieces_BeforeACoreOrAWindowIsThere_DoNotThrow()
		{
			Shared.Platform();
			var services = Device.platformServices;
			var core = Device.core;
			Device.core = null;
			try {
				// With no core present, setting PlatformServices must not throw, and the value set
				// last is the one kept.
				Device.PlatformServices = new DebugModePlatformServices();
				Device.PlatformServices = services;
				Assert.Same(services, Device.platformServices);
			} finally {
				Device.platformServices = services;
				Device.core = core;
			}
			UIApplication.Run(() => {
				// An observer created with no window reports no current view and no children.
				var observer = new UIObserver();
				Assert.Null(observer.CurrentView);
				Assert.False(observer.hasChildren);
			});
		}

		[Fact]
		public void TabBarObserver_ReportsTheNewTabOnce_AndNothingFromTabsLeft()
		{
			var seen = new List<string>();
			UIApplication.Run(() => {
				var nav = new UINavigationController(new UIViewController { Title = "Nav root" });
				var tabs = new UITabBarController { ViewControllers = new[] { new UIViewController { Title = "Plain" }, nav } };
				var observer = new TabBarControllerObserver(ref tabs);
				observer.ViewControllerChanged += (sender, view) => seen.Add(view?.Title);
				// Drops anything reported while the observer was attached, so only the changes
				// below are counted.
				seen.Clear();
				tabs.SelectedIndex = 1;
				tabs.SelectedIndex = 0;
				nav.PushViewController(new UIViewController { Title = "Hidden" }, false);
			});
			// Selecting the navigation tab reports its root "Nav root", and going back reports
			// "Plain". The push inside the tab that was left adds nothing.
			Assert.Equal(new[] { "Nav root", "Plain" }, seen);
		}
	}
}
