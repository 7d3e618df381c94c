using Foundation;
using Xamarin.InsightsCore;
using Xunit;

namespace Insights.Tests
{
	public class RulesTests
	{
		[Fact]
		public void SanatizeTrackData_PairsTimerKeys_AndDropsBadOnes()
		{
			var guid = Guid.NewGuid();
			IDictionary<string, string> data = new Dictionary<string, string> {
				{ "timer_expr$" + guid, "start" }, { "timer_expr$not-a-guid", "x" }, { "timer_expr$" + guid + "$a$b", "many" }, { "plain", "kept" } };
			Utilities.SanatizeTrackData(ref data);
			Assert.Equal(new[] { "plain", "timer_expr$" + guid, "timer_expr$" + guid + "$a$b" }, data.Keys.OrderBy(k => k));

			IDictionary<string, string> end = new Dictionary<string, string> { { "timer_expr$" + guid + "$stop", "end" } };
			Utilities.SanatizeTrackData(ref end);
			Assert.Empty(end);
		}

		[Fact]
		public void MessageBus_ListenersMayChangeTheBusWhileItFires_AndCanBeRemoved()
		{
			var calls = new List<string>();
			MessageBus.Listener late = (name, data) => calls.Add("late");
			MessageBus.Listener first = null;
			first = (name, data) => {
				calls.Add("first " + data);
				MessageBus.RemoveListener(name, first);
				MessageBus.AddListener(name, late);
			};
			MessageBus.AddListener(MessageBusEvent.HintInvalidKey, first);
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
			handle.Stop();
			handle.Dispose();
			handle.Dispose();
			Assert.Single(fired);
			Assert.Empty(fired[0]);
			Assert.Throws<TrackAlreadyFired>(() => handle.Start());
		}

		[Fact]
		public void DisableCollection_IsKeptInTheUserDefaults_AndATamperedValueIsDropped()
		{
			var core = new Core(null);
			core.DisableCollection = true;
			try {
				Assert.True(Config.disableCollection);
				Shared.WaitFor(() => NSUserDefaults.StandardUserDefaults.StringForKey("Xamarin.Insights.DisableCollection_h") != null);
				Assert.Equal("True", new CachedString("Xamarin.Insights.DisableCollection").Value);

				NSUserDefaults.StandardUserDefaults.SetString("False", "Xamarin.Insights.DisableCollection");
				Assert.Null(new CachedString("Xamarin.Insights.DisableCollection").Value);
			} finally {
				core.DisableCollection = false;
				Shared.WaitFor(() => NSUserDefaults.StandardUserDefaults.StringForKey("Xamarin.Insights.DisableCollection") == "False");
			}
		}
	}
}
