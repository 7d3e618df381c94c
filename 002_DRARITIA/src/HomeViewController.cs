/*
 * Home menu: shows the signed-in user's name and role and makes itself the frosted controller's
 * content. Each menu button instantiates its screen from the same storyboard and sets it as that
 * content in its place.
 */
using Foundation;
using System.CodeDom.Compiler;
using UIKit;
using RevealControllerExample;

namespace DRARITIA
{
    partial class HomeViewController : UIViewController
    {
        public HomeViewController(System.IntPtr handle) : base(handle)
        {
        }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();


            // LoginResponse.USUARIO must be set before this view loads; if it is null, this line
            // throws NullReferenceException.
            txtNombreUsuario.Text = LoginResponse.USUARIO.strNombreCompleto;
            txtRole.Text = LoginResponse.USUARIO.strRole;

            AppDelegate.mainFrostedViewController.ContentViewController = this;
        }
        #region Funciones asignadas en Storyboard

        partial void btnCasos_TouchUpInside(UIButton sender)
        {
            // The as cast gives null when the storyboard ID maps to another class, and that null
            // would become the content controller; the three handlers below follow the same
            // pattern.
            CasosViewController vista = this.Storyboard.InstantiateViewController("CasosViewController") as CasosViewController;
            AppDelegate.mainFrostedViewController.ContentViewController = vista;

        }

        partial void BtnLaborDeVenta_TouchUpInside(UIButton sender)
        {
            ASCapturaVisitaViewController vista = this.Storyboard.InstantiateViewController("ASCapturaVisitaViewController") as ASCapturaVisitaViewController;
            AppDelegate.mainFrostedViewController.ContentViewController = vista;
        }

        partial void btnReportes_TouchUpInside(UIButton sender)
        {
            ReportesViewController vista = this.Storyboard.InstantiateViewController("ReportesViewController") as ReportesViewController;
            AppDelegate.mainFrostedViewController.ContentViewController = vista;
        }

        partial void btnSettings_TouchUpInside(UIButton sender)
        {
            SettingsViewController vista = this.Storyboard.InstantiateViewController("SettingsViewController") as SettingsViewController;
            AppDelegate.mainFrostedViewController.ContentViewController = vista;
        }
        #endregion

        void ReleaseDesignerOutlets()
        {
        }
    }
}
