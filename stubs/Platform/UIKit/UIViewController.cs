// Stand-in for the iOS binding surface (UIKit view controllers, containers, presentation, alerts,
// bar items), written from the project's calls. A controller loads its view once (ViewDidLoad) when
// View is first read or when it is first shown; the UI loop calls ViewWillAppear/ViewDidAppear and
// ViewWillDisappear/ViewDidDisappear as it comes on and off the screen.
using System;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using Foundation;

namespace UIKit
{
	public class UIViewController : UIResponder
	{
		UIView view;
		bool loaded;
		string title;
		UINavigationItem navigationItem;
		UIBarButtonItem editButtonItem;
		UITabBarItem tabBarItem;
		readonly List<UIViewController> children = new List<UIViewController> ();

		public UIViewController () { }
		public UIViewController (string nibName, NSBundle bundle) { NibName = nibName; }
		public string NibName { get; }
		protected UIViewController (IntPtr handle) : base (handle) { }

		public UIView View {
			get {
				if (!loaded) {
					loaded = true;
					if (view == null)
						LoadView ();
					if (view == null)
						View = new UIView (UIScreen.MainScreen.Bounds);
					ViewDidLoad ();
				}
				return view;
			}
			set {
				if (view != null && view.OwnerController == this)
					view.OwnerController = null;
				view = value;
				if (value != null)
					value.OwnerController = this;
			}
		}

		// The storyboard loader builds the view before anyone reads it; ViewDidLoad still waits for the first read.
		internal void SetLoadedView (UIView value)
		{
			view = value;
			value.OwnerController = this;
		}

		/// <summary>
		/// False after SetLoadedView until View is first read, although a view exists; UIKit's
		/// IsViewLoaded is true whenever the view is in memory.
		/// </summary>
		public bool IsViewLoaded => loaded;
		internal UIView RawView => view;
		public virtual void LoadView () => View = new UIView (UIScreen.MainScreen.Bounds);
		public virtual void ViewDidLoad () { }
		public virtual void ViewWillAppear (bool animated) { }
		public virtual void ViewDidAppear (bool animated) { }
		public virtual void ViewWillDisappear (bool animated) { }
		public virtual void ViewDidDisappear (bool animated) { }
		public virtual void DidReceiveMemoryWarning () { }

		public virtual string Title {
			get => title;
			// Only the navigation item takes the new title here; UIKit also updates the tab bar
			// item's title.
			set { title = value; NavigationItem.Title = value; }
		}

		public UINavigationItem NavigationItem => navigationItem ?? (navigationItem = new UINavigationItem ());
		public UITabBarItem TabBarItem { get => tabBarItem ?? (tabBarItem = new UITabBarItem ()); set => tabBarItem = value; }
		public UIStoryboard Storyboard { get; internal set; }
		public UIModalPresentationStyle ModalPresentationStyle { get; set; }

		public bool Editing { get; set; }
		public virtual void SetEditing (bool editing, bool animated)
		{
			Editing = editing;
			if (editButtonItem != null)
				editButtonItem.Title = editing ? "Done" : "Edit";
		}

		// Tapping it raises Clicked when someone listens, else it toggles Editing.
		public UIBarButtonItem EditButtonItem => editButtonItem ?? (editButtonItem = new UIBarButtonItem ("Edit", UIBarButtonItemStyle.Plain, null) { EditOwner = this });

		public UIViewController ParentViewController { get; private set; }

		public void AddChildViewController (UIViewController child)
		{
			child.RemoveFromParentViewController ();
			children.Add (child);
			child.ParentViewController = this;
		}

		public void RemoveFromParentViewController ()
		{
			ParentViewController?.children.Remove (this);
			ParentViewController = null;
		}

		T Ancestor<T> () where T : UIViewController
		{
			for (var p = ParentViewController; p != null; p = p.ParentViewController)
				if (p is T found)
					return found;
			return null;
		}

		public UINavigationController NavigationController => Ancestor<UINavigationController> ();
		public UITabBarController TabBarController => Ancestor<UITabBarController> ();
		public UISplitViewController SplitViewController => Ancestor<UISplitViewController> ();

		// Private UIKit selector asked by the reporting library to find the storyboard's window.
		[Export ("_primaryViewController")]
		internal UIViewController PrimaryViewController => this;

		public virtual void PrepareForSegue (UIStoryboardSegue segue, NSObject sender) { }

		// Presentation: the root-most controller holding this one presents, as UIKit does.
		public UIViewController PresentedViewController { get; private set; }
		public UIViewController PresentingViewController { get; private set; }

		internal UIViewController PresentationHost ()
		{
			var c = this;
			while (true) {
				while (c.ParentViewController != null)
					c = c.ParentViewController;
				var v = c.view;
				while (v?.Superview != null)
					v = v.Superview;
				if (v?.OwnerController == null || v.OwnerController == c)
					return c;
				c = v.OwnerController;
			}
		}

		public virtual void PresentViewController (UIViewController viewControllerToPresent, bool animated, Action completionHandler)
		{
			var host = PresentationHost ();
			if (host.PresentedViewController != null) {
				Console.Error.WriteLine ("Warning: attempt to present " + viewControllerToPresent.GetType ().Name + " on " + host.GetType ().Name + " which is already presenting");
				return;
			}
			(host as UINavigationController)?.WillChangeValue ("visibleViewController");
			host.PresentedViewController = viewControllerToPresent;
			viewControllerToPresent.PresentingViewController = host;
			(host as UINavigationController)?.DidChangeValue ("visibleViewController");
			UIApplication.HierarchyChanged ();
			if (completionHandler != null)
				UIApplication.Loop.Post (completionHandler);
		}

		public virtual void DismissViewController (bool animated, Action completionHandler)
		{
			var host = PresentationHost ();
			var target = host.PresentedViewController ?? (host.PresentingViewController != null ? host : null);
			if (target != null) {
				var presenter = target.PresentingViewController;
				while (target.PresentedViewController != null)
					target.PresentedViewController.DismissViewController (false, null);
				(presenter as UINavigationController)?.WillChangeValue ("visibleViewController");
				presenter.PresentedViewController = null;
				target.PresentingViewController = null;
				(presenter as UINavigationController)?.DidChangeValue ("visibleViewController");
				UIApplication.HierarchyChanged ();
			}
			if (completionHandler != null)
				UIApplication.Loop.Post (completionHandler);
		}

		// Shows the children's views as the only controller views inside this container's view, from the given index.
		internal void ShowChildViews (int index, params UIViewController [] shown)
		{
			if (!loaded)
				return;
			foreach (var v in view.Subviews)
				if (v.OwnerController != null && v.OwnerController != this && !shown.Contains (v.OwnerController))
					v.RemoveFromSuperview ();
			foreach (var c in shown.Where (c => c != null)) {
				if (c.View.Superview != view)
					view.InsertSubview (c.View, index);
				index++;
			}
		}
	}

	public class UINavigationItem : NSObject
	{
		public string Title { get; set; }
		public bool HidesBackButton { get; set; }
		public UIBarButtonItem LeftBarButtonItem { get => LeftBarButtonItems?.FirstOrDefault (); set => LeftBarButtonItems = value == null ? null : new [] { value }; }
		public UIBarButtonItem RightBarButtonItem { get => RightBarButtonItems?.FirstOrDefault (); set => RightBarButtonItems = value == null ? null : new [] { value }; }
		public UIBarButtonItem [] LeftBarButtonItems { get; set; }
		public UIBarButtonItem [] RightBarButtonItems { get; set; }
		internal IEnumerable<UIBarButtonItem> Items => (LeftBarButtonItems ?? new UIBarButtonItem [0]).Concat (RightBarButtonItems ?? new UIBarButtonItem [0]);
	}

	public class UIBarButtonItem : NSObject
	{
		public UIBarButtonItem () { }
		public UIBarButtonItem (string title, UIBarButtonItemStyle style, EventHandler handler) { Title = title; Style = style; if (handler != null) Clicked += handler; }
		public UIBarButtonItem (UIImage image, UIBarButtonItemStyle style, EventHandler handler) { Image = image; Style = style; if (handler != null) Clicked += handler; }
		/// <summary>
		/// System items become plain text titles ("+" for Add, the enum name otherwise); UIKit
		/// draws the system's own icon or localized title.
		/// </summary>
		public UIBarButtonItem (UIBarButtonSystemItem systemItem, EventHandler handler) { Title = systemItem == UIBarButtonSystemItem.Add ? "+" : systemItem.ToString (); if (handler != null) Clicked += handler; }
		public UIBarButtonItem (UIBarButtonSystemItem systemItem) : this (systemItem, null) { }
		public string Title { get; set; }
		public UIImage Image { get; set; }
		public UIBarButtonItemStyle Style { get; set; }
		public bool Enabled { get; set; } = true;
		public event EventHandler Clicked;
		internal UIViewController EditOwner;

		internal void Tap ()
		{
			if (Clicked != null)
				Clicked (this, EventArgs.Empty);
			else
				EditOwner?.SetEditing (!EditOwner.Editing, true);
		}

		internal string Caption => Title ?? Image?.Name ?? "item";
	}

	public class UITabBarItem : NSObject
	{
		public UITabBarItem () { }
		/// <summary>
		/// The tag argument is dropped and there is no Tag property, unlike UIKit.
		/// </summary>
		public UITabBarItem (string title, UIImage image, nint tag) { Title = title; Image = image; }
		public string Title { get; set; }
		public UIImage Image { get; set; }
	}

	// The bar over a navigation controller's top view: back button and the top's bar items.
	public class UINavigationBar : UIView
	{
		internal UINavigationController Owner;

		public override void DescribeTo (List<string> lines)
		{
			var stack = Owner.ViewControllers;
			var top = stack.LastOrDefault ();
			if (top == null)
				return;
			var parts = new List<string> ();
			if (stack.Length > 1 && !top.NavigationItem.HidesBackButton)
				parts.Add ("< " + (stack [stack.Length - 2].NavigationItem.Title ?? "Back"));
			parts.AddRange (top.NavigationItem.Items.Select (i => "[" + i.Caption + "]"));
			if (parts.Count > 0)
				lines.Add ("nav: " + string.Join ("  ", parts));
		}
	}

	public class UINavigationController : UIViewController
	{
		readonly List<UIViewController> stack = new List<UIViewController> ();

		public UINavigationController () { }
		public UINavigationController (UIViewController rootViewController) { PushViewController (rootViewController, false); }
		protected UINavigationController (IntPtr handle) : base (handle) { }

		public UINavigationBar NavigationBar { get; } = new UINavigationBar ();
		public bool NavigationBarHidden { get => NavigationBar.Hidden; set => NavigationBar.Hidden = value; }
		public void SetNavigationBarHidden (bool hidden, bool animated) => NavigationBar.Hidden = hidden;

		public UIViewController [] ViewControllers { get => stack.ToArray (); set => SetViewControllers (value, false); }
		public UIViewController TopViewController => stack.LastOrDefault ();
		public UIViewController VisibleViewController => PresentedViewController ?? TopViewController;

		public override void LoadView ()
		{
			base.LoadView ();
			NavigationBar.Owner = this;
			View.AddSubview (NavigationBar);
			ShowChildViews (1, TopViewController);
		}

		void Change (Action change)
		{
			WillChangeValue ("viewControllers");
			WillChangeValue ("visibleViewController");
			change ();
			ShowChildViews (1, TopViewController);
			DidChangeValue ("viewControllers");
			DidChangeValue ("visibleViewController");
		}

		public void SetViewControllers (UIViewController [] controllers, bool animated)
		{
			Change (() => {
				foreach (var c in stack)
					c.RemoveFromParentViewController ();
				stack.Clear ();
				foreach (var c in controllers) {
					AddChildViewController (c);
					stack.Add (c);
				}
			});
		}

		public virtual void PushViewController (UIViewController viewController, bool animated)
		{
			Change (() => {
				AddChildViewController (viewController);
				stack.Add (viewController);
			});
		}

		public virtual UIViewController PopViewController (bool animated)
		{
			if (stack.Count < 2)
				return null;
			var top = TopViewController;
			Change (() => {
				stack.Remove (top);
				top.RemoveFromParentViewController ();
			});
			return top;
		}

		public virtual UIViewController [] PopToViewController (UIViewController viewController, bool animated)
		{
			var index = stack.IndexOf (viewController);
			if (index < 0)
				return null;
			var popped = stack.Skip (index + 1).ToArray ();
			if (popped.Length > 0)
				Change (() => {
					foreach (var c in popped) {
						stack.Remove (c);
						c.RemoveFromParentViewController ();
					}
				});
			return popped;
		}

		public virtual UIViewController [] PopToRootViewController (bool animated) => stack.Count == 0 ? null : PopToViewController (stack [0], animated);
	}

	public class UITabBar : UIView
	{
		internal UITabBarController Owner;

		public override void DescribeTo (List<string> lines)
		{
			var tabs = Owner.ViewControllers;
			lines.Add ("tabs: " + string.Join ("  ", tabs.Select ((c, i) => {
				var t = c.TabBarItem.Title ?? c.Title ?? (c as UINavigationController)?.ViewControllers.FirstOrDefault ()?.Title ?? "tab " + i;
				return i == Owner.SelectedIndex ? "(" + t + ")" : t;
			})));
		}
	}

	public class UITabBarController : UIViewController
	{
		readonly List<UIViewController> tabs = new List<UIViewController> ();
		nint selected = -1;

		public UITabBarController () { TabBar = new UITabBar { Owner = this }; }
		protected UITabBarController (IntPtr handle) : base (handle) { TabBar = new UITabBar { Owner = this }; }

		public UITabBar TabBar { get; }

		public UIViewController [] ViewControllers { get => tabs.ToArray (); set => SetViewControllers (value, false); }

		public void SetViewControllers (UIViewController [] controllers, bool animated)
		{
			foreach (var c in tabs)
				c.RemoveFromParentViewController ();
			tabs.Clear ();
			foreach (var c in controllers ?? new UIViewController [0]) {
				AddChildViewController (c);
				tabs.Add (c);
			}
			SelectedIndex = tabs.Count > 0 ? 0 : -1;
		}

		public nint SelectedIndex {
			get => selected;
			set {
				WillChangeValue ("selectedViewController");
				selected = value;
				ShowChildViews (0, SelectedViewController);
				DidChangeValue ("selectedViewController");
			}
		}

		public UIViewController SelectedViewController {
			get => selected >= 0 && selected < tabs.Count ? tabs [(int) selected] : null;
			set => SelectedIndex = tabs.IndexOf (value);
		}


		public override void LoadView ()
		{
			base.LoadView ();
			View.AddSubview (TabBar);
			ShowChildViews (0, SelectedViewController);
		}
	}

	public class UISplitViewController : UIViewController
	{
		UIViewController [] controllers = new UIViewController [0];
		public UISplitViewController () { }
		protected UISplitViewController (IntPtr handle) : base (handle) { }

		public UIViewController [] ViewControllers {
			get => controllers;
			set {
				foreach (var c in controllers)
					c.RemoveFromParentViewController ();
				controllers = value ?? new UIViewController [0];
				foreach (var c in controllers)
					AddChildViewController (c);
				ShowChildViews (0, controllers);
			}
		}

		public UIViewController DetailViewController => controllers.Length > 1 ? controllers [1] : null;

		public override void LoadView ()
		{
			base.LoadView ();
			ShowChildViews (0, controllers);
		}
	}

	public delegate void UICompletionHandler (bool finished);
	public enum UIPageViewControllerNavigationDirection { Forward, Reverse }

	public class UIPageViewController : UIViewController
	{
		UIViewController [] pages = new UIViewController [0];
		public UIPageViewController () { }
		protected UIPageViewController (IntPtr handle) : base (handle) { }
		public UIViewController [] ViewControllers => pages;

		public void SetViewControllers (UIViewController [] viewControllers, UIPageViewControllerNavigationDirection direction, bool animated, UICompletionHandler completionHandler)
		{
			foreach (var c in pages)
				c.RemoveFromParentViewController ();
			pages = viewControllers ?? new UIViewController [0];
			foreach (var c in pages)
				AddChildViewController (c);
			ShowChildViews (0, pages);
			// The completion runs at once with true, before this method returns, even when
			// animated is true; UIKit calls it when the transition ends.
			completionHandler?.Invoke (true);
		}

		public override void LoadView ()
		{
			base.LoadView ();
			ShowChildViews (0, pages);
		}
	}

	public class UIAlertAction : NSObject
	{
		Action<UIAlertAction> handler;
		public static UIAlertAction Create (string title, UIAlertActionStyle style, Action<UIAlertAction> handler)
			=> new UIAlertAction { Title = title, handler = handler };
		public string Title { get; private set; }
		public bool Enabled { get; set; } = true;
		internal void Run () => handler?.Invoke (this);
	}

	public class UIAlertController : UIViewController
	{
		readonly List<UIAlertAction> actions = new List<UIAlertAction> ();
		/// <summary>
		/// The preferred style is dropped, so action sheets and alerts behave alike, and there is
		/// no PreferredStyle property as UIKit has.
		/// </summary>
		public static UIAlertController Create (string title, string message, UIAlertControllerStyle preferredStyle)
			=> new UIAlertController { Title = title, Message = message };
		public string Message { get; set; }
		public UIAlertAction [] Actions => actions.ToArray ();
		public void AddAction (UIAlertAction action) => actions.Add (action);

		internal void DescribeAlert (List<string> lines)
		{
			lines.Add ("alert: " + Title + (string.IsNullOrEmpty (Message) ? "" : " - " + Message));
			lines.Add ("  " + string.Join ("  ", actions.Select (a => "[" + a.Title + "]")));
		}

		// Taps an action: the alert goes away, then the action's handler runs.
		internal bool Choose (string title)
		{
			// Enabled is not checked, so a disabled action can still be chosen here; UIKit does
			// not let a disabled action be tapped.
			var action = actions.FirstOrDefault (a => string.Equals (a.Title, title, StringComparison.OrdinalIgnoreCase));
			if (action == null)
				return false;
			DismissViewController (true, null);
			action.Run ();
			return true;
		}
	}

	public class UIButtonEventArgs : EventArgs
	{
		public UIButtonEventArgs (nint buttonIndex) { ButtonIndex = buttonIndex; }
		public nint ButtonIndex { get; }
	}

	public class UIAlertView : UIView
	{
		readonly List<string> buttons = new List<string> ();
		public UIAlertView () { }
		public string Title { get; set; }
		public string Message { get; set; }
		public nint AddButton (string title) { buttons.Add (title); return buttons.Count - 1; }
		public event EventHandler<UIButtonEventArgs> Clicked;

		public void Show ()
		{
			lock (UIApplication.AlertViews) UIApplication.AlertViews.Add (this);
			UIApplication.HierarchyChanged ();
		}

		public void DismissWithClickedButtonIndex (nint index, bool animated)
		{
			lock (UIApplication.AlertViews) UIApplication.AlertViews.Remove (this);
			Clicked?.Invoke (this, new UIButtonEventArgs (index));
		}

		internal void DescribeAlert (List<string> lines)
		{
			lines.Add ("alert: " + Title + (string.IsNullOrEmpty (Message) ? "" : " - " + Message));
			lines.Add ("  " + string.Join ("  ", buttons.Select (b => "[" + b + "]")));
		}

		internal bool Choose (string title)
		{
			var index = buttons.FindIndex (b => string.Equals (b, title, StringComparison.OrdinalIgnoreCase));
			if (index < 0)
				return false;
			DismissWithClickedButtonIndex (index, true);
			return true;
		}
	}

	public enum UIModalPresentationStyle { FullScreen, PageSheet, FormSheet, CurrentContext, Custom, OverFullScreen, OverCurrentContext, Popover, None = -1 }
	public enum UIAlertControllerStyle { ActionSheet, Alert }
	public enum UIAlertActionStyle { Default, Cancel, Destructive }
	public enum UIBarButtonItemStyle { Plain, Bordered, Done }
	public enum UIBarButtonSystemItem { Done, Cancel, Edit, Save, Add, Refresh, Search, Trash }
}
