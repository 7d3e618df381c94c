/*
 * Wires up the event and crash reporting core. Initialize validates the API key, loads saved
 * journals into a MessageProcessor and creates the CommunicationManager. It also hooks platform,
 * exception and lifecycle events, which ProcessMessage turns into bus messages. DisableInsights
 * and Dispose take these pieces down again. A non-null Config.apiKey marks the core as
 * initialized, so a second Initialize is refused until DisableInsights clears it.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using Xamarin.InsightsCore.States;
using Xamarin.InsightsCore.Enums;
using Foundation;
using PLCrashReporter;
using Security;
using UIKit;
using Xamarin.InsightsCore.Json;

namespace Xamarin.InsightsCore
{
	partial class Core : IDisposable
	{
		internal WebApi WebApi;

		/// <summary>
		/// Stopwatch tick count taken when the core is constructed.
		/// </summary>
		readonly long startupTime;

        volatile INetworkAvailability networkAvailability;
        volatile MessageProcessor messageProcessor;
        volatile CommunicationManager communicationManager;

        bool disposedValue;

		public Core()
		{
			startupTime = Stopwatch.GetTimestamp();
		}

        public bool ForceDataCommunication
        {
            set
            {
                // Only sends a PingResultChange message with the value; nothing is stored here.
                ProcessMessage(MessageBusEvent.PingResultChange, value);
            }
        }

        public bool DisableCollection
        {
            set {
                // Persisted through Settings and mirrored into Config, where Initialize and
                // ProcessUnhandledException read it.
                Settings.CacheSetBool(Setting.DisableCollection, value);
                Config.disableCollection = value;
            }
        }

        public bool DisableDataCommunication
        {
            set { Config.disableDataCommunication = value; }
        }

        private void HandleInternalException(object source, PortableUnhandledExceptionEventArgs arguments)
	    {
	        // When backgrounded, a BackgroundStateChange to false is sent before the exception is
	        // processed and one to true after it, so the background state is restored.
	        var backgrounded = Backgrounded;
	        if (backgrounded)
	            ProcessMessage(MessageBusEvent.BackgroundStateChange, false);

	        ProcessUnhandledException(arguments.RealException, arguments.ExtraData);

	        if (backgrounded)
	            ProcessMessage(MessageBusEvent.BackgroundStateChange, true);
	    }

		public void Initialize(string clientApiKey)
		{
			Initialize(clientApiKey, new DotNetPostWebApi());
		}
	    
        public void Initialize(string apikey, WebApi webApi, INetworkAvailability givenNetworkAvailability, IWebPoster webPoster, bool blockOnStartupCrashes = false)
		{
			// The network source is kept even when the next check returns early, and a source set
			// by an earlier call is not replaced.
			if (networkAvailability == null)
                networkAvailability = givenNetworkAvailability;

			// With collection disabled or in client debug mode, nothing else is set up and the key
			// is not checked.
			if (Config.disableCollection || Config.clientDebugMode)
				return;

			// A null key, or any key that is not exactly 40 characters long, is refused.
			if (apikey == null || apikey.Length != 40)
				throw new InvalidInitialization(
					"Invalid API key, please make sure you provide proper API key registered in Settings on Insights web page");

			if (Config.apiKey != null)
				throw new InvalidInitialization("Insights is already initialized in this app!");

			Config.apiKey = apikey;
			WebApi = webApi;
			webApi.instance = this;
			JournalManager = new JournalManager(apikey);
            
            messageProcessor = new MessageProcessor(webApi);
            // Journals saved on disk are handed to the processor before any new event is tracked.
            messageProcessor.AddBlobsToCurrentCache(JournalManager.LoadJournals());

			try {
				PlatformServicesOnTrackEvent(null, new PortableTrackEventArgs(new NewAppLaunchEvent()));
			} catch (Exception ex) {
				ExceptionCatchers.ProcessUnhandledException(ex);
			}
            
            communicationManager = new CommunicationManager(apikey, messageProcessor, networkAvailability, webPoster);

			SetupPlatformServices();
			ProcessMessage(MessageBusEvent.SendDeviceInfo);

			CheckForPendingCrashReports();

			// With exception catching disabled, the method returns before attaching the
			// unhandled-exception handlers, the crash-blob subscription, the lifecycle and network
			// events and the shutdown hook.
			if (Config.DisableExceptionCatching)
				return;

			SetupUnhandledExceptionHandlers();

			CoreMessaging.SubscribeToMessage(MessageBusEvent.NewCrashExceptionDump, OnNewCrashBlob);

			PlatformServices.ApplicationStatus.BackgroundedChange += OnBackgroundStateChange;
			PlatformServices.ApplicationStatus.Terminating += OnTerminating;
			PlatformServices.ApplicationStatus.ExceptionOcurred += HandleInternalException;

            networkAvailability.NetworkChanged += OnNetworkChanged;

			// Dispose runs when InsightsCore raises shutdown.
			InsightsCore.shutdown += Dispose;

			// Waits up to 10 seconds on the calling thread for a HasPendingCrashReport event. The
			// handler removes itself, and the later removal covers the timeout case.
			// Analysis.OnPendingCrashReportHandled runs only when the event arrives in time.
			if (blockOnStartupCrashes) {
				using var pendingReportNoticed = new ManualResetEvent(false);

				Insights.HasPendingCrashReportEventHandler onPendingReport = null;
				onPendingReport = delegate {
					Insights.HasPendingCrashReport -= onPendingReport;
					pendingReportNoticed.Set();
				};

				Insights.HasPendingCrashReport += onPendingReport;

				if (pendingReportNoticed.WaitOne(TimeSpan.FromSeconds(10)))
                    Analysis.OnPendingCrashReportHandled();

				try {
					Insights.HasPendingCrashReport -= onPendingReport;
				} catch {
					// already cleaned up, ignorable
				}
			}
		}

		private void DisableInsights()
		{
			Config.silentDisable = true;

			messageProcessor.Dispose();
			communicationManager.Dispose();
				
			networkAvailability.NetworkChanged -= OnNetworkChanged;
			PlatformServices.ApplicationStatus.BackgroundedChange -= OnBackgroundStateChange;
			PlatformServices.ApplicationStatus.ExceptionOcurred -= HandleInternalException;
			PlatformServices.ApplicationStatus.Terminating -= OnTerminating;
			CoreMessaging.UnSubscribeFromMessage(MessageBusEvent.NewCrashExceptionDump, OnNewCrashBlob);

			// Releases OnNewCrashBlob from its one-second wait. Clearing the key afterwards lets
			// Initialize run again.
			dataStoreUnhookWaiter.Set();
			Config.apiKey = null;
		}

		private void CheckForPendingCrashReports()
		{
			try {
				if (PlatformServices.CrashReporter.GetPendingCrashBlobs().Any())
					InsightsCore.FireEventSafely("OnHasPendingCrashReport", HasPendingCrashReport, this, true);
			} catch (Exception ex) {
				// A failure whose message is "Object already disposed", in any casing, switches on
				// client debug mode, so a later Initialize returns early.
				if (string.Compare(ex.Message, "Object already disposed", StringComparison.OrdinalIgnoreCase) == 0)
					Config.clientDebugMode = true;
				
				ExceptionCatchers.ProcessUnhandledException(ex);
			}
		}

		private void SetupUnhandledExceptionHandlers()
		{
			// This handler is anonymous, so it cannot be removed later, and DisableInsights and
			// Dispose leave it attached.
			AppDomain.CurrentDomain.UnhandledException += (sender, e) => ExceptionCatchers.ProcessUnhandledException(e.ExceptionObject as Exception);
			PlatformServices.UnhandledException += PlatformServicesOnUnhandledException;
			TaskScheduler.UnobservedTaskException += TaskSchedulerOnUnobservedTaskException;
		}

		private void SetupPlatformServices()
		{
			try {
				PlatformServices.TrackEvent += PlatformServicesOnTrackEvent;
				PlatformServices.UnhandledException += PlatformServicesOnUnhandledException;
				PlatformServices.NewCrashBlob += (sender, args) => ProcessMessage(MessageBusEvent.NewCrashExceptionDump, args);
			} catch (Exception ex) {
				ExceptionCatchers.ProcessUnhandledException(ex);
			}
		}

		private void PlatformServicesOnTrackEvent(object sender, PortableTrackEventArgs portableTrackEventArgs)
		{
			ProcessMessage(MessageBusEvent.TrackEvent, portableTrackEventArgs);
		}

		void OnNetworkChanged(object sender, FuzzyNetworkChangeEventArgs fuzzyNetworkChangeEventArgs)
		{
            ProcessMessage(MessageBusEvent.ConnectionTypeChanged, fuzzyNetworkChangeEventArgs);
		}
        
		void OnNewCrashBlob(object source, PortableCrashBlobEventArgs args)
		{
			if (Config.disableDataCommunication)
				return;

			dataStoreUnhookWaiter.WaitOne(1000); // don't freeze the crash journal writing, timeout in 1 second

            // Clearing the fault count starts an upload at once, without a backoff wait.
            communicationManager.ResetFailures();
		}

		void OnBackgroundStateChange(bool backgroundState)
		{
			ProcessMessage(MessageBusEvent.BackgroundStateChange, backgroundState);
		}

		void OnTerminating()
		{
			ProcessMessage(MessageBusEvent.Terminating);
		}

		/// <summary>
		/// When disableUnhandledCrashReporting is set, nothing is saved and the process is then
		/// crashed through the platform service.
		/// </summary>
		internal void OnUnhandledException(Exception exception)
		{
			ProcessUnhandledException(exception);
			
			if (disableUnhandledCrashReporting)
				PlatformServices.ApplicationStatus.CrashProcess();
		}

		internal void ProcessUnhandledException(Exception exception, System.Collections.IDictionary extraData = null)
		{
			try {
				if (exception == null)
					return;
			} catch {
				return;
			}
            
			if (!disableUnhandledCrashReporting && !Config.disableCollection)
				SaveUnhandledException(exception, extraData);
		}

		private void PlatformServicesOnUnhandledException(object sender, PortableUnhandledExceptionEventArgs portableUnhandledExceptionEventArgs)
		{
			ProcessMessage(MessageBusEvent.UnhandledException, portableUnhandledExceptionEventArgs);
		}


		private void TaskSchedulerOnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs unobservedTaskExceptionEventArgs)
		{
            ProcessMessage(MessageBusEvent.UnobservedTaskException, unobservedTaskExceptionEventArgs);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (!disposedValue)
			{
			    // Only the processor, the manager and the network hook are released here; the
			    // other subscriptions made in Initialize stay attached.
			    if (disposing)
			    {
			        if (messageProcessor != null)
			            messageProcessor.Dispose();
			        if (communicationManager != null)
			            communicationManager.Dispose();
			        if (networkAvailability != null)
			            networkAvailability.NetworkChanged -= OnNetworkChanged;
			    }
			
				disposedValue = true;
			}
		}

		public void Dispose()
		{
			Dispose(true);
		}
	}
}
