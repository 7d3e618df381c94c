// Stand-in for the iOS binding surface (UIKit storyboards and segues), written from the project's
// calls. Reads NAME.storyboard (Xcode storyboard XML) from the app's folder: scenes, their views,
// outlets, actions and segues; every instantiation builds a new controller.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Foundation;

namespace UIKit
{
	public class UIStoryboardSegue : NSObject
	{
		public UIStoryboardSegue (string identifier, UIViewController source, UIViewController destination)
		{
			Identifier = identifier;
			SourceViewController = source;
			DestinationViewController = destination;
		}

		public string Identifier { get; }
		public UIViewController SourceViewController { get; }
		public UIViewController DestinationViewController { get; }
		internal string Kind;

		public virtual void Perform ()
		{
			var source = SourceViewController;
			var destination = DestinationViewController;
			var nav = source as UINavigationController ?? source.NavigationController;
			if ((Kind == "show" || Kind == "push") && nav != null) {
				nav.PushViewController (destination, true);
				return;
			}
			if (Kind == "popoverPresentation")
				destination.ModalPresentationStyle = UIModalPresentationStyle.Popover;
			source.PresentViewController (destination, true, null);
		}
	}

	public class UIStoryboard : NSObject
	{
		static readonly string [] controllerTags = { "viewController", "tableViewController", "navigationController", "tabBarController" };
		readonly XDocument document;

		UIStoryboard (XDocument document) { this.document = document; }

		public static UIStoryboard FromName (string name, NSBundle storyboardBundleOrNil)
		{
			// UIKit loads the compiled storyboard that the build places in the app bundle; this
			// reads the storyboard's XML source from the bundle folder instead.
			var path = Path.Combine ((storyboardBundleOrNil ?? NSBundle.MainBundle).BundlePath, name + ".storyboard");
			if (!File.Exists (path))
				throw new InvalidOperationException ("Could not find a storyboard named '" + name + "' in bundle " + Path.GetDirectoryName (path));
			return new UIStoryboard (XDocument.Load (path));
		}

		// The Main storyboard's initial controller, as the device loads it before launching; null when none.
		internal static UIViewController InitialOfMain ()
		{
			var path = Path.Combine (NSBundle.MainBundle.BundlePath, "Main.storyboard");
			return File.Exists (path) ? FromName ("Main", null).InstantiateInitialViewController () : null;
		}

		IEnumerable<XElement> Controllers => document.Descendants ().Where (e => controllerTags.Contains (e.Name.LocalName));

		public UIViewController InstantiateInitialViewController ()
		{
			var id = (string) document.Root.Attribute ("initialViewController");
			return id == null ? null : Instantiate (Controllers.First (e => (string) e.Attribute ("id") == id));
		}

		public UIViewController InstantiateViewController (string identifier)
		{
			var element = Controllers.FirstOrDefault (e => (string) e.Attribute ("storyboardIdentifier") == identifier)
				?? throw new InvalidOperationException ("Storyboard doesn't contain a view controller with identifier '" + identifier + "'");
			return Instantiate (element);
		}

		static T Create<T> (XElement element, Func<T> plain) where T : class
		{
			var name = (string) element.Attribute ("customClass");
			if (name == null)
				return plain ();
			var type = UIApplication.FindRegistered (name);
			if (type == null || !typeof (T).IsAssignableFrom (type)) {
				Console.Error.WriteLine ("Unknown class " + name + " in Interface Builder file.");
				return plain ();
			}
			return (T) UIApplication.CreateNative (type);
		}

		static bool Yes (XElement e, string attribute) => (string) e.Attribute (attribute) == "YES";

		UIViewController Instantiate (XElement element)
		{
			UIViewController vc;
			switch (element.Name.LocalName) {
			case "tableViewController": vc = Create (element, () => new UITableViewController ()); break;
			case "navigationController": vc = Create (element, () => new UINavigationController ()); break;
			case "tabBarController": vc = Create (element, () => new UITabBarController ()); break;
			default: vc = Create (element, () => new UIViewController ()); break;
			}
			vc.Storyboard = this;
			if (element.Attribute ("title") != null)
				vc.Title = (string) element.Attribute ("title");

			var ids = new Dictionary<string, object> { [(string) element.Attribute ("id") ?? ""] = vc };
			var connect = new List<Action> ();
			var viewElement = element.Elements ().FirstOrDefault (e => (string) e.Attribute ("key") == "view");
			if (viewElement != null)
				vc.SetLoadedView (BuildView (viewElement, ids, connect, vc));
			foreach (var e in element.Elements ()) {
				switch ((string) e.Attribute ("key")) {
				case "tabBarItem":
					vc.TabBarItem.Title = (string) e.Attribute ("title");
					break;
				}
			}
			Connect (element, vc, ids, connect, vc);

			var tabs = new List<UIViewController> ();
			foreach (var segue in Connections (element, "segue").Where (s => (string) s.Attribute ("kind") == "relationship")) {
				var child = Instantiate (ById ((string) segue.Attribute ("destination")));
				switch ((string) segue.Attribute ("relationship")) {
				case "rootViewController": (vc as UINavigationController)?.PushViewController (child, false); break;
				default: tabs.Add (child); break;
				}
			}
			if (vc is UITabBarController tab && tabs.Count > 0)
				tab.ViewControllers = tabs.ToArray ();
			foreach (var c in connect)
				c ();
			return vc;
		}

		XElement ById (string id) => Controllers.FirstOrDefault (e => (string) e.Attribute ("id") == id)
			?? throw new InvalidOperationException ("Storyboard has no scene with id '" + id + "'");

		static IEnumerable<XElement> Connections (XElement element, string kind) => element.Elements ("connections").Elements (kind);

		UIView BuildView (XElement e, Dictionary<string, object> ids, List<Action> connect, UIViewController owner)
		{
			UIView view;
			switch (e.Name.LocalName) {
			case "label": view = Create (e, () => new UILabel ()); ((UILabel) view).Text = (string) e.Attribute ("text"); break;
			case "button":
				var button = Create (e, () => new UIButton ());
				foreach (var state in e.Elements ("state"))
					if ((string) state.Attribute ("key") == "normal")
						button.SetTitle ((string) state.Attribute ("title"), UIControlState.Normal);
				if (e.Attribute ("title") != null)
					button.SetTitle ((string) e.Attribute ("title"), UIControlState.Normal);
				view = button;
				break;
			case "textField":
				var field = Create (e, () => new UITextField ());
				field.Text = (string) e.Attribute ("text");
				field.Placeholder = (string) e.Attribute ("placeholder");
				field.SecureTextEntry = Yes (e, "secureTextEntry");
				view = field;
				break;
			case "searchBar": view = Create (e, () => new UISearchBar ()); ((UISearchBar) view).Placeholder = (string) e.Attribute ("placeholder"); break;
			case "scrollView": view = Create (e, () => new UIScrollView ()); break;
			case "imageView": view = Create (e, () => new UIImageView ()); ((UIImageView) view).Image = e.Attribute ("image") == null ? null : UIImage.FromBundle ((string) e.Attribute ("image")); break;
			case "segmentedControl":
				var segmented = Create (e, () => new UISegmentedControl ());
				foreach (var segment in e.Elements ("segments").Elements ("segment"))
					segmented.InsertSegment ((string) segment.Attribute ("title"), segmented.NumberOfSegments, false);
				segmented.SelectedSegment = (int?) e.Attribute ("selectedSegmentIndex") ?? -1;
				view = segmented;
				break;
			case "tableView":
				var table = Create (e, () => new UITableView ());
				foreach (var prototype in e.Elements ("prototypes").Elements ("tableViewCell")) {
					var p = prototype;
					table.RegisterPrototype ((string) p.Attribute ("reuseIdentifier") ?? "", () => BuildCell (p, ids, owner));
				}
				view = table;
				break;
			case "tableViewCell": view = Create (e, () => new UITableViewCell ()); break;
			default: view = Create (e, () => new UIView ()); break;
			}
			ids [(string) e.Attribute ("id") ?? ""] = view;
			view.Hidden = Yes (e, "hidden");
			var parent = view is UITableViewCell cell ? cell.ContentView : view;
			foreach (var child in e.Elements ("subviews").Elements ())
				parent.AddSubview (BuildView (child, ids, connect, owner));
			Connect (e, view, ids, connect, owner);
			return view;
		}

		// A fresh cell from a prototype: its own views and outlets; actions may reach the scene's objects.
		UITableViewCell BuildCell (XElement prototype, Dictionary<string, object> sceneIds, UIViewController owner)
		{
			var ids = new Dictionary<string, object> (sceneIds);
			var connect = new List<Action> ();
			var cell = (UITableViewCell) BuildView (prototype, ids, connect, owner);
			cell.ReuseIdentifier = (string) prototype.Attribute ("reuseIdentifier");
			foreach (var c in connect)
				c ();
			return cell;
		}

		// Outlets, actions and segues of one object, applied once the whole scene exists.
		void Connect (XElement e, object source, Dictionary<string, object> ids, List<Action> connect, UIViewController owner)
		{
			foreach (var outlet in Connections (e, "outlet")) {
				var property = (string) outlet.Attribute ("property");
				var destination = (string) outlet.Attribute ("destination");
				connect.Add (() => SetOutlet (source, property, ids.TryGetValue (destination, out var value) ? value : null));
			}
			foreach (var action in Connections (e, "action")) {
				var selector = (string) action.Attribute ("selector");
				var destination = (string) action.Attribute ("destination");
				var eventType = (string) action.Attribute ("eventType") ?? "touchUpInside";
				connect.Add (() => {
					var target = ids.TryGetValue (destination, out var t) ? t as NSObject : owner;
					EventHandler handler = (sender, args) => Send (target, selector, sender);
					// Only controls get actions here. Event types other than valueChanged and
					// editingChanged all become TouchUpInside, while UIKit honors every control
					// event and also wires actions of bar button items and gesture recognizers.
					if (source is UIControl control)
						control.AddTarget (handler, eventType == "valueChanged" ? UIControlEvent.ValueChanged
							: eventType == "editingChanged" ? UIControlEvent.EditingChanged : UIControlEvent.TouchUpInside);
				});
			}
			foreach (var segue in Connections (e, "segue").Where (s => (string) s.Attribute ("kind") != "relationship")) {
				var identifier = (string) segue.Attribute ("identifier");
				var kind = (string) segue.Attribute ("kind");
				var destination = (string) segue.Attribute ("destination");
				// Here segues fire only from controls, on TouchUpInside; UIKit also triggers them
				// from table cells and bar button items.
				if (source is UIControl control)
					control.TouchUpInside += (s, a) => PerformSegue (owner, identifier, kind, destination, control);
			}
		}

		void PerformSegue (UIViewController source, string identifier, string kind, string destination, NSObject sender)
		{
			// ShouldPerformSegue is not asked first, unlike UIKit, which lets the source cancel a
			// triggered segue.
			var segue = new UIStoryboardSegue (identifier, source, Instantiate (ById (destination))) { Kind = kind };
			source.PrepareForSegue (segue, sender);
			segue.Perform ();
		}

		static void Send (NSObject target, string selector, object sender)
		{
			var method = NSObject.FindSelector (target.GetType (), selector)
				?? throw new InvalidOperationException ("-[" + target.GetType ().Name + " " + selector + "]: unrecognized selector sent to instance");
			try {
				method.Invoke (target, method.GetParameters ().Length == 0 ? null : new [] { sender });
			} catch (TargetInvocationException e) {
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture (e.InnerException).Throw ();
			}
		}

		static void SetOutlet (object target, string name, object value)
		{
			const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			for (var t = target.GetType (); t != null; t = t.BaseType) {
				var p = t.GetProperty (name, all | BindingFlags.DeclaredOnly);
				if (p != null && p.CanWrite) {
					p.SetValue (target, value);
					if (value is UIView v)
						v.Name = name;
					return;
				}
			}
			// UIKit raises an NSUnknownKeyException for an undefined key; this throws
			// InvalidOperationException with the same message.
			throw new InvalidOperationException ("[<" + target.GetType ().Name + "> setValue:forUndefinedKey:]: this class is not key value coding-compliant for the key " + name + ".");
		}
	}
}
