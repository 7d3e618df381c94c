/*
 * Gathers the library's support types: process-wide shutdown state, message-bus subscription
 * wrappers, the journals the communication worker uses, UIKit observer and scheduler helpers,
 * persisted settings, reachability, file and JSON helpers, and debug logging. Exceptions passed to
 * InsightsCore.ExceptionCatchers go to the outer ExceptionCatchers and then to Device.core, and
 * nothing happens while no core exists. Crash-blob handlers are wrapped into bus listeners and
 * kept in a dictionary keyed by handler, so unsubscribing can hand the bus the same listener
 * object it received.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading.Tasks;
using UIKit;
using Xamarin.InsightsCore.Resources.TrackStrings;

namespace Xamarin.InsightsCore
{
	/// <summary>
	/// Process-wide state of the library: shutting down, and the shutdown hook.
	/// </summary>
	static class InsightsCore
	{
		/// <summary>
		/// Set by Core on termination; volatile so other threads see the change without a lock.
		/// </summary>
		internal static volatile bool shuttingDown;

		internal static event Action shutdown;

		internal static void FireShutdown()
		{
			// Handlers stay subscribed after firing, so a second call runs them again.
			shutdown?.Invoke();
		}

		/// <summary>
		/// Runs the handlers of an event; a handler that throws is logged and does not stop the caller.
		/// </summary>
		internal static void FireEventSafely(string name, Delegate handler, object sender, bool value)
		{
			try {
				// DynamicInvoke wraps a handler's exception in TargetInvocationException, so the
				// log shows the wrapper's message and then the inner one, joined by " -> ". A
				// delegate whose signature does not take (object, bool) also throws here and is
				// logged the same way.
				handler?.DynamicInvoke(sender, value);
			} catch (Exception ex) {
				Utilities.CoreLog(name + " failed: " + ex.GetAllMessages());
			}
		}

		internal static class ExceptionCatchers
		{
			internal static void ProcessUnhandledException(Exception exception, IDictionary extraData = null)
			{
				// global:: is needed: inside InsightsCore the bare name ExceptionCatchers resolves
				// to this nested class, and the call would recurse into itself.
				global::Xamarin.InsightsCore.ExceptionCatchers.ProcessUnhandledException(exception, extraData);
			}
		}
	}

	static class ExceptionCatchers
	{
		internal static void ProcessUnhandledException(Exception exception, IDictionary extraData = null)
		{
			// Before a core exists the exception is not passed on.
			if (Device.core != null)
				Device.core.ProcessUnhandledException(exception, extraData);
		}
	}

	static class CoreMessaging
	{
		/// <summary>
		/// Maps each handler to the listener built for it, because RemoveListener must receive the
		/// same listener object that AddListener got.
		/// </summary>
		static readonly Dictionary<EventHandler<PortableCrashBlobEventArgs>, MessageBus.Listener> crashBlobListeners = new Dictionary<EventHandler<PortableCrashBlobEventArgs>, MessageBus.Listener>();

		public static void SubscribeToMessage(MessageBusEvent eventName, MessageBus.Listener listener)
		{
			MessageBus.AddListener(eventName, listener);
		}

		public static void UnSubscribeFromMessage(MessageBusEvent eventName, MessageBus.Listener listener)
		{
			MessageBus.RemoveListener(eventName, listener);
		}

		public static void SubscribeToMessage(MessageBusEvent eventName, EventHandler<PortableCrashBlobEventArgs> handler)
		{
			lock (crashBlobListeners)
				crashBlobListeners[handler] = (name, data) => handler(null, data as PortableCrashBlobEventArgs);
			MessageBus.AddListener(eventName, crashBlobListeners[handler]);
		}

		public static void UnSubscribeFromMessage(MessageBusEvent eventName, EventHandler<PortableCrashBlobEventArgs> handler)
		{
			MessageBus.Listener listener;
			lock (crashBlobListeners)
				if (crashBlobListeners.TryGetValue(handler, out listener))
					MessageBus.RemoveListener(eventName, listener);
		}
	}

	static class MessageBusExtensions
	{
		public static void SendMessage(MessageBusEvent eventName)
		{
			MessageBus.FireEvent(eventName);
		}

		public static void SendMessage<T>(MessageBusEvent eventName, T data)
		{
			MessageBus.FireEvent(eventName, data);
		}
	}

	/// <summary>
	/// The journals the communication worker uses: the one being sent, the one of communication
	/// errors, and the one handed back after a successful upload (nothing to hand back).
	/// </summary>
	static class KnownJournals
	{
		internal static class OnUpstreamedData
		{
			/// <summary>
			/// Read on every access rather than stored, so it follows whatever UpstreamJournal the
			/// current core's JournalManager holds.
			/// </summary>
			internal static Journal Journal { get { return Device.Core.JournalManager.UpstreamJournal; } }
		}

		internal static class OnCommunicationError
		{
			/// <summary>
			/// Created once per process, with id 0 and the name "errors" to set it apart from the
			/// "sent" journal.
			/// </summary>
			internal static readonly Journal Journal = new Journal(null, null, 0, "errors");
		}

		internal static class OnSuccessfullyCommunicatedWithWebServer
		{
			internal static readonly Journal Journal = new Journal(null, null, 0, "sent");
		}
	}

	class CustomEvent
	{
		public readonly string Name;
		/// <summary>
		/// Getter-only: the dictionary can be filled but not replaced.
		/// </summary>
		public IDictionary<string, object> Attributes { get; } = new Dictionary<string, object>();

		public CustomEvent(string name)
		{
			Name = name;
		}
	}

	static class Analysis
	{
		internal static void OnUpstreamedData(Journal journal, DateTime started)
		{
			// The elapsed time uses local DateTime.Now, so started must be a local time for the
			// figure to be right.
			Utilities.CoreLog("Sent " + journal.Count + " items in " + (DateTime.Now - started).TotalMilliseconds + " ms");
		}

		internal static void OnPendingCrashReportHandled()
		{
			Utilities.CoreLog("Pending crash report handled");
		}
	}

	static class Contract
	{
		internal static void DoesNotThrow(Action action, string what)
		{
			try {
				action();
			} catch (Exception ex) {
				// Logs and swallows any exception; with no platform services yet, the failure is
				// not logged at all.
				Device.platformServices?.LogWarning("Could not " + what + ": " + ex.GetAllMessages());
			}
		}
	}

	class EnumeratorTouch : IEnumerable
	{
		readonly IEnumerator enumerator;

		public EnumeratorTouch(IEnumerator enumerator)
		{
			this.enumerator = enumerator;
		}

		/// <summary>
		/// Returns the same enumerator on every call, so a second foreach continues where the first
		/// stopped instead of starting over.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return enumerator;
		}
	}

	/// <summary>
	/// Picks the observer of a controller: containers get theirs; Create answers null for a plain
	/// controller, CreateObserver a leaf observer.
	/// </summary>
	static class ObserverFactory
	{
		public static IUIObserver Create(UIViewController controller)
		{
			// The pattern locals are passed by ref, so anything an observer assigns back changes
			// only the local, not the caller's controller.
			if (controller is UINavigationController navigation)
				return new UINavigationControllerObserver(ref navigation);
			if (controller is UITabBarController tabBar)
				return new TabBarControllerObserver(ref tabBar);
			if (controller is UISplitViewController split)
				return new UISplitViewControllerObserver(ref split);
			if (controller is UIPageViewController page)
				return new UIPageViewControllerObserver(ref page);
			return null;
		}

		public static IUIObserver CreateObserver(UIViewController controller)
		{
			// Falls back to a plain controller observer, so the result is never null.
			return Create(controller) ?? new UIViewControllerObserver(ref controller);
		}
	}

	/// <summary>
	/// Remembers the UIKit objects the observers already watch.
	/// </summary>
	static class TreeMarker
	{
		/// <summary>
		/// Keys are held weakly: an entry disappears once its UIKit object is collected, so marking
		/// does not keep views alive. Only the presence of a key matters; the stored value is null.
		/// </summary>
		static readonly ConditionalWeakTable<object, object> ignored = new ConditionalWeakTable<object, object>();

		public static void MarkAsIgnored(object item)
		{
			// AddOrUpdate makes marking the same object twice harmless.
			ignored.AddOrUpdate(item, null);
		}
	}

	/// <summary>
	/// Runs tasks on the app's main thread.
	/// </summary>
	class UIScheduler : TaskScheduler
	{
		public static readonly UIScheduler Shared = new UIScheduler();

		protected override void QueueTask(Task task)
		{
			// Posts asynchronously to the main thread; TryExecuteTask does nothing for a task that
			// already ran or was cancelled.
			UIApplication.SharedApplication.BeginInvokeOnMainThread(() => TryExecuteTask(task));
		}

		protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
		{
			// Refusing inline execution sends every task through QueueTask, even when the caller
			// is already on the main thread.
			return false;
		}

		protected override IEnumerable<Task> GetScheduledTasks()
		{
			return null;
		}
	}

	static class DeviceEventEmitter
	{
		public static event Action<uint, uint> OrientationDataUpdate;

		public static void FireOrientationDataUpdate(uint height, uint width)
		{
			// The arguments are height first, then width.
			OrientationDataUpdate?.Invoke(height, width);
		}
	}

	static class Traits
	{
		public static bool AppleDebuggerAttached { get { return Debugger.IsAttached; } }
	}

	static class JailBreakCheck
	{
		public const string CydiaApp = "/Applications/Cydia.app";
		public const string CydiaDir = "cydia://package/com.example.package";
	}

	/// <summary>
	/// File helpers; Open forwards to System.IO so the library's File.Open calls keep working.
	/// </summary>
	static class File
	{
		public static string ReadFileContents(string path, string defaultValue)
		{
			// Trims surrounding whitespace, so a file holding "abc\n" yields "abc". The default
			// comes back only when the file is absent, not when it is empty.
			return System.IO.File.Exists(path) ? System.IO.File.ReadAllText(path).Trim() : defaultValue;
		}

		public static void DeleteFile(string directory, string filename)
		{
			// Path.Combine lets an absolute filename replace the directory; a missing file is not
			// an error.
			var path = Path.Combine(directory, filename);
			if (System.IO.File.Exists(path))
				System.IO.File.Delete(path);
		}

		public static FileStream Open(string path, FileMode mode, FileAccess access, FileShare share)
		{
			return System.IO.File.Open(path, mode, access, share);
		}
	}

	enum Setting
	{
		DisableCollection
	}

	/// <summary>
	/// Settings kept across starts in the user defaults, one CachedString each.
	/// </summary>
	static class Settings
	{
		/// <summary>
		/// One CachedString for each setting, created on first use and reused afterwards.
		/// </summary>
		static readonly Dictionary<Setting, CachedString> cache = new Dictionary<Setting, CachedString>();

		static CachedString Get(Setting setting)
		{
			// The lock makes the check and the insert one step, so concurrent callers get the same
			// instance.
			lock (cache) {
				if (!cache.ContainsKey(setting))
					cache[setting] = new CachedString("Xamarin.Insights." + setting);
				return cache[setting];
			}
		}

		public static void CacheSetBool(Setting setting, bool value)
		{
			Get(setting).Value = value.ToString();
		}

		public static bool CacheGetBool(Setting setting)
		{
			// Matches "True" exactly, as written by CacheSetBool; an unset value or any other text
			// reads as false.
			return Get(setting).Value == bool.TrueString;
		}
	}

	enum ReportSendingMode
	{
		Eager,
		Normal
	}

	/// <summary>
	/// The library's own settings as the platform services read them.
	/// </summary>
	static class InternalInsights
	{
		public const int Unset = 0;
		/// <summary>
		/// Starts at Unset, which is 0.
		/// </summary>
		public static int BackgroundUploadingSetting = Unset;
		public static ReportSendingMode ReportSendingMode = ReportSendingMode.Normal;

		/// <summary>
		/// These three read current state on each access rather than capturing it.
		/// </summary>
		public static IPlatformServices Platform { get { return Device.platformServices; } }
		public static Core Instance { get { return Device.Core; } }
		public static string AppStateFolder { get { return Insights.ApplicationInformation.DataPath; } }
	}

	/// <summary>
	/// The reachability the hardware detector asks; on a device the app's AppDelegate holds it.
	/// </summary>
	static class AppDelegate
	{
		internal static readonly Reachability Reachability = new Reachability();
	}

	class Reachability
	{
		public bool RemoteHostStatus()
		{
			// Asks the OS whether any network connection is available; no host is contacted.
			return NetworkInterface.GetIsNetworkAvailable();
		}

		public bool IsReachableViaWiFiNetwork()
		{
			// Counts wired Ethernet as well as wireless interfaces, and only those currently up;
			// one match is enough.
			return NetworkInterface.GetAllNetworkInterfaces().Any(n => n.OperationalStatus == OperationalStatus.Up
				&& (n.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 || n.NetworkInterfaceType == NetworkInterfaceType.Ethernet));
		}
	}

	/// <summary>
	/// Adds no members; Stopwatch supplies what IStopwatch needs.
	/// </summary>
	class DotNetStopwatch : Stopwatch, IStopwatch
	{
	}

	class DotNetFileIO : IFileIO, ICompression
	{
		public bool CompressionSupported { get { return true; } }

		public bool FileExists(string path)
		{
			return System.IO.File.Exists(path);
		}

		public string DirectoryDetail(string path)
		{
			// Counts only files directly in the folder, not in subfolders, giving for example
			// "exists, 3 files".
			return Directory.Exists(path) ? "exists, " + Directory.GetFiles(path).Length + " files" : "missing";
		}
	}

	/// <summary>
	/// The platform's lifecycle events in the shape Core subscribes to.
	/// </summary>
	class ApplicationStatus : IApplicationStatus
	{
		public event Action<bool> BackgroundedChange;
		public event Action Terminating;
		public event EventHandler<PortableUnhandledExceptionEventArgs> ExceptionOcurred;

		public ApplicationStatus(IPlatformServices platform)
		{
			// The closures capture this object, so the platform's events keep it alive.
			// ExceptionOcurred passes the sender on; the other two drop it.
			platform.BackgroundStateChange += (sender, args) => BackgroundedChange?.Invoke(args.CurrentState);
			platform.Terminating += (sender, args) => Terminating?.Invoke();
			platform.InternalException += (sender, args) => ExceptionOcurred?.Invoke(sender, args);
		}

		public void CrashProcess()
		{
			// Ends the process with exit code 1.
			Environment.Exit(1);
		}
	}

	static class Extensions
	{
		/// <summary>
		/// IncludeFields is needed because the payload classes here use public fields, which
		/// System.Text.Json skips by default.
		/// </summary>
		static readonly JsonSerializerOptions jsonOptions = new JsonSerializerOptions { IncludeFields = true };

		public static string SerializeObject(this object value)
		{
			// Serializes by runtime type, so a value typed as object or as a base class still
			// writes all its own fields; a null value throws at GetType.
			return JsonSerializer.Serialize(value, value.GetType(), jsonOptions);
		}

		public static string ToUnwrappedString(this Exception exception)
		{
			return exception.ToString();
		}

		public static string GetAllMessages(this Exception exception)
		{
			// An outer "A" with inner "B" that has inner "C" gives "A -> B -> C".
			return exception.InnerException == null ? exception.Message : exception.Message + " -> " + exception.InnerException.GetAllMessages();
		}

		public static int LineNumber(this Exception exception)
		{
			// Frame 0 is the method that threw. The result is 0 when there are no frames or no
			// line information.
			return new StackTrace(exception, true).GetFrame(0)?.GetFileLineNumber() ?? 0;
		}

		public static string MethodName(this Exception exception)
		{
			// Empty when the runtime cannot name the method, as for an exception that was never
			// thrown.
			return exception.TargetSite?.Name ?? "";
		}

		public static string BuildStackTrace(this Exception exception)
		{
			return exception.ToString();
		}

		public static void IgnoreExceptions(this Task task)
		{
			// Reading Exception marks a faulted task's exception as observed, so it is not
			// reported as unobserved; this returns at once and does not wait for the task.
			var ignored = task.Exception;
		}

		public static List<IDictionary<string, string>> ToListOfEventDictionaries(this UIViewController controller)
		{
			// One dictionary in a one-element list; the title falls back to the controller's type
			// name, and a null NibName is kept as a null value.
			return new List<IDictionary<string, string>> { new Dictionary<string, string> {
				{ UIChanged.Title, controller.Title ?? controller.GetType().Name },
				{ UIChanged.Handle, controller.Handle.ToString() },
				{ UIChanged.NibName, controller.NibName }
			} };
		}
	}

	static partial class Utilities
	{
		public static void CoreLog(string message)
		{
			// Debug.WriteLine calls are compiled only when DEBUG is defined, so builds without it
			// log nothing through either method.
			Debug.WriteLine("Insights: " + message);
		}

		public static void InfoLog(string message)
		{
			Debug.WriteLine("Insights info: " + message);
		}
	}
}

namespace Xamarin.InsightsCore.States
{
	static class ViewStates
	{
		internal static class Events
		{
			/// <summary>
			/// Equals the track key used for UI changes, so both name the same event.
			/// </summary>
			public const string ViewStateAppeared = Resources.TrackStrings.UIChanged.Key;
		}
	}
}

// Namespaces the files import without using a member of them.
namespace Xamarin.InsightsCore.Messaging { }
namespace Xamarin.InsightsCore.Enums { }
namespace Xamarin.InsightsCore.Jwt { }
