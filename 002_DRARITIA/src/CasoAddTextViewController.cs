/*
 * A form screen for typing a new case comment. ViewDidLoad binds a fresh CasoNewCommentInfo to the
 * Telerik data form in a single-column grid and hides its Estado property, and the Agregar button
 * drives the rest. On tap the form is validated and its properties are committed. The count of
 * properties that have a formatted value then decides whether the screen simply closes or first
 * shows a success alert. Either way the screen is left by popping the shared main navigation
 * controller.
 */
using Foundation;
using System;
using UIKit;
using CoreGraphics;
using TelerikUI;
using XamDialogs;
using ObjCRuntime;

namespace DRARITIA
{
    [Register("CasoAddTextViewController")]
    public partial class CasoAddTextViewController : TKDataFormViewController
    {
        /// <summary>
        /// The object the form edits; it is handed to the data source helper and replaced by a new
        /// instance on every ViewDidLoad.
        /// </summary>
        CasoNewCommentInfo info;
        TKDataFormEntityDataSourceHelper dataSource;
        ValidationDataFormDelegate validationDelegate;

        public CasoAddTextViewController(IntPtr handle) : base(handle)
        {
        }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();
            this.NavigationItem.Title = "Agregar comentario";

            ButtonEdit.TouchUpInside += ButtonEdit_TouchUpInside;
            ButtonEdit.SetTitle("Agregar", UIControlState.Normal);

            CasoNewCommentInfo obj = new CasoNewCommentInfo();
          
        validationDelegate = new ValidationDataFormDelegate(this);

            this.DataView.Delegate = validationDelegate;
            info = obj;

            this.dataSource = new TKDataFormEntityDataSourceHelper(this.DataView, TKDataFormEntityHelperLayoutStyle.LayoutGrid);
            this.dataSource.NumberOfColumnsInGridLayout = TKDataFormEntityHelperLayoutGridStyle.One;
            this.dataSource.SetDataObject(info);

            // Groups[0] needs the helper to have built at least one group, and the explicit cast
            // below throws if that group is not an entity group.
            TKDataFormGroup group = DataView.Groups[0];

            group.HeaderText = "Nuevo comentario";

            TKDataFormEntityGroup entityGroup = (TKDataFormEntityGroup)group;
            entityGroup.PropertiesToIgnore = NSSet.MakeNSObjectSet<NSString>(new NSString[] { (NSString)"Estado" });


        }

        public override void ViewDidAppear(bool animated)
        {
            base.ViewDidAppear(animated);
        }

        public override void ViewDidDisappear(bool animated)
        {
            base.ViewDidDisappear(animated);
        }

        void ReleaseDesignerOutlets()
        {
        }
        class ValidationDataFormDelegate : TKDataFormDelegate
        {
            CasoAddTextViewController owner;

            public ValidationDataFormDelegate(CasoAddTextViewController owner)
            {
                this.owner = owner;
            }

            public override void UpdateEditor(TKDataForm dataForm, TKDataFormEditor editor, TKEntityProperty property)
            {
            }

            public override void UpdateGroupView(TKDataForm dataForm, TKEntityPropertyGroupView groupView, uint groupIndex)
            {
            }

        }
        void ButtonEdit_TouchUpInside(object sender, EventArgs e)
        {
            DataView.Validate();
            // Counts committed properties whose FormattedValue is not null. For example, one
            // filled field gives 1, which takes the branch below and pops the screen with no
            // message, while two filled fields give 2 and reach the success alert.
            int validatedCommentsCount = 0;
            foreach (TKEntityProperty item in dataSource.CommitProperties())
            {
                if (item.FormattedValue != null)
                {
                    validatedCommentsCount++;
                }
            }
            if (validatedCommentsCount == 0 || validatedCommentsCount == 1)
            {
                AppDelegate.mainNavigationController.PopViewController(true);
                return;
            }
            UIAlertController okAlertController = UIAlertController.Create("Comentario agregado exitosamente", "", UIAlertControllerStyle.Alert);
            // The pop runs only when Ok is tapped, so the form stays underneath until the alert is
            // dismissed.
            okAlertController.AddAction(UIAlertAction.Create("Ok", UIAlertActionStyle.Default, (alert) => { AppDelegate.mainNavigationController.PopViewController(true); }));

            // Present Alert
            PresentViewController(okAlertController, true, null);
        }

    }
}
