// Stand-in for the iOS binding surface (Foundation: NSObject, key-value observing, binding attributes),
// written from the project's calls. Headless: no Objective-C runtime behind it.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Foundation
{
	[AttributeUsage (AttributeTargets.Class)]
	public class RegisterAttribute : Attribute
	{
		public RegisterAttribute () { }
		public RegisterAttribute (string name) { Name = name; }
		public RegisterAttribute (string name, bool isWrapper) { Name = name; IsWrapper = isWrapper; }
		public string Name { get; set; }
		public bool IsWrapper { get; set; }
	}

	[AttributeUsage (AttributeTargets.Property | AttributeTargets.Field)]
	public class OutletAttribute : Attribute
	{
		public OutletAttribute () { }
		public OutletAttribute (string name) { Name = name; }
		public string Name { get; set; }
	}

	[AttributeUsage (AttributeTargets.Method)]
	public class ActionAttribute : Attribute
	{
		public ActionAttribute () { }
		public ActionAttribute (string selector) { Selector = selector; }
		public string Selector { get; set; }
	}

	[AttributeUsage (AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Constructor)]
	public class ExportAttribute : Attribute
	{
		public ExportAttribute () { }
		public ExportAttribute (string selector) { Selector = selector; }
		public string Selector { get; set; }
	}

	[AttributeUsage (AttributeTargets.Property)]
	public class ConnectAttribute : Attribute
	{
		public ConnectAttribute () { }
		public ConnectAttribute (string name) { Name = name; }
		public string Name { get; set; }
	}

	[Flags]
	public enum NSKeyValueObservingOptions : ulong { New = 1, Old = 2, OldNew = 3, Initial = 4, Prior = 8 }

	public class NSObservedChange
	{
		public NSObservedChange (object oldValue, object newValue) { OldValue = oldValue; NewValue = newValue; }
		public object OldValue { get; }
		public object NewValue { get; }
	}

	public class NSObject : IDisposable
	{
		public NSObject () { }
		protected NSObject (IntPtr handle) { Handle = handle; }
		public IntPtr Handle { get; protected set; }

		class Observation : IDisposable
		{
			public NSObject Owner; public string Key; public NSKeyValueObservingOptions Options;
			public Action<NSObservedChange> Callback; public object Old;
			public void Dispose () { lock (Owner.observations) Owner.observations.Remove (this); }
		}
		readonly List<Observation> observations = new List<Observation> ();

		// Key-value observing: the callback runs when a property watched under its key changes.
		public IDisposable AddObserver (string key, NSKeyValueObservingOptions options, Action<NSObservedChange> observer)
		{
			var o = new Observation { Owner = this, Key = key, Options = options, Callback = observer };
			lock (observations) observations.Add (o);
			// Only Initial, New and Old take effect in this stub. Prior is ignored, whereas iOS
			// also sends a notification before the change.
			if ((options & NSKeyValueObservingOptions.Initial) != 0)
				observer (new NSObservedChange (null, ValueForKey (key)));
			return o;
		}

		public IDisposable AddObserver (NSString key, NSKeyValueObservingOptions options, Action<NSObservedChange> observer)
		{
			return AddObserver (key.ToString (), options, observer);
		}

		Observation [] Watching (string key)
		{
			lock (observations) return observations.FindAll (o => o.Key == key).ToArray ();
		}

		public void WillChangeValue (string key)
		{
			foreach (var o in Watching (key))
				o.Old = ValueForKey (key);
		}

		public void DidChangeValue (string key)
		{
			foreach (var o in Watching (key)) {
				var value = ValueForKey (key);
				// This stub skips the callback when the value did not change and is not a
				// collection. iOS KVO notifies on every DidChangeValue, whatever the value.
				if (Equals (value, o.Old) && !(value is System.Collections.IEnumerable))
					continue;
				o.Callback (new NSObservedChange ((o.Options & NSKeyValueObservingOptions.Old) != 0 ? o.Old : null, value));
			}
		}

		// Reads a property by its Objective-C key: an [Export]ed name, or the C# name with a capital first letter.
		public object ValueForKey (string key)
		{
			// An unknown key gives null in this stub, where iOS raises an undefined-key exception.
			var p = FindProperty (GetType (), key);
			return p?.GetValue (this);
		}

		static PropertyInfo FindProperty (Type type, string key)
		{
			const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			for (var t = type; t != null; t = t.BaseType)
				foreach (var p in t.GetProperties (all | BindingFlags.DeclaredOnly))
					if (p.GetCustomAttribute<ExportAttribute> ()?.Selector == key
					    || string.Equals (p.Name, key, StringComparison.OrdinalIgnoreCase))
						return p;
			return null;
		}

		// Finds the method answering an Objective-C selector: one marked [Export]/[Action] with it.
		internal static MethodInfo FindSelector (Type type, string selector)
		{
			const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			for (var t = type; t != null; t = t.BaseType)
				foreach (var m in t.GetMethods (all | BindingFlags.DeclaredOnly))
					if (m.GetCustomAttribute<ExportAttribute> ()?.Selector == selector
					    || m.GetCustomAttribute<ActionAttribute> ()?.Selector == selector)
						return m;
			for (var t = type; t != null; t = t.BaseType)
				foreach (var p in t.GetProperties (all | BindingFlags.DeclaredOnly))
					if (p.GetCustomAttribute<ExportAttribute> ()?.Selector == selector)
						return p.GetMethod;
			return null;
		}

		public virtual bool RespondsToSelector (ObjCRuntime.Selector sel)
		{
			return sel != null && FindSelector (GetType (), sel.Name) != null;
		}

		internal object PerformSelector (string selector, object arg)
		{
			var m = FindSelector (GetType (), selector);
			if (m == null)
				return null;
			try {
				return m.Invoke (this, m.GetParameters ().Length == 0 ? null : new [] { arg });
			} catch (TargetInvocationException e) {
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture (e.InnerException).Throw ();
				return null;
			}
		}

		public void InvokeOnMainThread (Action action) { UIKit.UIApplication.Loop.Send (action); }
		public void BeginInvokeOnMainThread (Action action) { UIKit.UIApplication.Loop.Post (action); }

		public void Dispose ()
		{
			Dispose (true);
			GC.SuppressFinalize (this);
		}

		/// <summary>
		/// This stub has no native object behind it, so disposing releases nothing.
		/// </summary>
		protected virtual void Dispose (bool disposing) { }
	}
}
