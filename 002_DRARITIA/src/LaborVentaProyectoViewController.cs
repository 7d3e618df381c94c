using System;

using Foundation;
using UIKit;
using TelerikUI;
using System.Linq;
using Newtonsoft.Json;
using XamDialogs;
using ObjCRuntime;
using CoreGraphics;


namespace DRARITIA
{
	public partial class LaborVentaProyectoViewController : TKDataFormViewController
    {
		TKDataFormEntityDataSourceHelper dataSource;
		ValidationDataFormDelegate validationDelegate;
		public LaborVentaNewProyecto info;
		public string[] proyectos;

		public LaborVentaProyectoViewController (IntPtr handle) : base (handle)
        {
		}

		/// <summary>
		/// The project of the visit's order ("pedido") or quote ("cotizado"); the owner keeps this
		/// controller and reads info when the visit is saved.
		/// </summary>
		public LaborVentaProyectoViewController (LaborVentaNewViewController owner, string kind) : base ()
		{
			Title = "Proyecto " + kind;
		}

		public override void ViewDidLoad()
        {
			base.ViewDidLoad();


			var projects = GlobalSettings.DBConnection.Query<DBProyecto>("SELECT * FROM TBLProyecto");
			// Picker entries are project descriptions sorted alphabetically, so the picker's
			// selected index follows this order and not the table's ids.
			proyectos = (from project in projects orderby project.ProyectoDesc select project.ProyectoDesc).ToArray();


            // A fresh entity each time the view loads, so earlier entries are not carried over.
            info = new LaborVentaNewProyecto();

			dataSource = new TKDataFormEntityDataSourceHelper(DataFormView, info);
			dataSource.EditorClass(typeof(TKDataFormPickerEditor), "Proyecto");
			validationDelegate = new ValidationDataFormDelegate();
            // The delegate must be attached before BuildLayout so UpdateEditor runs while the
            // editors are created.
            DataFormView.Delegate = validationDelegate;

			// Property names must match the exported names of LaborVentaNewProyecto; both go in
			// group 0.
			dataSource.AddDataSourceProperty(0, "Proyecto");
			dataSource.AddDataSourceProperty(0, "Metros");
			dataSource.BuildLayout();

			var btnAgregar = new UIButton(UIButtonType.System);
			btnAgregar.SetTitle("Agregar", UIControlState.Normal);
			btnAgregar.TouchUpInside += Agregar;
			View.AddSubview(btnAgregar);
		}

		/// <summary>
		/// Takes the chosen project (the picker gives its place in the sorted list, kept as its id)
		/// and the metres back to the visit.
		/// </summary>
		void Agregar(object sender, EventArgs e)
		{
			dataSource.CommitProperties();
			info.ProyectoId = GlobalSettings.DBConnection.Query<DBProyecto>("SELECT * FROM TBLProyecto").First(p => p.ProyectoDesc == proyectos[info.ProyectoId]).Id;
			DismissViewController(true, null);
		}

		public override void DidReceiveMemoryWarning()
        {
			base.DidReceiveMemoryWarning();
		}

		private class ValidationDataFormDelegate : TKDataFormDelegate {

			public override void UpdateEditor(TKDataForm dataForm, TKDataFormEditor editor, TKEntityProperty property)
            {
				if (property.Name == "Proyecto") {
					var numberEditor = (TKDataFormPickerEditor)editor;
					// Reaches the array through the form's controller because this nested delegate
					// holds no reference to it.
					numberEditor.Source = ((LaborVentaProyectoViewController)dataForm.Controller).proyectos;
				}
			}

			public override void UpdateGroupView(TKDataForm dataForm, TKEntityPropertyGroupView groupView, uint groupIndex)
            {
				// The null-conditional skips groups whose header has no button.
				groupView.HeaderButton?.SetImage (UIImage.FromBundle("Images/checkmark.png"), UIControlState.Normal);
			}
		}
	}
}
