// Stand-in for the iOS binding surface (UIKit views and controls), written from the project's calls.
// Headless: views keep their properties and subviews, controls raise their events, and each view
// describes itself as text lines for the console screen (DescribeTo) and may answer typed commands
// (HandleCommand).
using System;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace UIKit
{
	public class UIResponder : NSObject
	{
		public UIResponder () { }
		protected UIResponder (IntPtr handle) : base (handle) { }
		public virtual void TouchesBegan (NSSet touches, UIEvent evt) { }
	}

	public class UIEvent : NSObject { }

	public class UITouch : NSObject
	{
		public UITouch (UIView view) { View = view; }
		public UIView View { get; }
	}

	public class UIView : UIResponder
	{
		readonly List<UIView> subviews = new List<UIView> ();
		CGRect frame;

		public UIView () { }
		public UIView (CGRect frame) { this.frame = frame; }
		protected UIView (IntPtr handle) : base (handle) { }

		// The name of the outlet the storyboard set this view to: commands find views by it.
		public string Name { get; set; }
		// The controller whose root view this is.
		internal UIViewController OwnerController;

		public virtual CGRect Frame { get => frame; set => frame = value; }
		/// <summary>
		/// The bounds origin is always zero here, and setting Bounds keeps the frame's origin
		/// fixed; in UIKit the bounds origin can be nonzero, and a new bounds size keeps the view's
		/// center in place.
		/// </summary>
		public virtual CGRect Bounds { get => new CGRect (CGPoint.Empty, frame.Size); set => frame = new CGRect (frame.Location, value.Size); }
		public virtual UIColor BackgroundColor { get; set; }
		public CoreAnimation.CALayer Layer { get; } = new CoreAnimation.CALayer ();
		public nfloat Alpha { get; set; } = 1;
		public bool Hidden { get; set; }
		public UIViewAutoresizing AutoresizingMask { get; set; }
		public UIView Superview { get; private set; }
		public UIView [] Subviews { get { lock (subviews) return subviews.ToArray (); } }

		public virtual void AddSubview (UIView view)
		{
			if (view == null)
				return;
			view.RemoveFromSuperview ();
			lock (subviews) subviews.Add (view);
			view.Superview = this;
			UIApplication.HierarchyChanged ();
		}

		public void Add (UIView view) => AddSubview (view);

		public void InsertSubview (UIView view, nint index)
		{
			view.RemoveFromSuperview ();
			lock (subviews) subviews.Insert (Math.Min ((int) index, subviews.Count), view);
			view.Superview = this;
			UIApplication.HierarchyChanged ();
		}

		[Export ("removeFromSuperview")]
		public void RemoveFromSuperview ()
		{
			var parent = Superview;
			if (parent == null)
				return;
			lock (parent.subviews) parent.subviews.Remove (this);
			Superview = null;
			UIApplication.HierarchyChanged ();
		}

		/// <summary>
		/// Always answers true and ends no editing, since nothing holds first responder here; in
		/// UIKit this makes the first responder in the view's hierarchy resign, and the result
		/// tells whether it did.
		/// </summary>
		public bool EndEditing (bool force) => true;
		/// <summary>
		/// Does nothing here; in UIKit this marks the view to be redrawn.
		/// </summary>
		public virtual void SetNeedsDisplay () { }
		public virtual void LayoutSubviews () { }

		// Animations are not played: the new values apply at once, and the stop selector runs after the duration.
		static double animationDuration;
		static NSObject animationDelegate;
		static Selector animationStop;
		public static void BeginAnimations (string animationId) { animationDuration = 0.2; animationDelegate = null; animationStop = null; }
		public static void SetAnimationDuration (double duration) => animationDuration = duration;
		public static void SetAnimationDelegate (NSObject animationDelegate) => UIView.animationDelegate = animationDelegate;
		public static void SetAnimationDidStopSelector (Selector selector) => animationStop = selector;
		public static void CommitAnimations ()
		{
			var target = animationDelegate;
			var stop = animationStop;
			if (target != null && stop != null)
				UIApplication.Loop.After (animationDuration, () => target.PerformSelector (stop.Name, null));
		}

		// Adds lines describing this view's own content, then its visible subviews.
		public virtual void DescribeTo (List<string> lines)
		{
			foreach (var v in Subviews)
				Describe (v, lines);
		}

		// Offers a typed command to this view; the default offers it to the visible subviews.
		public virtual bool HandleCommand (string verb, string arg)
		{
			foreach (var v in Subviews.Reverse ())
				if (!v.Hidden && v.HandleCommand (verb, arg))
					return true;
			return false;
		}

		// Describes a view unless it is hidden, with a heading when it is a controller's root view.
		public static void Describe (UIView view, List<string> lines)
		{
			if (view == null || view.Hidden || view.Alpha <= 0)
				return;
			var c = view.OwnerController;
			var title = c?.Title ?? c?.NavigationItem.Title;
			if (c != null && !(c is UINavigationController || c is UITabBarController))
				lines.Add ("== " + c.GetType ().Name + (string.IsNullOrEmpty (title) ? "" : ": " + title));
			view.DescribeTo (lines);
		}

		internal string NameMark => Name == null ? "" : " (" + Name + ")";
	}

	public class UIControl : UIView
	{
		public UIControl () { }
		public UIControl (CGRect frame) : base (frame) { }
		protected UIControl (IntPtr handle) : base (handle) { }
		public bool Enabled { get; set; } = true;
		public bool Selected { get; set; }
		public event EventHandler TouchUpInside;
		public event EventHandler ValueChanged;
		public event EventHandler EditingChanged;

		/// <summary>
		/// Events other than these three flags are dropped without notice, while UIKit registers
		/// the handler for any control event.
		/// </summary>
		public void AddTarget (EventHandler handler, UIControlEvent events)
		{
			if ((events & UIControlEvent.TouchUpInside) != 0) TouchUpInside += handler;
			if ((events & UIControlEvent.ValueChanged) != 0) ValueChanged += handler;
			if ((events & UIControlEvent.EditingChanged) != 0) EditingChanged += handler;
		}

		public virtual void SendActionForControlEvents (UIControlEvent events)
		{
			if ((events & UIControlEvent.TouchUpInside) != 0) TouchUpInside?.Invoke (this, EventArgs.Empty);
			if ((events & UIControlEvent.ValueChanged) != 0) ValueChanged?.Invoke (this, EventArgs.Empty);
			if ((events & UIControlEvent.EditingChanged) != 0) EditingChanged?.Invoke (this, EventArgs.Empty);
		}
	}

	public class UILabel : UIView
	{
		public UILabel () { }
		public UILabel (CGRect frame) : base (frame) { }
		protected UILabel (IntPtr handle) : base (handle) { }
		public virtual string Text { get; set; }
		public UIColor TextColor { get; set; }
		public UIFont Font { get; set; }
		public UITextAlignment TextAlignment { get; set; }
		public nint Lines { get; set; } = 1;
		public bool AdjustsFontSizeToFitWidth { get; set; }

		public override void DescribeTo (List<string> lines)
		{
			if (!string.IsNullOrEmpty (Text))
				lines.Add (Text + UIColor.Mark (TextColor));
			base.DescribeTo (lines);
		}
	}

	public class UIButton : UIControl
	{
		readonly Dictionary<UIControlState, string> titles = new Dictionary<UIControlState, string> ();
		readonly Dictionary<UIControlState, UIImage> images = new Dictionary<UIControlState, UIImage> ();
		UILabel titleLabel;

		public UIButton () { }
		public UIButton (CGRect frame) : base (frame) { }
		public UIButton (UIButtonType type) { ButtonType = type; }
		protected UIButton (IntPtr handle) : base (handle) { }

		public UIButtonType ButtonType { get; }
		public UILabel TitleLabel => titleLabel ?? (titleLabel = new UILabel { Text = CurrentTitle });
		/// <summary>
		/// Only the Selected and Normal titles are ever picked, so titles set for Highlighted or
		/// Disabled never show here, unlike UIKit.
		/// </summary>
		public string CurrentTitle => Title (Selected ? UIControlState.Selected : UIControlState.Normal) ?? Title (UIControlState.Normal);
		/// <summary>
		/// Always the Normal-state image whatever the button's state, unlike UIKit's currentImage.
		/// </summary>
		public UIImage CurrentImage => images.TryGetValue (UIControlState.Normal, out var i) ? i : null;

		public virtual void SetTitle (string title, UIControlState forState)
		{
			titles [forState] = title;
			if (titleLabel != null)
				titleLabel.Text = CurrentTitle;
		}

		public string Title (UIControlState state) => titles.TryGetValue (state, out var t) ? t : null;
		public void SetImage (UIImage image, UIControlState forState) => images [forState] = image;

		public override void DescribeTo (List<string> lines)
		{
			var title = titleLabel?.Text ?? CurrentTitle;
			lines.Add ("[" + (title ?? CurrentImage?.Name ?? "button") + "]" + NameMark + (Enabled ? "" : " (disabled)"));
			base.DescribeTo (lines);
		}
	}

	public class UITextField : UIControl
	{
		string text = "";
		public UITextField () { }
		public UITextField (CGRect frame) : base (frame) { }
		protected UITextField (IntPtr handle) : base (handle) { }
		public string Text { get => text; set => text = value ?? ""; }
		public string Placeholder { get; set; }
		public bool SecureTextEntry { get; set; }
		public UIColor TextColor { get; set; }
		public UIFont Font { get; set; }
		public UITextAlignment TextAlignment { get; set; }

		// Typing replaces the text and raises the text's change events.
		public void Type (string value)
		{
			Text = value;
			SendActionForControlEvents (UIControlEvent.EditingChanged | UIControlEvent.ValueChanged);
		}

		public override void DescribeTo (List<string> lines)
		{
			var shown = SecureTextEntry ? new string ('*', Text.Length) : Text;
			lines.Add ("<" + (shown == "" && Placeholder != null ? "(" + Placeholder + ")" : shown) + ">" + NameMark);
		}
	}

	public class UISearchBarTextChangedEventArgs : EventArgs
	{
		public UISearchBarTextChangedEventArgs (string searchText) { SearchText = searchText; }
		public string SearchText { get; }
	}

	public class UISearchBar : UIView
	{
		public UISearchBar () { }
		public UISearchBar (CGRect frame) : base (frame) { }
		protected UISearchBar (IntPtr handle) : base (handle) { }
		public string Text { get; set; } = "";
		public string Placeholder { get; set; }
		public event EventHandler<UISearchBarTextChangedEventArgs> TextChanged;
		public event EventHandler SearchButtonClicked;
		public event EventHandler CancelButtonClicked;

		public void Type (string value)
		{
			Text = value ?? "";
			TextChanged?.Invoke (this, new UISearchBarTextChangedEventArgs (Text));
		}

		public void Search () => SearchButtonClicked?.Invoke (this, EventArgs.Empty);
		public void Cancel () => CancelButtonClicked?.Invoke (this, EventArgs.Empty);

		public override void DescribeTo (List<string> lines) => lines.Add ("<search: " + Text + ">" + NameMark);

		// "search NAME" presses the search button, "cancel NAME" the cancel button.
		public override bool HandleCommand (string verb, string arg)
		{
			if (arg.Trim () != (Name ?? "") && arg.Trim () != "")
				return false;
			if (verb == "search") { Search (); return true; }
			if (verb == "cancel") { Cancel (); return true; }
			return false;
		}
	}

	public class UISegmentedControl : UIControl
	{
		readonly List<string> segments = new List<string> ();
		nint selected = -1;
		public UISegmentedControl () { }
		public UISegmentedControl (params string [] titles) { segments.AddRange (titles); }
		protected UISegmentedControl (IntPtr handle) : base (handle) { }
		public nint NumberOfSegments => segments.Count;
		public nint SelectedSegment { get => selected; set => selected = value; }
		public void InsertSegment (string title, nint pos, bool animated) => segments.Insert (Math.Min ((int) pos, segments.Count), title);

		public override void DescribeTo (List<string> lines)
		{
			lines.Add (string.Join (" ", segments.Select ((s, i) => i == selected ? "(" + s + ")" : s)) + NameMark);
		}

		// "segment NAME INDEX" selects a segment and raises ValueChanged.
		public override bool HandleCommand (string verb, string arg)
		{
			var words = arg.Trim ().Split (' ');
			if (verb != "segment" || words.Length != 2 || words [0] != Name || !int.TryParse (words [1], out var i))
				return false;
			SelectedSegment = i;
			SendActionForControlEvents (UIControlEvent.ValueChanged);
			return true;
		}
	}

	public class UIActivityIndicatorView : UIView
	{
		public UIActivityIndicatorView () : base (new CGRect (0, 0, 20, 20)) { }
		public UIActivityIndicatorView (UIActivityIndicatorViewStyle style)
			: base (style == UIActivityIndicatorViewStyle.WhiteLarge ? new CGRect (0, 0, 37, 37) : new CGRect (0, 0, 20, 20)) { }
		public UIActivityIndicatorView (CGRect frame) : base (frame) { }
		public bool IsAnimating { get; private set; }
		public void StartAnimating () => IsAnimating = true;
		public void StopAnimating () => IsAnimating = false;
		public override void DescribeTo (List<string> lines)
		{
			if (IsAnimating)
				lines.Add ("(busy)");
		}
	}

	public class UIImage : NSObject
	{
		UIImage (string name, string path) { Name = name; Path = path; }
		public string Name { get; }
		public string Path { get; }
		/// <summary>
		/// Fixed at 32 by 32 whatever the file holds; UIKit reports the image's real size.
		/// </summary>
		public CGSize Size => new CGSize (32, 32);

		// Finds the named image among the app's files; null when there is none, as on the device.
		public static UIImage FromBundle (string name)
		{
			var dir = NSBundle.MainBundle.BundlePath;
			// Only these four file names beside the bundle path are tried, so asset-catalog images
			// or other scale suffixes give null here, where UIKit would find them.
			foreach (var candidate in new [] { name, name + ".png", name + "@2x.png", name + ".jpg" }) {
				var p = System.IO.Path.Combine (dir, candidate);
				if (System.IO.File.Exists (p))
					return new UIImage (name, p);
			}
			return null;
		}
	}

	public class UIImageView : UIView
	{
		public UIImageView () { }
		public UIImageView (CGRect frame) : base (frame) { }
		public UIImageView (UIImage image) { Image = image; }
		protected UIImageView (IntPtr handle) : base (handle) { }
		public UIImage Image { get; set; }
		public override void DescribeTo (List<string> lines)
		{
			if (Image != null)
				lines.Add ("(image " + Image.Name + ")");
			base.DescribeTo (lines);
		}
	}

	public class UIScrollView : UIView
	{
		public UIScrollView () { }
		public UIScrollView (CGRect frame) : base (frame) { }
		protected UIScrollView (IntPtr handle) : base (handle) { }
		public UIEdgeInsets ContentInset { get; set; }
	}

	public class UIWindow : UIView
	{
		UIViewController root;
		public UIWindow () : base (UIScreen.MainScreen.Bounds) { }
		public UIWindow (CGRect frame) : base (frame) { }

		public virtual UIViewController RootViewController {
			get => root;
			set {
				WillChangeValue ("rootViewController");
				root = value;
				DidChangeValue ("rootViewController");
				UIApplication.HierarchyChanged ();
			}
		}

		public bool IsKeyWindow => UIApplication.SharedApplication.KeyWindow == this;

		public void MakeKeyAndVisible ()
		{
			UIApplication.SharedApplication.MakeKey (this);
			Hidden = false;
		}
	}

	public struct UIEdgeInsets
	{
		public UIEdgeInsets (nfloat top, nfloat left, nfloat bottom, nfloat right) { Top = top; Left = left; Bottom = bottom; Right = right; }
		public nfloat Top, Left, Bottom, Right;
		public static readonly UIEdgeInsets Zero;
	}

	public class UIColor : NSObject
	{
		readonly string name;
		public UIColor (nfloat red, nfloat green, nfloat blue, nfloat alpha) { R = red; G = green; B = blue; A = alpha; }
		UIColor (string name, nfloat red, nfloat green, nfloat blue, nfloat alpha) : this (red, green, blue, alpha) { this.name = name; }
		public nfloat R { get; }
		public nfloat G { get; }
		public nfloat B { get; }
		public nfloat A { get; }

		public static UIColor FromRGB (int red, int green, int blue) => new UIColor (red / 255f, green / 255f, blue / 255f, 1);
		public static UIColor FromRGB (nfloat red, nfloat green, nfloat blue) => new UIColor (red, green, blue, 1);
		public CGColor CGColor => new CGColor (R, G, B, A);

		public static UIColor Black { get; } = new UIColor ("black", 0, 0, 0, 1);
		public static UIColor White { get; } = new UIColor ("white", 1, 1, 1, 1);
		public static UIColor Clear { get; } = new UIColor ("clear", 0, 0, 0, 0);
		public static UIColor Red { get; } = new UIColor ("red", 1, 0, 0, 1);
		public static UIColor Green { get; } = new UIColor ("green", 0, 1, 0, 1);
		public static UIColor DarkGray { get; } = new UIColor ("darkGray", 1 / 3f, 1 / 3f, 1 / 3f, 1);

		public override string ToString () => name ?? "#" + ((int) (R * 255)).ToString ("X2") + ((int) (G * 255)).ToString ("X2") + ((int) (B * 255)).ToString ("X2");

		// How a text colour shows on the console: nothing for the plain ones.
		internal static string Mark (UIColor c) => c == null || c == Black || c == White || c == DarkGray ? "" : " {" + c + "}";
	}

	public class UIFont : NSObject
	{
		UIFont (string name, nfloat size) { Name = name; PointSize = size; }
		public string Name { get; }
		public nfloat PointSize { get; }
		public static UIFont FromName (string name, nfloat size) => new UIFont (name, size);
		public static UIFont SystemFontOfSize (nfloat size) => new UIFont ("System", size);
	}

	public enum UIControlState : ulong { Normal = 0, Highlighted = 1, Disabled = 2, Selected = 4 }
	[Flags] public enum UIControlEvent : ulong { TouchUpInside = 1 << 6, ValueChanged = 1 << 12, EditingChanged = 1 << 17 }
	public enum UIButtonType { Custom, System, DetailDisclosure, InfoLight, InfoDark, ContactAdd }
	[Flags] public enum UIViewAutoresizing : ulong {
		None = 0, FlexibleLeftMargin = 1, FlexibleWidth = 2, FlexibleRightMargin = 4, FlexibleTopMargin = 8, FlexibleHeight = 16, FlexibleBottomMargin = 32,
		FlexibleMargins = 45, FlexibleDimensions = 18, All = 63,
		Left = FlexibleLeftMargin, Right = FlexibleRightMargin, Top = FlexibleTopMargin, Bottom = FlexibleBottomMargin, Width = FlexibleWidth, Height = FlexibleHeight
	}
	public enum UITextAlignment { Left, Center, Right, Justified, Natural }
	public enum UIActivityIndicatorViewStyle { WhiteLarge, White, Gray }
	[Flags] public enum UIRectCorner : ulong { TopLeft = 1, TopRight = 2, BottomLeft = 4, BottomRight = 8, AllCorners = 15 }
}
