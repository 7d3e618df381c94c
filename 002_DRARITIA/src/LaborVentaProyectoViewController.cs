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
			validationDelegate = new ValidationDataFormDelegate();
            // The delegate must be attached before BuildLayout so UpdateEditor runs while the
            // editors are created.
            DataFormView.Delegate = validationDelegate;

			// Property names must match the C# members of LaborVentaNewProyecto; both go in group
			// 0.
			dataSource.AddDataSourceProperty(0, "ProyectoId");
			dataSource.AddDataSourceProperty(0, "Metros");
			dataSource.BuildLayout();

		}

		public override void DidReceiveMemoryWarning()
        {
			base.DidReceiveMemoryWarning();
		}

		private class ValidationDataFormDelegate : TKDataFormDelegate {

			public override void UpdateEditor(TKDataForm dataForm, TKDataFormEditor editor, TKEntityProperty property)
            {
				if (property.Name == "ProyectoId") {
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
