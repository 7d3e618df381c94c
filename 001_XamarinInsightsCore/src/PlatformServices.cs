/*
 * PlatformServices is the iOS bridge that turns lifecycle, screen, crash and exception signals
 * into the portable events the core consumes. The constructor wires the background observer,
 * creates the UI observer and hooks the AppDomain unhandled-exception event. Ready must be called
 * afterwards to raise any crash report left by an earlier run and to start forwarding view
 * changes. Track events and background uploads are marshalled to the main thread through
 * InvokeOnUIThread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.InsightsCore.Json;
using Xamarin.InsightsCore.Jwt;
using Xamarin.InsightsCore.States;

namespace Xamarin.InsightsCore
{
    internal class PlatformServices : IPlatformServices
    {
        public delegate void UnhandledExceptionMockHandler (Exception exception);

        /// <summary>
        /// This lock serialises only the queuing of work in InvokeOnUIThread, not its execution.
        /// </summary>
        readonly object lockObj = new object();

        readonly BackgroundObserver backgroundObserver = new BackgroundObserver();

        readonly PLCrashReporterHandler crashReporterHandler = new PLCrashReporterHandler ();

        /// <summary>
        /// Holds the last resolution passed on, so unchanged values are not re-emitted.
        /// </summary>
        DeviceResolution deviceResolution;

        UIObserver uiObserver;


        /// <summary>
        /// Reading PendingCrashReports also purges the stored report, so each crash blob is raised
        /// at most once; null or empty data raises nothing.
        /// </summary>
        void HandlePendingCrashReporterReport ()
        {
            byte[] data = crashReporterHandler.PendingCrashReports;

            if (data != null && data.Length > 0) {
                if (NewCrashBlob != null) {
                    NewCrashBlob (this, new PortableCrashBlobEventArgs (data));
                }
            }
        }

        void MockOnUnhandledException (object sender, PortableUnhandledExceptionEventArgs portableUnhandledExceptionEventArgs)
        {
            if (UnhandledException != null) {
                UnhandledException (sender, portableUnhandledExceptionEventArgs);
            }
        }

        void HandleException (object sender, Exception exception)
        {
            
        }

        public PlatformServices ()
        {
            // Pending crash data is flushed before Terminating is forwarded, so listeners receive
            // the blob first.
            backgroundObserver.Terminating += (sender, args) => {
                HandlePendingCrashReporterReport ();

                if (Terminating != null) {
                    Terminating (sender, args);
                }
            };

            backgroundObserver.BackgroundedChanged += ((source, args) => {
                // Uploads start only on going to the background, with the upload setting unset and
                // the mode Eager or Normal; for example, backgrounding in Normal mode triggers
                // SendUnsentReportsAsync, while foregrounding never does.
                if (args.CurrentState && InternalInsights.BackgroundUploadingSetting == InternalInsights.Unset
                    && (InternalInsights.ReportSendingMode == ReportSendingMode.Eager
                    || InternalInsights.ReportSendingMode == ReportSendingMode.Normal)) {

                    InvokeOnUIThread (async () => await InternalInsights.Instance.SendUnsentReportsAsync(CancellationToken.None).ConfigureAwait(false));
                }

                // The state change is forwarded whether or not an upload was started.
                if (BackgroundStateChange != null) {
                    BackgroundStateChange(source, args);
                }
            });

            uiObserver = new UIObserver ();

            AppDomain.CurrentDomain.UnhandledException += CurrentDomainOnUnhandledException;
            System.Net.NetworkInformation.NetworkChange.NetworkAvailabilityChanged += OnReachabilityChanged;

            ApplicationStatus = new ApplicationStatus (this);
        }

        public IApplicationStatus ApplicationStatus { get; }

        public ICompression Compression { get; } = new DotNetFileIO ();

        public IFileIO FileIO { get; } = new DotNetFileIO ();

        public ICrashReporter CrashReporter => crashReporterHandler;

        public void ThreadSleep (int milliseconds)
        {
            Thread.Sleep (milliseconds);
        }

        public IStopwatch CreateStopwatch ()
        {
            return new DotNetStopwatch ();
        }

        void OnReachabilityChanged (object sender, EventArgs eventArgs)
        {
            if (NetworkChanged != null) {
                NetworkChanged (this, new FuzzyNetworkChangeEventArgs (HardwareDetector.FuzzyNetworkState));
            }
        }

        void UpdateDeviceResolution (DeviceResolution res)
        {
            // An unchanged resolution returns early, so the orientation update fires only when the
            // value differs from the last one.
            if (Equals (deviceResolution, res)) {
                return;
            }

            deviceResolution = res;

            DeviceEventEmitter.FireOrientationDataUpdate (deviceResolution.Height, deviceResolution.Width);
        }

        public void EmitInternalException (Exception exception, bool disableInsights = false)
        {
            // Exceptions thrown by InternalException handlers are caught and logged as warnings,
            // so reporting an internal error never propagates a new one.
            try {
                if (InternalException != null) {
                    InternalException (this, new PortableUnhandledExceptionEventArgs (exception));
                }
            } catch (Exception ex) {
                LogWarning (ex.ToUnwrappedString ());
            }
        }

        public event EventHandler<PortableUnhandledExceptionEventArgs> UnhandledException;

        public event EventHandler<PortableUnhandledExceptionEventArgs> InternalException;

        public event EventHandler<BackgroundedChangedEventArgs> BackgroundStateChange;

        public event EventHandler<EventArgs> Terminating;

        public event EventHandler<PortableCrashBlobEventArgs> NewCrashBlob;

        public event EventHandler<FuzzyNetworkChangeEventArgs> NetworkChanged;

        public event EventHandler<PortableTrackEventArgs> TrackEvent;

        public void Ready ()
        {
            // Flushes a leftover crash first, then subscribes to view changes, then runs the crash
            // check that logs how a previous crash is treated.
            HandlePendingCrashReporterReport ();
            uiObserver.ViewControllerChanged += UIObserverOnViewControllerChanged;
            CheckForNewCrashReporterReports ();
        }

        void UIObserverOnViewControllerChanged (object sender, UIKit.UIViewController uiViewController)
        {
            if (uiViewController == null) {
                return;
            }

            var listEvts = uiViewController.ToListOfEventDictionaries ();
            // Only the last dictionary in the list is emitted; an empty list would make Last
            // throw.
            var lastEvt  = listEvts.Last ();

            InvokeOnUIThread (() => EmitTrackEvent (States.ViewStates.Events.ViewStateAppeared, lastEvt));
        }

        public void InjectMockEventEmitter (IMockUnhandledExceptionEventEmitter eventEmitter)
        {
            // Routes mocked unhandled exceptions and the mock's write calls into the same events
            // as real ones.
            eventEmitter.UnhandledExceptionMocked += MockOnUnhandledException;
            eventEmitter.WriteException = EmitTrackEvent;
        }

        static string ConfigDirectory {
            get {
                // Config lives in a folder named by AppStateFolder under the user's personal
                // folder.
                string libDir    = Environment.GetFolderPath (Environment.SpecialFolder.Personal);
                return System.IO.Path.Combine (libDir, InternalInsights.AppStateFolder);
            }
        }

        public void DeleteFile (string filename)
        {
            File.DeleteFile (ConfigDirectory, filename);
        }

        public override string ToString ()
        {
            return "iOS";
        }

        public void LogDebug (string message)
        {
            Console.WriteLine ("Insights / iOS: " + message);
        }

        public void LogWarning (string message)
        {
            Console.Error.WriteLine ("Insights / iOS: " + message);
        }

        void CheckForNewCrashReporterReports ()
        {
            if (!crashReporterHandler.HasPendingCrashReport) {
                return;
            }

            if (Traits.AppleDebuggerAttached) {
                Console.WriteLine ("Xamarin.Insights: Ignoring Previous Crash Because Debugger was Attached");
            } else if (Insights.BuildInfo != null && Insights.BuildInfo.Configuration != null && Insights.BuildInfo.Configuration.ToLowerInvariant ().Contains ("debug")) {
                Console.WriteLine ("Xamarin.Insights: Ignoring Previous Crash Because Build Configuration is set to: {0}", Insights.BuildInfo.Configuration);
            } else {
                Console.WriteLine ("Xamarin.Insights: Reporting Previous Crash");
                HandlePendingCrashReporterReport ();
            }
            // An ignored crash is purged unsent; a reported one was purged as it was read.
            crashReporterHandler.PurgePendingCrashReport ();
        }

        void CurrentDomainOnUnhandledException (object sender, UnhandledExceptionEventArgs unhandledExceptionEventArgs)
        {
            // The native crash check runs before the managed exception is forwarded.
            CheckForNewCrashReporterReports ();

            // A thrown object that is not an Exception is wrapped in a new Exception whose message
            // includes the object's text.
            var exception = unhandledExceptionEventArgs.ExceptionObject is Exception
                ? (Exception) unhandledExceptionEventArgs.ExceptionObject
                : new Exception($"Unknown Exception Type - {unhandledExceptionEventArgs.ExceptionObject}");

            if (UnhandledException != null) {
                UnhandledException (this, new PortableUnhandledExceptionEventArgs (exception));
            }
        }

        void EmitTrackEvent (string id, IDictionary<string, string> data)
        {
            if (data == null) {
                return;
            }

            // Copying the dictionary means later changes by the caller cannot alter the event
            // queued for the main thread.
            data = data.ToDictionary (d => d.Key, d => d.Value);

            InvokeOnUIThread(() => {
                if (TrackEvent != null) {
                    TrackEvent(this, new PortableTrackEventArgs {
                        Id   = id,
                        Data = data
                    });
                }
            });
        }

        void EmitTrackEvent (string id, string key, string value)
        {
            InvokeOnUIThread (() => {
                if (TrackEvent != null) {
                    TrackEvent (this, new PortableTrackEventArgs {
                        Id   = id,
                        Data = new Dictionary<string, string> {
                            {
                                key,
                                value
                            }
                        }
                    });
                }
            });
        }

        long GetAppUptime ()
        {
            // Gives whole seconds since the library loaded; for example, 90.7 seconds gives 90,
            // and a null load time gives 0.
            return (int) (DateTimeOffset.UtcNow - (Insights.LibLoadTime ?? DateTimeOffset.UtcNow)).TotalSeconds;
        }

        void InvokeOnUIThread (Action action)
        {
            lock (lockObj) {
                // BeginInvokeOnMainThread queues the action and returns at once, so the lock is
                // not held while the action runs.
                UIKit.UIApplication.SharedApplication.BeginInvokeOnMainThread (action);
            }
        }
    }
}
