// Stand-in for the iOS binding surface (UIKit tables), written from the project's calls. The table
// asks its source for sections, rows and cells whenever the screen is printed; cells come from the
// storyboard's prototypes (DequeueReusableCell) or from registered classes.
using System;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using Foundation;

namespace UIKit
{
	public class UITableViewSource : NSObject
	{
		public UITableViewSource () { }
		protected UITableViewSource (IntPtr handle) : base (handle) { }
		public virtual nint NumberOfSections (UITableView tableView) => 1;
		public virtual nint RowsInSection (UITableView tableview, nint section) => throw new NotImplementedException (GetType ().Name + " does not override RowsInSection");
		public virtual UITableViewCell GetCell (UITableView tableView, NSIndexPath indexPath) => throw new NotImplementedException (GetType ().Name + " does not override GetCell");
		public virtual string TitleForHeader (UITableView tableView, nint section) => null;
		public virtual nfloat GetHeightForRow (UITableView tableView, NSIndexPath indexPath) => 44;
		public virtual void RowSelected (UITableView tableView, NSIndexPath indexPath) { }
		public virtual void AccessoryButtonTapped (UITableView tableView, NSIndexPath indexPath) { }
	}

	public class UITableView : UIScrollView
	{
		readonly Dictionary<string, Func<UITableViewCell>> cellMakers = new Dictionary<string, Func<UITableViewCell>> ();

		public UITableView () { }
		public UITableView (CGRect frame) : base (frame) { }
		public UITableView (CGRect frame, UITableViewStyle style) : base (frame) { Style = style; }
		protected UITableView (IntPtr handle) : base (handle) { }

		public UITableViewStyle Style { get; }
		public UITableViewSource Source { get; set; }
		public NSIndexPath IndexPathForSelectedRow { get; private set; }

		/// <summary>
		/// No cells are kept here, since the source is asked anew at each print, so a reload only
		/// queues a recheck of which controllers are on screen.
		/// </summary>
		public virtual void ReloadData () => UIApplication.HierarchyChanged ();
		public void SelectRow (NSIndexPath indexPath, bool animated, UITableViewScrollPosition scrollPosition) => IndexPathForSelectedRow = indexPath;
		public void DeselectRow (NSIndexPath indexPath, bool animated)
		{
			if (indexPath == null || indexPath.Equals (IndexPathForSelectedRow))
				IndexPathForSelectedRow = null;
		}


		internal void RegisterPrototype (string reuseIdentifier, Func<UITableViewCell> make) => cellMakers [reuseIdentifier] = make;

		public void RegisterClassForCellReuse (Type cellType, string reuseIdentifier)
			=> cellMakers [reuseIdentifier] = () => (UITableViewCell) Activator.CreateInstance (cellType, new object [] { UITableViewCellStyle.Default, reuseIdentifier });

		// No reuse here: every call makes a fresh cell from the prototype, or null when none is known.
		public UITableViewCell DequeueReusableCell (string identifier) => cellMakers.TryGetValue (identifier, out var make) ? make () : null;
		public UITableViewCell DequeueReusableCell (NSString identifier) => DequeueReusableCell (identifier.ToString ());
		/// <summary>
		/// The index path is ignored, and an unknown identifier gives null. UIKit's overload with
		/// an index path always returns a cell and throws for an identifier with no registered
		/// class, nib or prototype.
		/// </summary>
		public UITableViewCell DequeueReusableCell (string identifier, NSIndexPath indexPath) => DequeueReusableCell (identifier);

		// Every row as the source lays it out, in order: the paths the console's "row N" counts.
		internal List<NSIndexPath> Rows ()
		{
			var rows = new List<NSIndexPath> ();
			if (Source == null)
				return rows;
			for (int s = 0; s < Source.NumberOfSections (this); s++)
				for (int r = 0; r < Source.RowsInSection (this, s); r++)
					rows.Add (NSIndexPath.FromRowSection (r, s));
			return rows;
		}

		public override void DescribeTo (List<string> lines)
		{
			if (Source == null)
				return;
			try {
				var n = 0;
				for (int s = 0; s < Source.NumberOfSections (this); s++) {
					var header = Source.TitleForHeader (this, s);
					if (header != null)
						lines.Add ("-- " + header);
					for (int r = 0; r < Source.RowsInSection (this, s); r++, n++) {
						var path = NSIndexPath.FromRowSection (r, s);
						var cell = Source.GetCell (this, path);
						lines.Add ((path.Equals (IndexPathForSelectedRow) ? "*" : " ") + "row " + n + ": " + cell?.Summary ());
					}
				}
			} catch (Exception e) {
				lines.Add ("(table failed: " + e.GetType ().Name + ": " + e.Message + ")");
			}
		}

		// Taps row N (as counted on the screen): selects it and tells the source.
		internal bool TapRow (int n, bool accessory)
		{
			var rows = Rows ();
			if (n < 0 || n >= rows.Count)
				return false;
			if (accessory) {
				Source.AccessoryButtonTapped (this, rows [n]);
			} else {
				SelectRow (rows [n], true, UITableViewScrollPosition.None);
				Source.RowSelected (this, rows [n]);
			}
			return true;
		}
	}

	public class UITableViewCell : UIView
	{
		UILabel textLabel, detailTextLabel;
		UIImageView imageView;
		UIView contentView;

		public UITableViewCell () : this (UITableViewCellStyle.Default, (string) null) { }
		public UITableViewCell (CGRect frame) : base (frame) { }
		public UITableViewCell (UITableViewCellStyle style, string reuseIdentifier) { Style = style; ReuseIdentifier = reuseIdentifier; }
		public UITableViewCell (UITableViewCellStyle style, NSString reuseIdentifier) : this (style, reuseIdentifier?.ToString ()) { }
		protected UITableViewCell (IntPtr handle) : base (handle) { }

		public UITableViewCellStyle Style { get; }
		public string ReuseIdentifier { get; internal set; }
		public UITableViewCellAccessory Accessory { get; set; }
		public UIView AccessoryView { get; set; }
		public UIView ContentView { get { if (contentView == null) AddSubview (contentView = new UIView ()); return contentView; } }
		public UILabel TextLabel { get { if (textLabel == null) ContentView.AddSubview (textLabel = new UILabel ()); return textLabel; } }
		public UILabel DetailTextLabel {
			get {
				if (detailTextLabel == null && Style != UITableViewCellStyle.Default)
					ContentView.AddSubview (detailTextLabel = new UILabel ());
				return detailTextLabel;
			}
		}
		public UIImageView ImageView { get { if (imageView == null) ContentView.AddSubview (imageView = new UIImageView ()); return imageView; } }

		// One line: the texts shown in the cell, then its accessory.
		internal virtual string Summary ()
		{
			var lines = new List<string> ();
			DescribeTo (lines);
			var text = string.Join (" | ", lines.Where (l => l.Length > 0));
			switch (Accessory) {
			case UITableViewCellAccessory.DisclosureIndicator: return text + " >";
			case UITableViewCellAccessory.DetailDisclosureButton:
			case UITableViewCellAccessory.DetailButton: return text + " (i)";
			case UITableViewCellAccessory.Checkmark: return text + " (v)";
			default: return text;
			}
		}
	}

	public class UITableViewController : UIViewController
	{
		UITableView tableView;
		public UITableViewController () { }
		public UITableViewController (UITableViewStyle style) { tableView = new UITableView (UIScreen.MainScreen.Bounds, style); }
		protected UITableViewController (IntPtr handle) : base (handle) { }

		public UITableView TableView {
			get { if (tableView == null) tableView = RawView as UITableView ?? new UITableView (UIScreen.MainScreen.Bounds); return tableView; }
			set { tableView = value; View = value; }
		}

		public override void LoadView () => View = TableView;
	}

	public enum UITableViewStyle { Plain, Grouped }
	public enum UITableViewCellStyle { Default, Value1, Value2, Subtitle }
	public enum UITableViewCellAccessory { None, DisclosureIndicator, DetailDisclosureButton, Checkmark, DetailButton }
	public enum UITableViewScrollPosition { None, Top, Middle, Bottom }
}
