// Stand-in for the toast and message box library the app imports as namespace XamDialogs,
// written from the app's calls
// (CasoEditViewController: XamToastView.MakeToast/Hide/OnDismissClick, XamMessageBox).
// Both are overlay views added to the key window; on the console screen a toast prints its text
// (and `toast` taps it) and a message box prints title, message and buttons (`tap TITLE` closes it).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Foundation;
using UIKit;

namespace XamDialogs
{
	public enum XamToastPosition { Top, Center, Bottom }

	public class XamToastStyle
	{
		public double Duration { get; set; } = 3;
		public bool IsDismissible { get; set; } = true;
		public UIColor BackgroundColor { get; set; }
		public UIColor TextColor { get; set; }
	}

	/// <summary>
	/// One toast at a time. It goes away by itself after its Duration; Hide takes a dismissible
	/// toast away at once and lets a non-dismissible one finish its Duration.
	/// </summary>
	public class XamToastView : UIView
	{
		static XamToastView current;

		public static event EventHandler OnDismissClick;

		readonly string text;
		readonly XamToastStyle style;
		readonly XamToastPosition position;

		XamToastView (string text, XamToastPosition position, XamToastStyle style)
		{
			this.text = text;
			this.position = position;
			this.style = style ?? new XamToastStyle ();
		}

		public static void MakeToast (string text, XamToastPosition position, XamToastStyle style)
		{
			current?.RemoveFromSuperview ();
			current = new XamToastView (text, position, style);
			UIApplication.SharedApplication.KeyWindow?.AddSubview (current);
			var toast = current;
			// Not a loop timer: the screen is printed while the toast is still up.
			Task.Delay (TimeSpan.FromSeconds (toast.style.Duration)).ContinueWith (_ => UIApplication.Loop.Post (toast.Close));
		}

		public static void Hide ()
		{
			if (current != null && current.style.IsDismissible)
				current.Close ();
		}

		void Close ()
		{
			RemoveFromSuperview ();
			if (current == this)
				current = null;
		}

		public override void DescribeTo (List<string> lines) => lines.Add ("[toast " + position + "] " + text);

		public override bool HandleCommand (string verb, string arg)
		{
			if (verb != "toast")
				return false;
			if (style.IsDismissible)
				OnDismissClick?.Invoke (this, EventArgs.Empty);
			return true;
		}
	}

	public class XamMessageBox : UIView
	{
		readonly List<string> buttons = new List<string> ();

		public string Title { get; set; }
		public string Message { get; set; }
		public UIColor AccessoryViewBackgroundColor { get; set; }
		public NSTextAlignment MessageTextAlignment { get; set; }
		public UIFont MessageTextFont { get; set; }
		public UIColor MessageTextColor { get; set; }

		public void AddButton (string title) => buttons.Add (title);

		public void Show () => UIApplication.SharedApplication.KeyWindow?.AddSubview (this);

		public override void DescribeTo (List<string> lines)
		{
			lines.Add ("[message] " + Title);
			lines.Add ("  " + Message);
			lines.Add ("  buttons: " + string.Join (" | ", buttons));
		}

		public override bool HandleCommand (string verb, string arg)
		{
			if ((verb != "tap" && verb != "alert") || !buttons.Exists (b => string.Equals (b, arg?.Trim (), StringComparison.OrdinalIgnoreCase)))
				return false;
			RemoveFromSuperview ();
			return true;
		}
	}
}

namespace XamDialogs.iOS
{
	// Present only so that the app's `using XamDialogs.iOS;` finds the namespace.
	internal static class NamespacePlaceholder { }
}

namespace XamDialogs.iOS.Enums
{
	// Present only so that the app's `using XamDialogs.iOS.Enums;` finds the namespace.
	internal static class NamespacePlaceholder { }
}
