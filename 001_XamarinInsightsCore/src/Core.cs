/*
 * Holds Core's platform services, journal manager and a per-instance owner id, and routes
 * message-bus events through ProcessMessage. Tracking, unhandled-exception, crash and device
 * events go to the message processor. Network and ping changes update the availability object and
 * may reset the communication manager's failures. Going to the background and terminating force a
 * synchronous save. Initialize must run first, since most branches use the processor, the
 * availability object or the communication manager directly.
 */
using System;
using System.Collections;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.InsightsCore.States;

namespace Xamarin.InsightsCore
{
	/// <summary>
	/// The other half of Core: its platform, journals and the message switch that routes platform
	/// and public events to the message processor and the communication manager.
	/// </summary>
	partial class Core
	{
		internal readonly IPlatformServices PlatformServices;

		internal JournalManager JournalManager;

		/// <summary>
		/// A new GUID for each Core instance, so two cores never share this value.
		/// </summary>
		internal readonly string journalOwnerId = Guid.NewGuid().ToString();

		/// <summary>
		/// Written from ProcessMessage and read elsewhere; volatile makes reads on other threads
		/// see the latest value.
		/// </summary>
		internal volatile bool Backgrounded;

		readonly ManualResetEvent dataStoreUnhookWaiter = new ManualResetEvent(false);

		bool disableUnhandledCrashReporting;

		Exception lastUnhandledException;

		public Core(IPlatformServices platformServices) : this()
		{
			PlatformServices = platformServices;
		}

		internal string ApiKey { get { return Config.apiKey; } }

		internal MessageProcessor MessageProcessor { get { return messageProcessor; } }

		Delegate HasPendingCrashReport { get { return Insights.hasPendingCrashReport; } }

		public void Initialize(string apikey, WebApi webApi)
		{
			Initialize(apikey, webApi, new NetworkAvailability(webApi.Poster), webApi.Poster);
		}

		/// <summary>
		/// Whole seconds since 1970-01-01 UTC.
		/// </summary>
		internal static int ConvertDateTimeIntoLogStamp(DateTime dateTime)
		{
			// Fractions are truncated: a time 90.7 seconds after the epoch gives 90.
			// ToUniversalTime treats an Unspecified kind as local, and spans beyond int.MaxValue
			// seconds do not fit the int.
			return (int)(dateTime.ToUniversalTime() - DateTime.UnixEpoch).TotalSeconds;
		}

		internal void EmitInternalException(Exception exception)
		{
			PlatformServices.EmitInternalException(exception);
		}

		internal void ForceWrite()
		{
			messageProcessor.SyncSave();
		}

		internal Task SendUnsentReportsAsync(CancellationToken cancellationToken)
		{
			// Runs on the thread pool. With no communication manager yet, the task does nothing,
			// and the token only stops a run that has not started.
			return Task.Run(() => communicationManager?.ResetFailures(), cancellationToken);
		}

		/// <summary>
		/// The AppDomain, the platform and an internal error can all report one exception; it is
		/// saved once.
		/// </summary>
		internal void SaveUnhandledException(Exception exception, IDictionary extraData)
		{
			// Compared by reference, so only the same exception object arriving again in a row is
			// skipped; any other exception in between lets it be saved again.
			if (messageProcessor == null || exception == lastUnhandledException)
				return;
			lastUnhandledException = exception;
			messageProcessor.SubmitUnhandledException(exception, extraData);
		}

		internal void ProcessMessage(MessageBusEvent messageBusEvent, object data = null)
		{
			// data must match each case's cast or InvalidCastException follows; a null data for a
			// bool event throws on unboxing.
			switch (messageBusEvent)
			{
				case MessageBusEvent.TrackEvent:
					var track = (PortableTrackEventArgs)data;
					messageProcessor.Track(track.Id, track.Data);
					break;
				case MessageBusEvent.UnhandledException:
					var unhandled = (PortableUnhandledExceptionEventArgs)data;
					ProcessUnhandledException(unhandled.RealException, unhandled.ExtraData);
					break;
				case MessageBusEvent.UnobservedTaskException:
					var unobserved = (UnobservedTaskExceptionEventArgs)data;
					ProcessUnhandledException(unobserved.Exception);
					break;
				case MessageBusEvent.BackgroundStateChange:
					Backgrounded = (bool)data;
					// Only entering the background saves; coming back to the foreground just
					// clears the flag.
					if (Backgrounded)
						messageProcessor.SyncSave();
					break;
				case MessageBusEvent.Terminating:
					// The save comes before shuttingDown is set and the shutdown handlers fire, so
					// journals are written before anything reacting to shutdown runs.
					messageProcessor.SyncSave();
					InsightsCore.shuttingDown = true;
					InsightsCore.FireShutdown();
					break;
				case MessageBusEvent.ConnectionTypeChanged:
					networkAvailability.NetworkState = ((FuzzyNetworkChangeEventArgs)data).State;
					if (networkAvailability.IsNetworkAvailable())
						communicationManager.ResetFailures();
					break;
				case MessageBusEvent.PingResultChange:
					networkAvailability.ForceCommunication = (bool)data;
					if ((bool)data)
						communicationManager.ResetFailures();
					break;
				case MessageBusEvent.NewCrashExceptionDump:
					var crash = (PortableCrashBlobEventArgs)data;
					messageProcessor.SubmitCrashBlob(crash.Blob, crash.BlobType);
					MessageBusExtensions.SendMessage(MessageBusEvent.NewCrashExceptionDump, crash);
					break;
				case MessageBusEvent.SendDeviceInfo:
					messageProcessor.SubmitDeviceInfo();
					break;
			}
		}
	}
}
