/*
 * A MonoTouch.Dialog settings screen with one section holding a Pasword row whose tap handler is
 * empty and a red Logout row that presents the login screen. Setup builds the rows and then starts
 * a catalogue refresh without waiting for it. LoadReports shows the shared overlay, downloads
 * cases and the three Bandeja lists in order, and hides it.
 */
using Foundation;
using MonoTouch.Dialog;
using System;
using System.CodeDom.Compiler;
using UIKit;
using System.Diagnostics;
using RevealControllerExample;

namespace DRARITIA
{

    [Register("SettingsViewController")]
    partial class SettingsViewController : DialogViewController
    {
        public SettingsViewController(IntPtr handle) : base(handle)
        {
        }


        public override async void ViewDidLoad()
        {
            base.ViewDidLoad();
            Setup();
        }

        public void Setup()
        {
            var menu = new RootElement("Configuracion General")
            {
                new Section ("Config 1")
                {

                    new StyledStringElement ("Pasword")
                    {
                        Accessory = UITableViewCellAccessory.DisclosureIndicator,
                        Alignment = UITextAlignment.Center,
                        BackgroundColor = UIColor.Clear,
                        Tapped = async ()=>
                        {
                        }
                    },
                    new StyledStringElement ("Logout")
                    {
                        Accessory = UITableViewCellAccessory.DisclosureIndicator,
                        Alignment = UITextAlignment.Center,
                        BackgroundColor = UIColor.Red,
                        Tapped = ()=>
                        {
                            // Errors while instantiating or presenting are written to debug output
                            // and then rethrown, so they still surface.
                            try
                            {
                                UIStoryboard storyboard = UIStoryboard.FromName("Main",null);
                                LoginViewController view = storyboard.InstantiateViewController("LoginViewController") as LoginViewController;
                                // Logout presents the login screen modally over the frosted
                                // controller rather than replacing it.
                                AppDelegate.mainFrostedViewController.PresentViewController (view, true, null);
                            }
                            catch (Exception ex)
                            {
                                Debug.WriteLine(ex);
                                throw;
                            }
                        }
                    }
                }
            };

            Root = menu;


            // LoadCatalogues is async void, so Setup returns before the downloads finish; this
            // list omits the Pais, Ciudad and Modelos calls made at login.
            LoadCatalogues();

        }

        // Load catalogues from API
        private async void LoadCatalogues()
        {
            await Utils.GetCanales();
            await Utils.GetEstados();
            await Utils.GetEstatus();
            await Utils.GetICTelefonico();
            await Utils.GetPuntosDeContacto();
            await Utils.GetRelaciones();
            await Utils.GetTipoCanales();
            await Utils.GetTiposDeActividad();
        }

        async void LoadReports(object sender, EventArgs e)
        {
            this.InvokeOnMainThread(() => {
                Utils.LoadingOverlay.Show(UIScreen.MainScreen.Bounds, "Descargando datos. Espere por favor.", (nfloat)0.8);
            });

            // Full load from API.
            await Utils.GetCasos(0, 1000);
            await Utils.GetBandejaA();
            await Utils.GetBandejaC();
            await Utils.GetBandejaE();
            // Reached only if all four downloads succeed; an exception from any of them leaves the
            // overlay on screen.
            Utils.LoadingOverlay.Hide();

        }



        void ReleaseDesignerOutlets()
        {
        }
    }
}
