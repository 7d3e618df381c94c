// Stand-in for the data form classes of the third-party UI library the app imports as namespace
// TelerikUI, written from the app's calls
// (CasoEdit, CasoAddText, LaborVentaNew/Edit/Proyecto view controllers, CurrencyEditor).
// The form shows groups of properties of an [Export]ed entity object, found by reflection under
// their exported or C# name; each property gets an editor (text unless the helper's EditorClass
// names another), the delegate's UpdateEditor/UpdateGroupView run as editors and groups are built,
// and edited values are written back to the entity as they change and again on
// Validate/CommitProperties. On the console screen the form prints its groups and values and
// takes `field NAME VALUE`, `segment NAME INDEX` and `tap NAME`.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using CoreGraphics;
using Foundation;
using UIKit;

namespace TelerikUI
{
	public class TKDataFormViewController : UIViewController
	{
		TKDataForm form;

		public TKDataFormViewController () { }
		public TKDataFormViewController (IntPtr handle) : base (handle) { }

		public TKDataForm DataFormView => form ?? (form = new TKDataForm { Controller = this });

		public override void ViewDidLoad ()
		{
			base.ViewDidLoad ();
			View.AddSubview (DataFormView);
		}
	}

	public class TKDataForm : UIView
	{
		readonly List<TKDataFormGroup> groups = new List<TKDataFormGroup> ();
		TKDataFormEntityDataSourceHelper provider;

		public TKDataFormViewController Controller { get; set; }
		public TKDataFormDelegate Delegate { get; set; }
		public TKDataFormStyle Style { get; set; } = new TKDataFormStyle ();
		public CGSize GroupPositionOffset { get; set; }
		public nfloat PropertyTextVerticalGap { get; set; }
		public nfloat PropertyValueVerticalGap { get; set; }
		public nfloat PropertyTextLeftGap { get; set; }
		public bool ShouldValidate { get; set; }
		public TKDataFormGroup [] Groups => groups.ToArray ();

		public TKDataFormEntityDataSourceHelper EntityProvider {
			get => provider;
			set { provider = value; if (value != null) value.Form = this; Update (); }
		}

		public void SetDelegate (TKDataFormDelegate d, bool retain) => Delegate = d;

		public void InsertGroup (uint index, TKDataFormGroup group) => groups.Insert ((int) Math.Min (index, (uint) groups.Count), group);

		public void RemoveGroupAtIndex (uint index)
		{
			if (index < groups.Count)
				groups.RemoveAt ((int) index);
		}

		internal void SetGroups (IEnumerable<TKDataFormGroup> list)
		{
			groups.Clear ();
			groups.AddRange (list);
		}

		// Builds the editors of groups not yet laid out, calling the delegate for each.
		public void Update ()
		{
			if (provider?.Entity == null)
				return;
			for (int i = 0; i < groups.Count; i++)
				if (groups [i].Editors == null)
					groups [i].Build (this, (uint) i);
		}

		/// <summary>
		/// In this stub Validate only builds editors and commits values, and it returns true
		/// whatever they hold; ShouldValidate is never read. Telerik's data form checks values with
		/// the properties' validators.
		/// </summary>
		public bool Validate ()
		{
			Update ();
			provider?.CommitProperties ();
			return true;
		}

		IEnumerable<TKDataFormEditor> Editors ()
		{
			Update ();
			return groups.ToArray ().Where (g => g.Editors != null).SelectMany (g => g.Editors);
		}

		public override void DescribeTo (List<string> lines)
		{
			Update ();
			foreach (var g in groups) {
				if (!string.IsNullOrEmpty (g.HeaderText))
					lines.Add ("[" + g.HeaderText + "]" + (g.GroupView.HeaderButton == null ? "" : "  [" + g.GroupView.HeaderButton.CurrentTitle + "]"));
				foreach (var e in g.Editors ?? new List<TKDataFormEditor> ())
					lines.Add ("  " + (e.Property.ExportName ?? e.Property.Name) + ": " + e.Describe ());
			}
		}

		public override bool HandleCommand (string verb, string arg)
		{
			if (verb != "field" && verb != "segment" && verb != "tap")
				return base.HandleCommand (verb, arg);
			arg = (arg ?? "").Trim ();
			int sp = arg.IndexOf (' ');
			string name = verb == "tap" || sp < 0 ? arg : arg.Substring (0, sp);
			string value = verb == "tap" || sp < 0 ? "" : arg.Substring (sp + 1).Trim ();
			var editor = Editors ().FirstOrDefault (e => e.Property.Answers (name));
			var header = verb == "tap" ? groups.Select (g => g.GroupView.HeaderButton).FirstOrDefault (h => h?.CurrentTitle == arg) : null;
			if (editor == null && header != null) {
				header.SendActionForControlEvents (UIControlEvent.TouchUpInside);
				return true;
			}
			if (editor == null)
				return base.HandleCommand (verb, arg);
			if (verb == "tap") {
				editor.Tap ();
				return true;
			}
			if (verb == "segment") {
				var seg = editor as TKDataFormSegmentedEditor;
				return seg != null && uint.TryParse (value, out var index) && seg.Choose (index);
			}
			return editor.Enter (value);
		}
	}

	public class TKDataFormStyle
	{
		public UIColor BackgroundColor { get; set; }
		public nfloat AnchorPointHorizontal { get; set; }
	}

	public enum TKDataFormEntityHelperLayoutStyle { LayoutGrid }
	public enum TKDataFormEntityHelperLayoutGridStyle { One, Two }

	/// <summary>Binds an entity object to a form and lays its properties out in groups.</summary>
	public class TKDataFormEntityDataSourceHelper : NSObject
	{
		readonly Dictionary<string, TKEntityProperty> properties = new Dictionary<string, TKEntityProperty> ();
		readonly SortedDictionary<int, List<string>> layout = new SortedDictionary<int, List<string>> ();
		readonly Dictionary<string, Type> editorClasses = new Dictionary<string, Type> ();

		public TKDataFormEntityDataSourceHelper (TKDataForm form, TKDataFormEntityHelperLayoutStyle style)
		{
			form.EntityProvider = this;
		}

		public TKDataFormEntityDataSourceHelper (TKDataForm form, NSObject entity)
		{
			form.EntityProvider = this;
			SetDataObject (entity);
		}

		public TKDataFormEntityDataSourceHelper (NSObject entity)
		{
			SetDataObject (entity);
		}

		internal TKDataForm Form { get; set; }
		internal NSObject Entity { get; private set; }
		public TKDataFormEntityHelperLayoutGridStyle NumberOfColumnsInGridLayout { get; set; }

		// With no property laid out yet, the form gets one group holding every exported property.
		public void SetDataObject (NSObject entity)
		{
			Entity = entity;
			if (Form != null && layout.Count == 0)
				Form.SetGroups (new [] { new TKDataFormEntityGroup (null, ExportedNames ().ToArray ()) });
		}

		public void AddDataSourceProperty (int group, string name)
		{
			if (!layout.ContainsKey (group))
				layout [group] = new List<string> ();
			layout [group].Add (name);
		}

		public void BuildLayout ()
		{
			if (layout.Count > 0)
				Form?.SetGroups (layout.Values.Select (names => (TKDataFormGroup) new TKDataFormEntityGroup (null, names.ToArray ())));
			Form?.Update ();
		}

		/// <summary>Makes the named property use the given editor class (a TKDataFormEditor subclass).</summary>
		public void EditorClass (Type editorClass, string propertyName) => editorClasses [propertyName] = editorClass;

		public TKEntityProperty [] CommitProperties ()
		{
			Form?.Update ();
			var laidOut = Form == null ? properties.Values : Form.Groups.Where (g => g.Editors != null).SelectMany (g => g.Editors).Select (e => e.Property).Distinct ();
			var list = laidOut.ToArray ();
			foreach (var p in list)
				p.Commit (Entity);
			return list;
		}

		IEnumerable<string> ExportedNames ()
		{
			foreach (var p in Entity.GetType ().GetProperties (BindingFlags.Instance | BindingFlags.Public)) {
				var export = p.GetCustomAttribute<ExportAttribute> ()?.Selector;
				if (export != null)
					yield return export;
			}
		}

		internal TKEntityProperty Property (string name)
		{
			if (properties.TryGetValue (name, out var known))
				return known;
			var info = Entity.GetType ().GetProperties (BindingFlags.Instance | BindingFlags.Public)
				.FirstOrDefault (p => p.Name == name || p.GetCustomAttribute<ExportAttribute> ()?.Selector == name);
			if (info == null)
				return null;
			return properties [name] = new TKEntityProperty (name, info, info.CanRead ? info.GetValue (Entity) : null);
		}

		internal Type EditorFor (TKEntityProperty p)
		{
			foreach (var key in new [] { p.Name, p.Info.Name, p.ExportName })
				if (key != null && editorClasses.TryGetValue (key, out var t))
					return t;
			return typeof (TKDataFormTextEditor);
		}
	}

	public class TKEntityProperty : NSObject
	{
		internal TKEntityProperty (string name, PropertyInfo info, object value)
		{
			Name = name;
			Info = info;
			Value = value;
		}

		internal PropertyInfo Info { get; }
		internal string ExportName => Info.GetCustomAttribute<ExportAttribute> ()?.Selector;
		public string Name { get; }
		public object Value { get; set; }
		public string FormattedValue => Value == null ? null : Convert.ToString (Value, CultureInfo.InvariantCulture);

		internal bool Answers (string name) =>
			string.Equals (name, Name, StringComparison.OrdinalIgnoreCase)
			|| string.Equals (name, Info.Name, StringComparison.OrdinalIgnoreCase)
			|| string.Equals (name, ExportName, StringComparison.OrdinalIgnoreCase);

		internal Type Type => Nullable.GetUnderlyingType (Info.PropertyType) ?? Info.PropertyType;

		// Turns typed text (or an index) into the property's type; false when it does not fit.
		internal bool TryConvert (object input, out object result)
		{
			result = null;
			try {
				if (input is string s && Type != typeof (string)) {
					if (s.Length == 0 && Info.PropertyType != Type)
						return true;
					if (Type == typeof (bool))
						input = s == "1" || s.Equals ("true", StringComparison.OrdinalIgnoreCase) || s.Equals ("si", StringComparison.OrdinalIgnoreCase);
				}
				result = Convert.ChangeType (input, Type, CultureInfo.InvariantCulture);
				return true;
			} catch (FormatException) {
				return false;
			} catch (OverflowException) {
				return false;
			} catch (InvalidCastException) {
				return false;
			}
		}

		internal void Commit (object entity)
		{
			if (entity != null && Info.CanWrite && (Value != null || !Type.IsValueType || Info.PropertyType != Type))
				Info.SetValue (entity, Value);
		}
	}

	public class TKDataFormGroup : NSObject
	{
		internal readonly string [] PropertyNames;

		public TKDataFormGroup (string headerText, params string [] propertyNames)
		{
			HeaderText = headerText;
			PropertyNames = propertyNames ?? new string [0];
		}

		public string HeaderText { get; set; }
		public TKEntityPropertyGroupView GroupView { get; } = new TKEntityPropertyGroupView ();
		internal List<TKDataFormEditor> Editors { get; private set; }

		internal virtual bool Ignores (string name) => false;

		internal void Build (TKDataForm form, uint index)
		{
			Editors = new List<TKDataFormEditor> ();
			foreach (var name in PropertyNames) {
				var p = Ignores (name) ? null : form.EntityProvider.Property (name);
				if (p == null || Ignores (p.Info.Name) || Ignores (p.ExportName))
					continue;
				var editor = (TKDataFormEditor) Activator.CreateInstance (form.EntityProvider.EditorFor (p));
				editor.Attach (form, p);
				Editors.Add (editor);
				form.Delegate?.UpdateEditor (form, editor, p);
			}
			form.Delegate?.UpdateGroupView (form, GroupView, index);
		}
	}

	public class TKDataFormEntityGroup : TKDataFormGroup
	{
		public TKDataFormEntityGroup (string headerText, params string [] propertyNames) : base (headerText, propertyNames) { }

		public NSSet PropertiesToIgnore { get; set; }

		internal override bool Ignores (string name) =>
			name != null && PropertiesToIgnore is IEnumerable set && set.Cast<object> ().Any (o => o?.ToString () == name);
	}

	public class TKEntityPropertyGroupView : UIView
	{
		public UIButton HeaderButton { get; set; }
	}

	public class TKDataFormDelegate : NSObject
	{
		public virtual void UpdateEditor (TKDataForm dataForm, TKDataFormEditor editor, TKEntityProperty property) { }
		public virtual void UpdateGroupView (TKDataForm dataForm, TKEntityPropertyGroupView groupView, uint groupIndex) { }
	}

	public class TKDataFormValidator : NSObject
	{
		/// <summary>
		/// In this stub ValidationMessage is fixed at null and the form never consults a validator,
		/// whereas Telerik's form shows a validator's message when that validator rejects a value.
		/// </summary>
		public virtual string ValidationMessage => null;
	}

	/// <summary>An editor of one property; the base edits it as text.</summary>
	public class TKDataFormEditor : UIView
	{
		public event EventHandler Tapped;

		internal TKDataForm Form { get; private set; }
		internal TKEntityProperty Property { get; private set; }
		public UILabel PropertyValueLabel { get; } = new UILabel ();
		public object Value => Property?.Value ?? "";

		internal virtual void Attach (TKDataForm form, TKEntityProperty property)
		{
			Form = form;
			Property = property;
			Update ();
		}

		public virtual void Update () => PropertyValueLabel.Text = Property?.FormattedValue;

		internal virtual string Describe () => Property.FormattedValue;

		internal virtual void Tap () => Tapped?.Invoke (this, EventArgs.Empty);

		internal virtual bool Enter (string text) => Set (text);

		// Keeps the new value and writes it to the entity at once.
		internal bool Set (object input)
		{
			if (!Property.TryConvert (input, out var value))
				return false;
			Property.Value = value;
			Property.Commit (Form.EntityProvider?.Entity);
			Update ();
			return true;
		}
	}

	public class TKDataFormTextEditor : TKDataFormEditor { }

	public class TKDataFormNumberEditor : TKDataFormEditor { }

	public class TKDataFormDisclosureEditor : TKDataFormEditor
	{
		public event EventHandler ViewTouchUpInside;

		internal override string Describe () => base.Describe () + "  >";

		internal override void Tap ()
		{
			base.Tap ();
			ViewTouchUpInside?.Invoke (this, EventArgs.Empty);
		}
	}

	/// <summary>Chooses one of Source's titles; an int property keeps the index, a string one the title.</summary>
	public class TKDataFormSegmentedEditor : TKDataFormEditor
	{
		public event EventHandler SelectedSegmentChanged;

		public string [] Source { get; set; }
		public uint SelectedSegmentIndex { get; set; }

		internal override void Attach (TKDataForm form, TKEntityProperty property)
		{
			if (property.Value is int i && i >= 0)
				SelectedSegmentIndex = (uint) i;
			base.Attach (form, property);
		}

		internal override string Describe () =>
			Source == null ? base.Describe () : string.Join (" | ", Source.Select ((s, i) => i == SelectedSegmentIndex ? "<" + s + ">" : s));

		internal override bool Enter (string text) => Source == null ? base.Enter (text) : Choose (IndexOf (Source, text));

		internal bool Choose (uint index)
		{
			if (Source == null || index >= Source.Length || !Set (Property.Type == typeof (string) ? Source [index] : (object) index))
				return false;
			SelectedSegmentIndex = index;
			SelectedSegmentChanged?.Invoke (this, EventArgs.Empty);
			return true;
		}

		internal static uint IndexOf (string [] source, string text)
		{
			int i = Array.FindIndex (source, s => string.Equals (s, text, StringComparison.OrdinalIgnoreCase));
			return i >= 0 ? (uint) i : uint.TryParse (text, out var n) ? n : uint.MaxValue;
		}
	}

	public class TKDataFormPickerEditor : TKDataFormEditor
	{
		public string [] Source { get; set; }

		internal override string Describe () => Source == null ? base.Describe () : Selected () + "  (picker: " + string.Join (", ", Source) + ")";

		string Selected () => Property.Value is int i && Property.Type != typeof (string) ? (i >= 0 && i < Source.Length ? Source [i] : "") : Property.FormattedValue;

		internal override bool Enter (string text)
		{
			if (Source == null)
				return base.Enter (text);
			uint i = TKDataFormSegmentedEditor.IndexOf (Source, text);
			return i < Source.Length && Set (Property.Type == typeof (string) ? Source [i] : (object) i);
		}
	}
}
