// Stand-in for the dialog-building library the app imports as namespace MonoTouch.Dialog, written
// from the app's calls (SettingsViewController: a DialogViewController whose Root is a RootElement
// of Sections of StyledStringElements).
// The controller shows its Root; on the console screen it prints the sections and elements,
// and `tap CAPTION` runs that element's Tapped action.
using System;
using System.Collections;
using System.Collections.Generic;
using UIKit;

namespace MonoTouch.Dialog
{
	/// <summary>
	/// This stub derives from UIViewController and shows Root through a text view added in
	/// ViewDidLoad, whereas MonoTouch.Dialog's DialogViewController is a UITableViewController that
	/// shows Root as table rows.
	/// </summary>
	public class DialogViewController : UIViewController
	{
		public DialogViewController (IntPtr handle) : base (handle) { }

		public RootElement Root { get; set; }

		public override void ViewDidLoad ()
		{
			base.ViewDidLoad ();
			View.AddSubview (new RootView (this));
		}

		// The view that shows the controller's current Root.
		class RootView : UIView
		{
			readonly DialogViewController owner;

			public RootView (DialogViewController owner) { this.owner = owner; }

			public override void DescribeTo (List<string> lines) => owner.Root?.DescribeTo (lines);

			public override bool HandleCommand (string verb, string arg)
			{
				var element = verb == "tap" ? owner.Root?.Find (arg?.Trim ()) : null;
				if (element?.Tapped == null)
					return false;
				element.Tapped ();
				return true;
			}
		}
	}

	public abstract class Element
	{
		protected Element (string caption) { Caption = caption; }

		public string Caption { get; set; }

		internal virtual void DescribeTo (List<string> lines) => lines.Add ("  " + Caption);
	}

	public class RootElement : Element, IEnumerable<Section>
	{
		readonly List<Section> sections = new List<Section> ();

		public RootElement (string caption) : base (caption) { }

		public void Add (Section section) => sections.Add (section);

		public IEnumerator<Section> GetEnumerator () => sections.GetEnumerator ();
		IEnumerator IEnumerable.GetEnumerator () => GetEnumerator ();

		internal override void DescribeTo (List<string> lines)
		{
			lines.Add (Caption);
			foreach (var s in sections)
				s.DescribeTo (lines);
		}

		internal StyledStringElement Find (string caption)
		{
			foreach (var s in sections)
				foreach (var e in s)
					if (e is StyledStringElement styled && string.Equals (e.Caption, caption, StringComparison.OrdinalIgnoreCase))
						return styled;
			return null;
		}
	}

	public class Section : Element, IEnumerable<Element>
	{
		readonly List<Element> elements = new List<Element> ();

		public Section (string caption) : base (caption) { }

		public void Add (Element element) => elements.Add (element);

		public IEnumerator<Element> GetEnumerator () => elements.GetEnumerator ();
		IEnumerator IEnumerable.GetEnumerator () => GetEnumerator ();

		internal override void DescribeTo (List<string> lines)
		{
			lines.Add ("[" + Caption + "]");
			foreach (var e in elements)
				e.DescribeTo (lines);
		}
	}

	public class StyledStringElement : Element
	{
		public StyledStringElement (string caption) : base (caption) { }

		public UITableViewCellAccessory Accessory { get; set; }
		/// <summary>
		/// In this stub Alignment and BackgroundColor are only stored and never shown, whereas
		/// MonoTouch.Dialog applies them to the table cell it draws for the element.
		/// </summary>
		public UITextAlignment Alignment { get; set; }
		public UIColor BackgroundColor { get; set; }
		public Action Tapped { get; set; }

		internal override void DescribeTo (List<string> lines) =>
			lines.Add ("  " + Caption + (Accessory == UITableViewCellAccessory.DisclosureIndicator ? "  >" : ""));
	}
}
