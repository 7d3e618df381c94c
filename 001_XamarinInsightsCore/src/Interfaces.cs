/*
 * Declares the contracts between the portable core and each platform: the public timed-event
 * handle, platform services, and narrower interfaces for status, crash reports, files,
 * compression, network availability and test injection. Platform services raise lifecycle,
 * exception, crash, network and tracking events and provide logging, files, timing and
 * compression. ApplicationStatus adapts the platform's background, terminate and
 * internal-exception events to IApplicationStatus. Core.ProcessMessage casts event data to the
 * argument types named here.
 */
using System;
using System.Collections.Generic;
using Xamarin.InsightsCore.States;

namespace Xamarin
{
	/// <summary>
	/// A timed event: Start and Stop time it, Data holds its properties.
	/// </summary>
	public interface ITrackHandle : IDisposable
	{
		void Start();
		void Stop();
		IDictionary<string, string> Data { get; }
	}
}

namespace Xamarin.InsightsCore
{
	/// <summary>
	/// Insights.TrackTime passes a handler of this shape that tracks e.Uid with e.Table.
	/// </summary>
	delegate void TrackHandleReadyEvent(object sender, TrackHandleReadyEventArgs e);

	interface IExceptionProcessor
	{
	}

	interface IPlatformServices
	{
		event EventHandler<PortableUnhandledExceptionEventArgs> UnhandledException;
		event EventHandler<PortableUnhandledExceptionEventArgs> InternalException;
		event EventHandler<BackgroundedChangedEventArgs> BackgroundStateChange;
		event EventHandler<EventArgs> Terminating;
		event EventHandler<PortableCrashBlobEventArgs> NewCrashBlob;
		event EventHandler<FuzzyNetworkChangeEventArgs> NetworkChanged;
		event EventHandler<PortableTrackEventArgs> TrackEvent;

		/// <summary>
		/// Insights.Initialize calls this only after the core has initialized.
		/// </summary>
		void Ready();
		void InjectMockEventEmitter(IMockUnhandledExceptionEventEmitter eventEmitter);
		void DeleteFile(string filename);
		void LogDebug(string message);
		void LogWarning(string message);
		void EmitInternalException(Exception exception, bool disableInsights = false);

		void ThreadSleep(int milliseconds);
		IStopwatch CreateStopwatch();
		ICompression Compression { get; }
		IFileIO FileIO { get; }
		IApplicationStatus ApplicationStatus { get; }
		ICrashReporter CrashReporter { get; }
	}

	interface ICompression
	{
		bool CompressionSupported { get; }
	}

	interface IFileIO
	{
		bool FileExists(string path);
		string DirectoryDetail(string path);
	}

	interface IApplicationStatus
	{
		event Action<bool> BackgroundedChange;
		event Action Terminating;
		event EventHandler<PortableUnhandledExceptionEventArgs> ExceptionOcurred;
		void CrashProcess();
	}

	interface ICrashReporter
	{
		IEnumerable<byte[]> GetPendingCrashBlobs();
	}

	interface INetworkAvailability
	{
		/// <summary>
		/// Setters only, so callers push state in; Core.ProcessMessage writes NetworkState and
		/// ForceCommunication.
		/// </summary>
		FuzzyNetworkState NetworkState { set; }
		bool ForceCommunication { set; }
		bool IsActive { set; }
		int LastCommunicationTime { set; }
		string IsActiveReason { get; }
		bool IsNetworkAvailable();
		event EventHandler<FuzzyNetworkChangeEventArgs> NetworkChanged;
	}

	interface IMockUnhandledExceptionEventEmitter
	{
		event EventHandler<PortableUnhandledExceptionEventArgs> UnhandledExceptionMocked;
		Action<string, IDictionary<string, string>> WriteException { set; }
	}
}
