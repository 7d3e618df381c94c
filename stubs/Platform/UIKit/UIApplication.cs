// Stand-in for the iOS binding surface (UIKit application, delegate, notifications, device, screen),
// written from the project's calls. Also the one UI loop: a single thread that is the
// SynchronizationContext of the UI, runs InvokeOnMainThread/BeginInvokeOnMainThread work, and
// tells controllers when they appear and disappear.
using System;
using System.Globalization;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using CoreGraphics;
using Foundation;

namespace UIKit
{
	public partial class UIApplication : UIResponder
	{
		public static UIApplication SharedApplication { get; } = new UIApplication ();
		internal static readonly UILoop Loop = new UILoop ();
		internal static readonly List<UIAlertView> AlertViews = new List<UIAlertView> ();
		readonly List<UIWindow> windows = new List<UIWindow> ();

		public UIApplicationDelegate Delegate { get; set; }
		public UIWindow KeyWindow { get; private set; }
		public UIWindow [] Windows { get { lock (windows) return windows.ToArray (); } }
		public bool NetworkActivityIndicatorVisible { get; set; }

		internal void MakeKey (UIWindow window)
		{
			lock (windows) if (!windows.Contains (window)) windows.Add (window);
			KeyWindow = window;
			HierarchyChanged ();
		}

		// The device opens web, phone and mail links; other schemes have no app to open them.
		public bool CanOpenUrl (NSUrl url) => new [] { "http", "https", "tel", "mailto" }.Contains (url?.Scheme);

		public bool OpenUrl (NSUrl url)
		{
			if (!CanOpenUrl (url))
				return false;
			Loop.Note ("opened " + url);
			return true;
		}

		// Finds the class registered under an Objective-C name ([Register]), else an NSObject class of that name.
		static readonly Dictionary<string, Type> registered = new Dictionary<string, Type> ();

		internal static Type FindRegistered (string name)
		{
			lock (registered)
				if (registered.TryGetValue (name, out var known))
					return known;
			var found = Search (name);
			if (found != null)
				lock (registered) registered [name] = found;
			return found;
		}

		// Only assemblies built against this binding surface can hold registered classes.
		static Type Search (string name)
		{
			var platform = typeof (NSObject).Assembly.GetName ().Name;
			bool UsesPlatform (Assembly a) => !a.IsDynamic && (a.GetName ().Name == platform || a.GetReferencedAssemblies ().Any (r => r.Name == platform));
			var loaded = AppDomain.CurrentDomain.GetAssemblies ().Where (a => !a.IsDynamic).ToList ();
			var assemblies = loaded.Where (UsesPlatform).ToList ();
			// The app's own assemblies (beside it) may name ones not loaded yet.
			foreach (var root in loaded.Where (a => a.Location.StartsWith (AppContext.BaseDirectory)).ToArray ())
				foreach (var reference in root.GetReferencedAssemblies ())
					if (!assemblies.Any (a => a.GetName ().Name == reference.Name))
						try {
							var a = Assembly.Load (reference);
							if (UsesPlatform (a))
								assemblies.Add (a);
						} catch (IOException) { }
			Type byName = null;
			foreach (var a in assemblies) {
				Type [] types;
				try { types = a.GetTypes (); } catch (ReflectionTypeLoadException e) { types = e.Types.Where (t => t != null).ToArray (); }
				foreach (var t in types) {
					if (!typeof (NSObject).IsAssignableFrom (t))
						continue;
					if (t.GetCustomAttribute<RegisterAttribute> (false)?.Name == name)
						return t;
					if (t.Name == name && byName == null)
						byName = t;
				}
			}
			return byName;
		}

		// Creates a registered class as the runtime does for storyboards: through its (IntPtr) constructor.
		internal static object CreateNative (Type type)
		{
			var ctor = type.GetConstructor (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new [] { typeof (IntPtr) }, null);
			if (ctor == null)
				throw new MissingMethodException ("Failed to create a managed instance of " + type.FullName + ": no constructor (IntPtr) found.");
			return ctor.Invoke (new object [] { IntPtr.Zero });
		}

		// Starts the app as the device does: the delegate registered under the name, the Main storyboard's
		// initial controller in a window when it names one, FinishedLaunching, then active.
		public static void Launch (string delegateClassName = "AppDelegate")
		{
			// A device always has a region; a process without one formats as the app's market does.
			if (CultureInfo.CurrentCulture.Name == "")
				CultureInfo.DefaultThreadCurrentCulture = new CultureInfo ("es-MX");
			Run (() => {
				var app = SharedApplication;
				lock (app.windows) app.windows.Clear ();
				app.KeyWindow = null;
				lock (AlertViews) AlertViews.Clear ();
				var type = FindRegistered (delegateClassName)
					?? throw new InvalidOperationException ("No class registered as '" + delegateClassName + "'");
				var appDelegate = (UIApplicationDelegate) Activator.CreateInstance (type, true);
				app.Delegate = appDelegate;
				var initial = UIStoryboard.InitialOfMain ();
				if (initial != null)
					appDelegate.Window = new UIWindow (UIScreen.MainScreen.Bounds) { RootViewController = initial };
				appDelegate.FinishedLaunching (app, null);
				if (app.KeyWindow == null)
					appDelegate.Window?.MakeKeyAndVisible ();
				appDelegate.OnActivated (app);
				Notifications.Post (Notifications.DidBecomeActive);
			});
			Loop.WaitIdle (300);
		}

		// Leaving as the device does: resign active, background, terminate.
		public static void Terminate ()
		{
			Run (() => {
				var app = SharedApplication;
				app.Delegate?.OnResignActivation (app);
				Notifications.Post (Notifications.WillResignActive);
				app.Delegate?.DidEnterBackground (app);
				Notifications.Post (Notifications.DidEnterBackground);
				app.Delegate?.WillTerminate (app);
				Notifications.Post (Notifications.WillTerminate);
			});
			Loop.WaitIdle (300);
		}

		// The program's entry: launch, then one command a line from standard input, printing the screen
		// after each, until "quit" or the end of input. An exception on the UI loop ends the process.
		// Called on the UI loop itself (tests), it only launches.
		public static void Main (string [] args, string principalClassName, string delegateClassName)
		{
			if (Loop.IsUIThread) {
				Launch (delegateClassName ?? "AppDelegate");
				return;
			}
			Loop.CrashOnError = true;
			Launch (delegateClassName ?? "AppDelegate");
			Console.WriteLine (Screen ());
			string line;
			while ((line = Console.ReadLine ()) != null && line.Trim () != "quit") {
				if (line.Trim () == "")
					continue;
				Console.WriteLine ("> " + line);
				Console.WriteLine (Execute (line));
			}
			Terminate ();
		}

		// Runs code on the UI loop and waits for it; its exception comes back to the caller.
		public static void Run (Action action) => Loop.Send (action);

		// Waits until the UI loop has had nothing to do for the given time; returns the screen then.
		public static string Idle (int ms = 300)
		{
			Loop.WaitIdle (ms);
			return Print ();
		}

		static bool appearanceQueued;
		static List<UIViewController> appeared = new List<UIViewController> ();

		// Something on screen changed: on the loop, tell the controllers that came and went.
		internal static void HierarchyChanged ()
		{
			lock (Loop) {
				if (appearanceQueued)
					return;
				appearanceQueued = true;
			}
			Loop.Post (UpdateAppearance);
		}

		static void UpdateAppearance ()
		{
			lock (Loop) appearanceQueued = false;
			var now = VisibleControllers ();
			var gone = appeared.Where (c => !now.Contains (c)).ToList ();
			var come = now.Where (c => !appeared.Contains (c)).ToList ();
			appeared = now;
			foreach (var c in gone) {
				c.ViewWillDisappear (false);
				c.ViewDidDisappear (false);
			}
			foreach (var c in come) {
				c.ViewWillAppear (false);
				c.ViewDidAppear (false);
			}
		}

		// The key window's root and what is presented over it, bottom first.
		internal static List<UIViewController> Layers ()
		{
			var layers = new List<UIViewController> ();
			for (var c = SharedApplication.KeyWindow?.RootViewController; c != null; c = c.PresentedViewController)
				layers.Add (c);
			return layers;
		}

		// The layers that can be seen: the top one, and those under a layer that does not cover them.
		internal static List<UIViewController> VisibleLayers ()
		{
			var layers = Layers ();
			var visible = new List<UIViewController> ();
			for (int i = layers.Count - 1; i >= 0; i--) {
				visible.Insert (0, layers [i]);
				if (!(layers [i] is UIAlertController) && layers [i].ModalPresentationStyle == UIModalPresentationStyle.FullScreen)
					break;
			}
			return visible;
		}

		internal static List<UIViewController> VisibleControllers ()
		{
			var list = new List<UIViewController> ();
			void Collect (UIView v)
			{
				if (v == null || v.Hidden)
					return;
				if (v.OwnerController != null && !list.Contains (v.OwnerController))
					list.Add (v.OwnerController);
				foreach (var s in v.Subviews)
					Collect (s);
			}
			foreach (var layer in VisibleLayers ())
				Collect (layer.View);
			foreach (var v in SharedApplication.KeyWindow?.Subviews ?? new UIView [0])
				Collect (v);
			return list;
		}

		public static class Notifications
		{
			internal const string WillTerminate = "UIApplicationWillTerminateNotification";
			internal const string DidEnterBackground = "UIApplicationDidEnterBackgroundNotification";
			internal const string WillEnterForeground = "UIApplicationWillEnterForegroundNotification";
			internal const string WillResignActive = "UIApplicationWillResignActiveNotification";
			internal const string DidBecomeActive = "UIApplicationDidBecomeActiveNotification";
			internal const string DidReceiveMemoryWarning = "UIApplicationDidReceiveMemoryWarningNotification";

			class Token : NSObject
			{
				public string Name;
				public EventHandler<NSNotificationEventArgs> Handler;
				protected override void Dispose (bool disposing) { lock (tokens) tokens.Remove (this); }
			}
			static readonly List<Token> tokens = new List<Token> ();

			static NSObject Observe (string name, EventHandler<NSNotificationEventArgs> handler)
			{
				var t = new Token { Name = name, Handler = handler };
				lock (tokens) tokens.Add (t);
				return t;
			}

			internal static void Post (string name)
			{
				Token [] matching;
				lock (tokens) matching = tokens.Where (t => t.Name == name).ToArray ();
				var args = new NSNotificationEventArgs (new NSNotification (name, SharedApplication));
				foreach (var t in matching)
					t.Handler (null, args);
			}

			public static NSObject ObserveWillTerminate (EventHandler<NSNotificationEventArgs> handler) => Observe (WillTerminate, handler);
			public static NSObject ObserveDidEnterBackground (EventHandler<NSNotificationEventArgs> handler) => Observe (DidEnterBackground, handler);
			public static NSObject ObserveWillEnterForeground (EventHandler<NSNotificationEventArgs> handler) => Observe (WillEnterForeground, handler);
			public static NSObject ObserveWillResignActive (EventHandler<NSNotificationEventArgs> handler) => Observe (WillResignActive, handler);
			public static NSObject ObserveDidBecomeActive (EventHandler<NSNotificationEventArgs> handler) => Observe (DidBecomeActive, handler);
			public static NSObject ObserveDidReceiveMemoryWarning (EventHandler<NSNotificationEventArgs> handler) => Observe (DidReceiveMemoryWarning, handler);
		}
	}

	public class UIApplicationDelegate : UIResponder
	{
		public UIApplicationDelegate () { }
		protected UIApplicationDelegate (IntPtr handle) : base (handle) { }
		public virtual UIWindow Window { get; set; }
		public virtual bool FinishedLaunching (UIApplication application, NSDictionary launchOptions) => true;
		public virtual void OnActivated (UIApplication application) { }
		public virtual void OnResignActivation (UIApplication application) { }
		public virtual void DidEnterBackground (UIApplication application) { }
		public virtual void WillEnterForeground (UIApplication application) { }
		public virtual void WillTerminate (UIApplication application) { }
	}

	// The one UI thread and its work queue; also the SynchronizationContext that await returns to.
	internal class UILoop : SynchronizationContext
	{
		readonly Queue<(SendOrPostCallback, object)> queue = new Queue<(SendOrPostCallback, object)> ();
		readonly List<string> notes = new List<string> ();
		Thread thread;
		bool busy;
		int timers, operations;
		DateTime last = DateTime.UtcNow;
		internal bool CrashOnError;

		internal bool IsUIThread => Thread.CurrentThread == thread;

		void EnsureStarted ()
		{
			lock (queue) {
				if (thread != null)
					return;
				thread = new Thread (RunLoop) { IsBackground = true, Name = "UI" };
				thread.Start ();
			}
		}

		public override void Post (SendOrPostCallback d, object state)
		{
			EnsureStarted ();
			lock (queue) {
				queue.Enqueue ((d, state));
				Monitor.PulseAll (queue);
			}
		}

		public override void Send (SendOrPostCallback d, object state)
		{
			if (IsUIThread) {
				d (state);
				return;
			}
			Exception error = null;
			using (var done = new ManualResetEventSlim ()) {
				Post (_ => {
					try { d (state); } catch (Exception e) { error = e; } finally { done.Set (); }
				}, null);
				done.Wait ();
			}
			if (error != null)
				ExceptionDispatchInfo.Capture (error).Throw ();
		}

		public override SynchronizationContext CreateCopy () => this;

		// async void methods started on the loop (event handlers) count as work until they finish.
		public override void OperationStarted () => Interlocked.Increment (ref operations);
		public override void OperationCompleted () => Interlocked.Decrement (ref operations);

		public void Post (Action action) => Post (_ => action (), null);
		public void Send (Action action) => Send (_ => action (), null);

		public void After (double seconds, Action action)
		{
			Interlocked.Increment (ref timers);
			Task.Delay (TimeSpan.FromSeconds (seconds)).ContinueWith (_ => {
				Post (action);
				Interlocked.Decrement (ref timers);
			});
		}

		void RunLoop ()
		{
			SetSynchronizationContext (this);
			while (true) {
				(SendOrPostCallback callback, object state) item;
				lock (queue) {
					while (queue.Count == 0)
						Monitor.Wait (queue);
					item = queue.Dequeue ();
					busy = true;
				}
				try {
					item.callback (item.state);
				} catch (Exception e) when (!CrashOnError) {
					Console.Error.WriteLine ("Unhandled exception on the UI loop: " + e);
					Note ("! " + e.GetType ().Name + ": " + e.Message);
				} finally {
					lock (queue) {
						busy = false;
						last = DateTime.UtcNow;
					}
				}
			}
		}

		public void WaitIdle (int ms)
		{
			EnsureStarted ();
			if (IsUIThread)
				return;
			var give = DateTime.UtcNow.AddSeconds (30);
			while (DateTime.UtcNow < give) {
				lock (queue)
					if (queue.Count == 0 && !busy && timers == 0 && operations <= 0 && (DateTime.UtcNow - last).TotalMilliseconds >= ms)
						return;
				Thread.Sleep (10);
			}
		}

		// Things the screen shows once (links opened, errors), then forgets.
		internal void Note (string text) { lock (notes) notes.Add (text); }
		internal List<string> TakeNotes () { lock (notes) { var n = notes.ToList (); notes.Clear (); return n; } }
	}

	public class UIScreen : NSObject
	{
		public static UIScreen MainScreen { get; } = new UIScreen ();
		public CGRect Bounds => new CGRect (0, 0, 1024, 768);
		public nfloat Scale => 2;
	}

	public enum UIDeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }
	public enum UIDeviceBatteryState { Unknown, Unplugged, Charging, Full }

	// The machine this runs on, seen as an iPad held in landscape.
	public class UIDevice : NSObject
	{
		public static UIDevice CurrentDevice { get; } = new UIDevice ();
		public string Name => Environment.MachineName;
		public string Model => "iPad";
		public string SystemVersion => "9.3";
		public UIDeviceOrientation Orientation => UIDeviceOrientation.LandscapeLeft;
		public bool BatteryMonitoringEnabled { get; set; }

		// No battery to read here: unknown, as the device reports it when it cannot tell.
		public float BatteryLevel => -1f;
		public UIDeviceBatteryState BatteryState => UIDeviceBatteryState.Unknown;
	}
}
