/*
 * DebugModePlatformServices implements IPlatformServices within the process. It sleeps with
 * Thread.Sleep, logs to the console, uses DotNetFileIO for files and compression, has no crash
 * reporter and leaves DeleteFile empty. Its events are raised only through its On helpers, and the
 * public OnUnhandledException reports through InternalException. DebugNetworkAvailability reports
 * the network as available unless disableCommunication is set. Device saves the journal session
 * when services of the first type are replaced.
 */
using System;
using System.Xml.Serialization;
using Xamarin.InsightsCore.States;

namespace Xamarin.InsightsCore
{
    sealed class DebugModePlatformServices : IPlatformServices
    {
        public event EventHandler<PortableUnhandledExceptionEventArgs> UnhandledException;
        public event EventHandler<PortableUnhandledExceptionEventArgs> InternalException;
        public event EventHandler<BackgroundedChangedEventArgs> BackgroundStateChange;
        public event EventHandler<EventArgs> Terminating;
        public event EventHandler<PortableCrashBlobEventArgs> NewCrashBlob;
        public event EventHandler<FuzzyNetworkChangeEventArgs> NetworkChanged;
        public event EventHandler<PortableTrackEventArgs> TrackEvent;

        public void Ready()
        {
        }

        public void ThreadSleep(int milliseconds)
        {
            System.Threading.Thread.Sleep(milliseconds);
        }

        public IStopwatch CreateStopwatch()
        {
            return new DebugModeStopWatch();
        }

        /// <summary>
        /// Compression and FileIO are two separate DotNetFileIO objects.
        /// </summary>
        public ICompression Compression { get; } = new DotNetFileIO();
        public IFileIO FileIO { get; } = new DotNetFileIO();
        /// <summary>
        /// Created on first read and given this services object.
        /// </summary>
        public IApplicationStatus ApplicationStatus { get { return applicationStatus ?? (applicationStatus = new ApplicationStatus(this)); } }
        IApplicationStatus applicationStatus;
        /// <summary>
        /// Always null in this mode.
        /// </summary>
        public ICrashReporter CrashReporter { get { return null; } }

        public void InjectMockEventEmitter(IMockUnhandledExceptionEventEmitter eventEmitter)
        {
        }

        /// <summary>
        /// Leaves the file in place, so Journal.DeleteFile still finds it and sleeps through all
        /// three retries, about 1.4 seconds.
        /// </summary>
        public void DeleteFile(string filename)
        {
        }

        public void LogDebug(string message)
        {
            Console.WriteLine("DebugEZLogger: " + message + " DevID: " + Device.Id);
        }

        public void LogWarning(string message)
        {
            Console.WriteLine("DebugEZLogger: " + message + " DevID: " + Device.Id);
        }

        /// <summary>
        /// Writes the exception to the console; disableInsights has no effect here.
        /// </summary>
        public void EmitInternalException(Exception exception, bool disableInsights = false)
        {
            Console.WriteLine(exception);
        }

        /// <summary>
        /// Raises InternalException, not UnhandledException, with the same arguments.
        /// </summary>
        public void OnUnhandledException(object sender, PortableUnhandledExceptionEventArgs args)
        {
            OnInternalException(args);
        }

        void OnBackgroundStateChange(BackgroundedChangedEventArgs e)
        {
            // The handler is copied to a local so an unsubscribe between the check and the call
            // cannot leave it null; the other helpers do the same.
            var handler = BackgroundStateChange;
            if (handler != null)
                handler(this, e);
        }

        void OnTerminating(EventArgs e)
        {
            var handler = Terminating;
            if (handler != null)
                handler(this, e);
        }

        void OnUnhandledException(PortableUnhandledExceptionEventArgs e)
        {
            var handler = UnhandledException;
            if (handler != null)
                handler(this, e);
        }

        void OnInternalException(PortableUnhandledExceptionEventArgs e)
        {
            var handler = InternalException;
            if (handler != null)
                handler(this, e);
        }

        void OnNetworkChanged(FuzzyNetworkChangeEventArgs e)
        {
            var handler = NetworkChanged;
            if (handler != null)
                handler(this, e);
        }

        void OnNewCrashBlob(PortableCrashBlobEventArgs e)
        {
            var handler = NewCrashBlob;
            if (handler != null)
                handler(this, e);
        }

        void OnTrackEvent(PortableTrackEventArgs e)
        {
            var handler = TrackEvent;
            if (handler != null)
                handler(this, e);
        }
    }

    class DebugNetworkAvailability: INetworkAvailability
    {
        public bool disableCommunication = false; //set this to false to go back online

        bool isActive = false;
        int lastCommunicationTime;

        /// <summary>
        /// These two setters discard their values.
        /// </summary>
        public FuzzyNetworkState NetworkState { set { } }
        public bool ForceCommunication { set { } }
        public bool IsActive { set { isActive = value; } }
        public string IsActiveReason { get { return "NetworkAvailability"; } }
        public int LastCommunicationTime { set { lastCommunicationTime = value; } }

        /// <summary>
        /// True until disableCommunication is set, whatever state was reported.
        /// </summary>
        public bool IsNetworkAvailable() { return !disableCommunication; }
        /// <summary>
        /// Nothing in this class raises it.
        /// </summary>
        public event EventHandler<FuzzyNetworkChangeEventArgs> NetworkChanged;
    }
}
