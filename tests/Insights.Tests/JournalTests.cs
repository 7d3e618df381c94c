/*
 * Exercises the core's on-disk journals and its upload worker, with TestCore and FakePoster
 * standing in for the network. The tests cover journals that survive a restart, a full journal
 * flushed into the upstream journal, back-off after network faults and its end on a reachability
 * change, and the saving of unhandled and unobserved task exceptions. Tests that only inspect
 * journals set the static Config.disableDataCommunication and reset it in finally, so later tests
 * upload again.
 */
using System.Diagnostics;
using Xamarin.InsightsCore;
using Xamarin.InsightsCore.States;
using Xunit;
using static Insights.Tests.Shared;

namespace Insights.Tests
{
	public class JournalTests
	{
		/// <summary>
		/// A WebPostException with no status code; these tests use it as a network fault, unlike
		/// the status-500 failure used for a server error.
		/// </summary>
		static Exception Down() => new WebPostException("no answer", null, null);

		[Fact]
		public void Journals_KeptOnDiskWhileCollectorIsDown_AreReadBackAndSentAfterRestart()
		{
			var key = Key('r');
			// Every post throws, so the items can only be kept in the journals on disk.
			var down = new FakePoster { Fail = Down };
			CommunicationManager firstCommunication;
			using (var first = new TestCore(key, down)) {
				firstCommunication = first.Communication;
				first.Core.MessageProcessor.Track("kept while down");
				first.Core.MessageProcessor.Identify("ana-restart", "Role", "Vendedor");
				// Each journal has a file of its own.
				string Files() => string.Join(" ", Directory.GetFiles(Xamarin.Insights.ApplicationInformation.DataPath, "*" + key + "*"));
				// Waits until the worker has tried to send and both journal files exist for this
				// key.
				WaitFor(() => down.Attempts > 0 && Files().Contains(".identify.json") && Files().Contains(".track.json"));
			}
			// A restart ends the old process; here its upload thread is let finish before the new core reads the files.
			WaitFor(() => Field<Task>(firstCommunication, "communicationTask")?.IsCompleted != false);

			using (var second = new TestCore(key)) {
				WaitFor(() => second.Poster.Sent("ana-restart") && second.Poster.Sent("kept while down"));
				// The failing poster never recorded the identify item; it reached the collector
				// only through the second core.
				Assert.False(down.Sent("ana-restart"));
			}
		}

		[Fact]
		public void FullJournal_IsFlushedToTheUpstreamJournal_WithoutLosingTheBlob()
		{
			Config.disableDataCommunication = true;
			try {
				using (var test = new TestCore(Key('j'))) {
					// A 1500-byte limit is passed after a few 100-character tracks, forcing a
					// flush into the upstream journal.
					test.WebApi.MaximumFlushJournalSizeInBytes = 1500;
					for (var i = 0; i < 10; i++)
						test.Core.MessageProcessor.Track("flush " + i, "detail", new string('x', 100));
					Assert.True(test.Journals.UpstreamJournal.Count > 0);
					// Eleven track items counted across both journals: the ten written here plus
					// one more. None is dropped when items move upstream.
					Assert.Equal(11, test.Journals.TrackJournal.Count + test.Journals.UpstreamJournal.Count(b => b.Endpoint == "track"));
				}
			} finally {
				Config.disableDataCommunication = false;
			}
		}

		[Fact]
		public void AfterNetworkFaults_SendingBacksOff_ThenResumes()
		{
			var poster = new FakePoster();
			using (var test = new TestCore(Key('b'), poster)) {
				// Waits for the first post after start, so the attempt counts below begin from a
				// worker that has already run.
				WaitFor(() => poster.Posts.Count > 0);
				poster.Fail = () => new WebPostException("server error", 500, null);
				var attempts = poster.Attempts;
				test.Core.MessageProcessor.Track("server refused");
				// A server that answers with an error is no network fault: the blob is kept, no back-off.
				WaitFor(() => poster.Attempts > attempts && test.Journals.TrackJournal.Count > 0);
				Assert.Equal(0, test.Communication.QueueWaitTime);

				poster.Fail = Down;
				attempts = poster.Attempts;
				test.Core.MessageProcessor.Track("sent after back-off");
				// A single network fault sets the queue wait to 5000 ms.
				WaitFor(() => poster.Attempts > attempts && test.Communication.QueueWaitTime == 5000);
				var wait = Stopwatch.StartNew();
				poster.Fail = null;
				WaitFor(() => poster.Sent("sent after back-off"));
				// The item gets through only after the back-off has run, so more than 3 seconds
				// pass after the poster works again.
				Assert.True(wait.ElapsedMilliseconds > 3000);
				// The blob kept after the status-500 answer is sent along with the rest.
				Assert.True(poster.Sent("server refused"));
				WaitFor(() => test.Communication.QueueWaitTime == 0);

				// With 30 faults set through reflection, the queue wait reads 3600000 ms, which is
				// one hour.
				typeof(CommunicationManager).GetField("networkFaults", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(test.Communication, 30);
				Assert.Equal(3600000, test.Communication.QueueWaitTime);
			}
		}

		[Fact]
		public void NetworkChange_ReachesTheCommunicationManager_AndEndsTheBackOff()
		{
			var poster = new FakePoster { Fail = Down };
			using (var test = new TestCore(Key('n'), poster)) {
				WaitFor(() => test.Communication.QueueWaitTime == 5000);
				poster.Fail = null;
				var wait = Stopwatch.StartNew();
				// Calls the private reachability handler, as the platform does on a network
				// change.
				typeof(PlatformServices).GetMethod("OnReachabilityChanged", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
					.Invoke(Device.platformServices, new object[] { null, EventArgs.Empty });
				WaitFor(() => poster.Sent("\"TrackId\":\"X-App-State\""));
				// The item is sent well before the 5000 ms back-off would have ended, so the
				// network change cut the wait short.
				Assert.True(wait.ElapsedMilliseconds < 3000);
			}
		}

		[Fact]
		public void UnhandledAndUnobservedTaskExceptions_AreSavedOnce()
		{
			Config.disableDataCommunication = true;
			try {
				using (var test = new TestCore(Key('u'))) {
					var exception = new ArithmeticException("unhandled once");
					// The same exception is passed twice; the Single assertion below requires it
					// to be saved once.
					ExceptionCatchers.ProcessUnhandledException(exception);
					ExceptionCatchers.ProcessUnhandledException(exception);
					LoseFaultedTask();

					string Saved() => string.Join("\n", test.Journals.ExceptionJournal.Select(b => b.DataString));
					// The lost task's exception only surfaces when the task is finalized, so each
					// poll forces a collection and runs finalizers.
					WaitFor(() => {
						GC.Collect();
						GC.WaitForPendingFinalizers();
						return Saved().Contains("never observed");
					});
					Assert.Single(test.Journals.ExceptionJournal, b => b.DataString.Contains("unhandled once") && b.DataString.Contains("\"Source\":\"unhandled\""));
				}
			} finally {
				Config.disableDataCommunication = false;
			}
		}

		/// <summary>
		/// NoInlining keeps the task in this method's own frame, so nothing references it after
		/// return and it can be collected unobserved.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static void LoseFaultedTask()
		{
			var task = Task.Run(() => throw new TimeoutException("never observed"));
			((IAsyncResult)task).AsyncWaitHandle.WaitOne();
		}
	}
}
