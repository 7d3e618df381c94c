// Stand-in for the iOS binding surface: the device's display and touch as text. Prints the visible
// screen (top controller, window overlays, alerts) and carries out one typed command at a time.
// Holds no app logic.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace UIKit
{
	public partial class UIApplication
	{
		// The screen as text, once the UI loop is idle.
		public static string Screen () => Idle ();

		static string Print ()
		{
			var lines = new List<string> ();
			Run (() => {
				var layers = Layers ();
				var top = layers.LastOrDefault (c => !(c is UIAlertController));
				if (top == null)
					lines.Add ("(nothing on screen)");
				else
					UIView.Describe (top.View, lines);
				foreach (var v in SharedApplication.KeyWindow?.Subviews ?? new UIView [0])
					UIView.Describe (v, lines);
				foreach (var alert in layers.OfType<UIAlertController> ())
					alert.DescribeAlert (lines);
				lock (AlertViews)
					foreach (var alert in AlertViews)
						alert.DescribeAlert (lines);
				lines.AddRange (Loop.TakeNotes ());
			});
			return string.Join (Environment.NewLine, lines);
		}

		// Carries out one command as typed, then returns the screen.
		public static string Execute (string commandLine)
		{
			var line = commandLine.Trim ();
			var space = line.IndexOf (' ');
			var verb = space < 0 ? line : line.Substring (0, space);
			var arg = space < 0 ? "" : line.Substring (space + 1).Trim ();
			if (verb == "wait") {
				Thread.Sleep (TimeSpan.FromSeconds (double.Parse (arg, System.Globalization.CultureInfo.InvariantCulture)));
			} else if (verb == "quit") {
				Terminate ();
			} else {
				try {
					Run (() => {
						if (verb != "alert" && (AlertViews.Count > 0 || Layers ().Any (c => c is UIAlertController)))
							Loop.Note ("? an alert is open: answer it first (alert TITLE)");
						else if (!BuiltIn (verb, arg) && !Offer (verb, arg))
							Loop.Note ("? nothing on screen answers: " + line);
					});
				} catch (Exception e) when (!Loop.CrashOnError) {
					Console.Error.WriteLine ("Unhandled exception on the UI loop: " + e);
					Loop.Note ("! " + e.GetType ().Name + ": " + e.Message);
				}
			}
			return Screen ();
		}

		// The views a finger can reach, front first: window overlays, then the top controller's views.
		static List<UIView> ReachableViews ()
		{
			var list = new List<UIView> ();
			void Collect (UIView v)
			{
				// This stub skips only hidden views and views with alpha at or below zero, whereas
				// UIKit hit-testing also skips views with user interaction disabled or with alpha
				// below 0.01.
				if (v == null || v.Hidden || v.Alpha <= 0)
					return;
				list.Add (v);
				foreach (var s in v.Subviews)
					Collect (s);
			}
			foreach (var v in (SharedApplication.KeyWindow?.Subviews ?? new UIView [0]).Reverse ())
				Collect (v);
			Collect (Layers ().LastOrDefault (c => !(c is UIAlertController))?.View);
			return list;
		}

		static bool Offer (string verb, string arg)
		{
			foreach (var v in (SharedApplication.KeyWindow?.Subviews ?? new UIView [0]).Reverse ())
				if (!v.Hidden && v.HandleCommand (verb, arg))
					return true;
			var top = Layers ().LastOrDefault (c => !(c is UIAlertController));
			return top != null && top.View.HandleCommand (verb, arg);
		}

		// Controllers whose bar items are on screen: the top of a navigation controller showing its bar.
		static IEnumerable<UIViewController> BarControllers ()
			=> VisibleControllers ().OfType<UINavigationController> ().Where (n => !n.NavigationBar.Hidden && n.TopViewController != null).Select (n => n.TopViewController);

		static bool Same (string a, string b) => a != null && string.Equals (a.Trim (), b, StringComparison.OrdinalIgnoreCase);

		static bool BuiltIn (string verb, string arg)
		{
			var views = ReachableViews ();
			switch (verb) {
			case "tap": {
				var button = views.OfType<UIButton> ().FirstOrDefault (b => b.Name == arg)
					?? views.OfType<UIButton> ().FirstOrDefault (b => Same (b.TitleLabel.Text ?? b.CurrentTitle, arg));
				if (button != null) {
					if (button.Enabled)
						button.SendActionForControlEvents (UIControlEvent.TouchUpInside);
					return true;
				}
				var item = BarControllers ().SelectMany (c => c.NavigationItem.Items).FirstOrDefault (i => Same (i.Caption, arg));
				if (item != null) {
					if (item.Enabled)
						item.Tap ();
					return true;
				}
				return false;
			}
			case "type": {
				var space = arg.IndexOf (' ');
				var name = space < 0 ? arg : arg.Substring (0, space);
				var text = space < 0 ? "" : arg.Substring (space + 1);
				var target = views.FirstOrDefault (v => v.Name == name);
				switch (target) {
				case UITextField f: f.Type (text); return true;
				case UISearchBar s: s.Type (text); return true;
				default: return false;
				}
			}
			case "row":
			case "accessory": {
				var words = arg.Split (new [] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				var tables = views.OfType<UITableView> ().Where (t => t.Source != null);
				var table = words.Length == 2 ? tables.FirstOrDefault (t => t.Name == words [0]) : tables.FirstOrDefault ();
				return table != null && int.TryParse (words.LastOrDefault (), out var n) && table.TapRow (n, verb == "accessory");
			}
			case "tab": {
				var bar = views.OfType<UITabBar> ().FirstOrDefault ();
				if (bar == null || !int.TryParse (arg, out var n) || n < 0 || n >= bar.Owner.ViewControllers.Length)
					return false;
				bar.Owner.SelectedIndex = n;
				return true;
			}
			case "alert": {
				var alert = AlertViews.LastOrDefault ();
				if (alert != null)
					return alert.Choose (arg);
				var controller = Layers ().OfType<UIAlertController> ().LastOrDefault ();
				return controller != null && controller.Choose (arg);
			}
			case "edit": {
				var owner = BarControllers ().LastOrDefault (c => c.NavigationItem.Items.Contains (c.EditButtonItem));
				owner?.EditButtonItem.Tap ();
				return owner != null;
			}
			case "back": {
				var nav = VisibleControllers ().OfType<UINavigationController> ().LastOrDefault (n => n.ViewControllers.Length > 1 && !n.NavigationBar.Hidden);
				nav?.PopViewController (true);
				return nav != null;
			}
			}
			return false;
		}
	}
}
