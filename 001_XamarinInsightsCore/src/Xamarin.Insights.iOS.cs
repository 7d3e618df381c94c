/*
 * Declares the shared types of an iOS event-tracking and crash-reporting core, with almost no
 * logic of its own. Event-argument classes carry tracked events, exceptions, crash blobs, network
 * changes and background changes, and each constructor only stores its arguments. Alongside them
 * sit the MessageBusEvent kinds, the JSON payload classes, and string constants for API paths,
 * hosts, track keys and device states. The interfaces for a stopwatch, a UI observer and a web
 * poster are contracts for other code to implement. The last pieces are P/Invoke bindings into the
 * Objective-C runtime and into sysctlbyname.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using ObjCRuntime;
using UIKit;

namespace Xamarin.InsightsCore {
	internal interface IStopwatch {
		[MethodImpl(MethodImplOptions.NoInlining)] void Start ();
		[MethodImpl(MethodImplOptions.NoInlining)] void Stop ();
		[MethodImpl(MethodImplOptions.NoInlining)] void Restart ();
		long ElapsedMilliseconds { [MethodImpl(MethodImplOptions.NoInlining)] get; }
		bool IsRunning { get; }
	}

}
namespace Xamarin.InsightsCore {

	internal interface ITinyJsonMockedObject {
		[MethodImpl(MethodImplOptions.NoInlining)] Type GetRealType ();
	}

}
namespace Xamarin.InsightsCore {

	internal class PortableTrackEventArgs : EventArgs {
		[MethodImpl(MethodImplOptions.NoInlining)] public PortableTrackEventArgs (string id, IDictionary<string, string> data) 
		{
			Id = id;
			Data = data;
		}

		public PortableTrackEventArgs () { }

		/// <summary>
		/// Reads launch.Id and launch.Data directly, so a null launch throws NullReferenceException
		/// before any property is set.
		/// </summary>
		public PortableTrackEventArgs (NewAppLaunchEvent launch) : this (launch.Id, launch.Data) { }

		public string Id { get; set; }
		public IDictionary<string, string> Data { get; set; }
	}
	/// <summary>
	/// RealException can only be set through a constructor or the write-only Exception property, so
	/// readers must use RealException.
	/// </summary>
	internal class PortableUnhandledExceptionEventArgs : EventArgs {
		[MethodImpl(MethodImplOptions.NoInlining)] public PortableUnhandledExceptionEventArgs (Exception exception) 
		{
			RealException = exception;
		}

		[MethodImpl(MethodImplOptions.NoInlining)] public PortableUnhandledExceptionEventArgs (Exception exception, bool disableInsights) 
		{
			RealException = exception;
		}

		[MethodImpl(MethodImplOptions.NoInlining)] public PortableUnhandledExceptionEventArgs() 
		{
		}

		/// <summary>
		/// Write-only alias that forwards to RealException's private setter, so the exception can
		/// be assigned with object-initializer syntax after the parameterless constructor.
		/// </summary>
		public Exception Exception { [MethodImpl(MethodImplOptions.NoInlining)] set { RealException = value; } }

		public Exception RealException { get; private set; }
		public System.Collections.IDictionary ExtraData { get; set; }
	}
	internal class PortableCrashBlobEventArgs : EventArgs {
		/// <summary>
		/// The default BlobType is a const, so its value is compiled into each call site that omits
		/// the argument.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)] public PortableCrashBlobEventArgs (byte[] blob, string type = Json.CrashBlobTypes.PLCrashReporter) 
		{
			Blob = blob;
			BlobType = type;
		}

		public byte[] Blob { get; set; }

		public string BlobType { get; set; }
	}
	/// <summary>
	/// Each member has an explicit number, so inserting a new member does not shift the values of
	/// the existing ones.
	/// </summary>
	internal enum MessageBusEvent {
		SendDeviceInfo = 0,
		NetworkActive = 1,
		HintNewData = 2,
		HintInvalidKey = 3,
		PingResultChange = 4,
		BackgroundStateChange = 5,
		TrackEvent = 6,
		ConnectionTypeChanged = 7,
		NewCrashExceptionDump = 8,
		UnhandledException = 9,
		UnobservedTaskException = 10,
		Terminating = 11,
		NewDataToSave = 12,
		SuccessCommunication = 13,
		FailedCommunication = 14,
		NetworkTestCompleted = 15,
	}
	internal class FuzzyNetworkChangeEventArgs : EventArgs {
		[MethodImpl(MethodImplOptions.NoInlining)] public FuzzyNetworkChangeEventArgs (Xamarin.InsightsCore.States.FuzzyNetworkState state) 
		{
			State = state;
		}

		/// <summary>
		/// The one-argument constructor leaves DetailedNetworkType null, so consumers must handle a
		/// missing detailed type.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)] public FuzzyNetworkChangeEventArgs (Xamarin.InsightsCore.States.FuzzyNetworkState state, string detailedNetworkType) 
		{
			State = state;
			DetailedNetworkType = detailedNetworkType;
		}

		/// <summary>
		/// Both properties are get-only and can be set only in a constructor, so an instance cannot
		/// change after it is created.
		/// </summary>
		public Xamarin.InsightsCore.States.FuzzyNetworkState State { get; }
		public string DetailedNetworkType { get; }
	}
	internal class BackgroundedChangedEventArgs : EventArgs {
		[MethodImpl(MethodImplOptions.NoInlining)] public BackgroundedChangedEventArgs (bool isBackgrounded) 
		{
			CurrentState = isBackgrounded;
		}

		public bool CurrentState { get; }
	}
	internal class TrackHandleReadyEventArgs : EventArgs {
		[MethodImpl(MethodImplOptions.NoInlining)] public TrackHandleReadyEventArgs (string uid, IDictionary<string, string> table) 
		{
			Uid = uid;
			Table = table;
		}

		public string Uid { get; }
		public IDictionary<string, string> Table { get; }
	}
	internal delegate void WebPostBlobWithCallbackCallback (string returnValue);

	/// <summary>
	/// Uses the same numbers as CompressionType (None = 0, GZip = 1), but converting between the
	/// two still needs an explicit cast.
	/// </summary>
	internal enum WebPosterCompression {
		None = 0,
		GZip = 1,
	}

}
namespace Xamarin.InsightsCore.Json {
	using System;
	using System.Collections.Generic;
	using Xamarin.InsightsCore;
	using Xamarin.InsightsCore.States;

	internal class CrashBlob : Envelope {
		public byte[] Blob;

		public string BlobType;
	}
	internal static class CrashBlobTypes {
		public const string PLCrashReporter = "plcrashreporter";

	}
	internal class DeviceInfo : Envelope {
		public DeviceInfoData DeviceInfoData;
	}
	internal class Identity : Envelope {
		public string Identifier;

		public IDictionary<string, string> Traits;
	}
	internal class RawException : Envelope {
		public AppState AppState;

		public DeviceState DeviceState;

		public ExceptionMessage RawStackTrace;

		public string Source;

		public IDictionary<string, string> Data;

		public string Severity;
	}
	internal class Track : Envelope {
		public IDictionary<string, string> Properties;

		public string TrackId;
	}

}
namespace Xamarin.InsightsCore.Resources {

	using System;
	using System.Collections.Generic;
	using Xamarin.InsightsCore.States;

	internal static class Api {
		public const string Collected = "collected";

		public const string Crash = "crash";

		public const string CrashBlob = "crashblob";

		public const string Device = "device";

		public const string Identity = "identity";

		public const string Ping = "ping";

		public const string Session = "session";

		public const string Track = "track";

	}
	internal struct ApiHosts {
		public const string Global = "https://api.telemetry.example/api";

		public const string Europe = "https://api.eu.telemetry.example/api";

	}
	internal struct Numbers {
		public const int MaxJournalSize = 262144;

		public const int NetworkTimeoutLength = 5;

	}

}
namespace Xamarin.InsightsCore.Resources.TrackStrings {

	using System;
	using System.Collections.Generic;
	using Xamarin.InsightsCore.States;

	internal struct AppState {
		public const string Key = "X-App-State";

		public const string Status = "status";

		/// <summary>
		/// The values are the literal status strings, and they do not always match the member
		/// names: Backgrounded is sent as "Background".
		/// </summary>
		public const string Terminated = "Terminated";

		public const string Started = "Started";

		public const string Resumed = "Resumed";

		public const string Backgrounded = "Background";

		public const string Crashed = "Crashed";

	}
	internal struct NetworkChange {
		public const string Key = "X-Network-Change";

		public const string Status = "genericStatus";

		public const string StatusWifi = "wifi";

		public const string StatusCellular = "cellular";

		public const string StatusRoaming = "roaming";

		/// <summary>
		/// Unknown is sent as "unavailable" here, while States.Network.Unknown is "unknown", so the
		/// two sets of constants must not be mixed.
		/// </summary>
		public const string StatusUnknown = "unavailable";

		public const string StatusWired = "wired";

		public const string DetailedStatus = "detailedStatus";

	}
	internal struct StartupTiming {
		public const string Key = "X-Startup-Timing";

		/// <summary>
		/// Holds the same string as TrackTime.Key, so both durations are written under one property
		/// name.
		/// </summary>
		public const string EstimatedStartupTime = "X-Xamarin-Duration";

	}
	internal struct TrackTime {
		public const string Key = "X-Xamarin-Duration";

	}
	internal struct UIChanged {
		public const string Key = "X-UIView-Changed";

		public const string Title = "viewTitle";

		public const string Handle = "viewHandle";

		public const string NibName = "nibName";

	}

}
namespace Xamarin.InsightsCore.States {
	using System;
	using System.Collections.Generic;

	internal static class Network {
		public const string Wired = "wired";

		public const string Wifi = "wifi";

		public const string Cellular = "cellular";

		public const string Roaming = "roaming";

		public const string None = "none";

		public const string Unknown = "unknown";

		public const string Connected = "connected";

	}
	internal static class Orientation {
		public const string Landscape = "landscape";

		public const string Portrait = "portrait";

		public const string LandscapeFlipped = "landscapeFlipped";

		public const string PortraitFlipped = "portraitFlipped";

		public const string FaceUp = "faceUp";

		public const string FaceDown = "faceDown";

		public const string Unknown = "unknown";

	}

}
namespace Xamarin.InsightsCore {
	using System;
	using System.Collections.Generic;
	using System.Collections;
	using Xamarin.InsightsCore.Json;
	using Xamarin.InsightsCore.States;
	using Xamarin.InsightsCore.Resources;
	using Xamarin.InsightsCore.Resources.TrackStrings;

	/// <summary>
	/// Raises ViewControllerChanged with the new UIViewController as its argument, and Dispose is
	/// expected to end that observation.
	/// </summary>
	internal interface IUIObserver : IDisposable {
		event EventHandler<UIViewController> ViewControllerChanged;
		
		bool hasChildren { [MethodImpl(MethodImplOptions.NoInlining)] get; }

		UIViewController CurrentView { [MethodImpl(MethodImplOptions.NoInlining)] get; }

		IUIObserver CurrentUIObserver { [MethodImpl(MethodImplOptions.NoInlining)] get; }

	}
	internal interface IWebPoster {
		[MethodImpl(MethodImplOptions.NoInlining)] void WebPostBlob (string host, string apikey, ApiBlob blob);

		/// <summary>
		/// Defaults declared on an interface method apply when calling through IWebPoster, so such
		/// calls compress with GZip whatever default an implementation declares.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)] void WebPostString (string endpoint, string json, CompressionType compressionType = CompressionType.GZip);

		[MethodImpl(MethodImplOptions.NoInlining)] void WebPostBytes (string endpoint, byte[] data, CompressionType compressionType = CompressionType.GZip);

		[MethodImpl(MethodImplOptions.NoInlining)] IDictionary<string, string> TestPing (string host, string apiKey);

	}
	/// <summary>
	/// These bindings work together in order: class_getInstanceMethod gives the method handle that
	/// method_getImplementation and method_setImplementation take. Keeping the old implementation
	/// from method_getImplementation before replacing it with one built by
	/// imp_implementationWithBlock is what lets that original still be called.
	/// </summary>
	internal static class SwizzleSupport {
		[MethodImpl(MethodImplOptions.NoInlining)] [DllImport("/usr/lib/libobjc.dylib", EntryPoint = "class_getInstanceMethod")] public static extern IntPtr class_getInstanceMethod (IntPtr classHandle, IntPtr selector);

		[MethodImpl(MethodImplOptions.NoInlining)] [DllImport("/usr/lib/libobjc.dylib", EntryPoint = "method_getImplementation")] public static extern IntPtr method_getImplementation (IntPtr method);

		/// <summary>
		/// Takes the block by ref, so the BlockLiteral must stay valid for the duration of the
		/// call.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)] [DllImport("/usr/lib/libobjc.dylib", EntryPoint = "imp_implementationWithBlock")] public static extern IntPtr imp_implementationWithBlock (ref BlockLiteral block);

		[MethodImpl(MethodImplOptions.NoInlining)] [DllImport("/usr/lib/libobjc.dylib", EntryPoint = "method_setImplementation")] public static extern void method_setImplementation (IntPtr method, IntPtr imp);

	}
	internal static class SysCtl {
		/// <summary>
		/// Following the libc contract, passing IntPtr.Zero as output makes oldLen return the size
		/// needed, so callers can allocate and call again. It returns 0 on success and -1 on
		/// failure.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)] [DllImport("/usr/lib/libSystem.dylib", EntryPoint = "sysctlbyname")] internal static extern int sysctlbyname ([MarshalAs(UnmanagedType.LPStr)] string property, IntPtr output, ref nint oldLen, IntPtr newp, uint newlen);

	}
	internal enum NetworkStatus {
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaWiFiNetwork = 2,
	}

}
namespace Xamarin.InsightsCore.States {
	using System;
	using Xamarin.InsightsCore.Json;
	using Xamarin.InsightsCore.Resources;

	/// <summary>
	/// Mixes cost levels (Unlimited, Limited, Expensive) with connection kinds (WiFi, Mobile4G), so
	/// each value stands on its own and the numbers carry no order.
	/// </summary>
	internal enum FuzzyNetworkState {
		Unlimited = 0,
		Limited = 1,
		Expensive = 2,
		None = 3,
		Offline = 4,
		WiFi = 5,
		Mobile2GOr3G = 6,
		Mobile4G = 7,
	}
	internal enum CompressionMode {
		Compress = 0,
		Decompress = 1,
		Uncompressed = 2,
		UntilFail = 3,
	}
	/// <summary>
	/// Uncompressed and Gzip are aliases of None and GZip with equal values, so ToString and
	/// Enum.GetName may return either name for the same value.
	/// </summary>
	internal enum CompressionType {
		None = 0,
		GZip = 1,
		Uncompressed = None,
		Gzip = GZip,
	}

}
