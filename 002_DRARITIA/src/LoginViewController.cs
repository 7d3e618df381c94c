/*
 * Sign-in screen. PerformLogin rejects empty fields and posts the credentials as JSON to the login
 * endpoint. On success it stores the access token, shows the shared overlay, and fetches the
 * current user and the first cases. It then starts the catalogue downloads in the background and
 * swaps in the home screen without waiting for them. LoadCatalogues runs the downloads one after
 * another and hides the overlay when the chain ends. ViewDidLoad also starts those downloads when
 * LoginResponse.returnCatalog is set.
 */
using Foundation;
using System;
using System.CodeDom.Compiler;
using UIKit;
using Newtonsoft.Json;
using System.Net.Http;
using System.Threading.Tasks;
using System.Net.Http.Headers;

namespace DRARITIA
{
    partial class LoginViewController : UIViewController
    {
        public LoginViewController(IntPtr handle) : base(handle)
        {
        }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();

            // Hide Navigation bar
            NavigationController?.SetNavigationBarHidden(true, false);
            AppDelegate.mainWindowManager.Push();
            // The flag is cleared before loading, so the next time this screen loads it shows
            // Update Data Base and skips the download.
            if (LoginResponse.returnCatalog == true)
            {
                btnTouchId.SetTitle("Touch Id", UIControlState.Normal);
                LoginResponse.returnCatalog = false;

                LoadCatalogues();
            }
            else
            {
                btnTouchId.SetTitle("Update Data Base", UIControlState.Normal);
            }
        }

        private async void PerformLogin()
        {
            // Only exactly empty text is rejected; whitespace-only input is sent to the server.
            if(txtUsuario.Text == "" || txtPassword.Text=="" )
            {
                UIAlertController errorAlertController = UIAlertController.Create("Advertencia", "Ingrese un usuario y una contraseña.", UIAlertControllerStyle.Alert);
                errorAlertController.AddAction(UIAlertAction.Create("Ok", UIAlertActionStyle.Default, null));
                PresentViewController(errorAlertController, true, null);
            }
            else
            {
                Login login = new Login { usuario = txtUsuario.Text, password = txtPassword.Text, clientType=2 };

                using (var httpClient = new HttpClient())
                try
                {
                    var json = JsonConvert.SerializeObject(login);

                    var stringContent = new StringContent(json, System.Text.Encoding.UTF8, "application/json");

                    // A non-success status shows the credentials alert below; a network failure
                    // throws from this await instead, and shows the connection alert.
                    var response = await httpClient.PostAsync(Utils.URL_BASE + "/api/usuarios/login", stringContent);

                    if (response.IsSuccessStatusCode)
                    {
                        var loginResponse = await response.Content.ReadAsStringAsync();
                        var res = JsonConvert.DeserializeObject<LoginResponse>(loginResponse);
                        Utils.TOKEN = res.access_token;
                        // Stays up until the continuation in LoadCatalogues hides it.
                        UIApplication.SharedApplication.KeyWindow.AddSubview(LoginResponse.LoadingOverlay = new Tools.LoadingOverlay(UIScreen.MainScreen.Bounds, "Cargando"));
                        LoginResponse.LoadingOverlay.Show(UIScreen.MainScreen.Bounds, "Cargando", (nfloat)0.8);
                        await Utils.GetCurrentUser(txtUsuario.Text);
                        await Utils.GetCasos(0, 10);
                        await new DataSync().SyncAll();

                        // LoadCatalogues starts its own task and returns at once. This outer task
                        // therefore finishes immediately, and login continues while catalogues are
                        // still downloading; the continuation is empty.
                        System.Threading.Tasks.Task.Run(() =>
                        {
                            LoadCatalogues();
                        }).ContinueWith((r) => {
                        });

                        // Requests the same user a second time; FinishLogin receives it but does
                        // not read it.
                        User user = await Utils.GetCurrentUser(login.usuario);
                        FinishLogin(user);
                    }
                    else
                    {
                        // incorrect credentials
                        UIAlertController errorAlertController = UIAlertController.Create("Advertencia", "Verifique su usuario y contraseña.", UIAlertControllerStyle.Alert);
                        errorAlertController.AddAction(UIAlertAction.Create("Ok", UIAlertActionStyle.Default, null));
                        PresentViewController(errorAlertController, true, null);
                    }
                }
                catch (Exception)
                {
                    // The service could not be reached, or a follow-up call failed.
                    LoginResponse.LoadingOverlay?.Hide();
                    UIAlertController errorAlertController = UIAlertController.Create("Advertencia", "No se pudo conectar con el servidor.", UIAlertControllerStyle.Alert);
                    errorAlertController.AddAction(UIAlertAction.Create("Ok", UIAlertActionStyle.Default, null));
                    PresentViewController(errorAlertController, true, null);
                }
                
            }
        }

        private void FinishLogin(User user)
        {
            AppDelegate.mainFrostedView.LimitMenuViewSize = true;

              //update screen
              UIStoryboard storyboard = UIStoryboard.FromName("Main", null);
              // The as cast yields null if the storyboard ID maps to another class.
              HomeViewController view = storyboard.InstantiateViewController("HomeViewController") as HomeViewController;
              AppDelegate.mainWindowManager.ShowForegroundViewController(view, true);

           
        }

        private void LoadCatalogues()
        {
            // Each download awaits the previous one, so a failure stops the remaining ones.
            // ContinueWith runs whether the chain completed or faulted, so the overlay is hidden
            // either way, on the main thread.
            Task.Run(async () => {
                await Utils.GetCanales();
                await Utils.GetEstados();
                await Utils.GetEstatus();
                await Utils.GetICTelefonico();
                await Utils.GetPuntosDeContacto();
                await Utils.GetRelaciones();
                await Utils.GetTipoCanales();
                await Utils.GetTiposDeActividad();
                await Utils.GetPais();
                await Utils.GetCiudad();
                await Utils.GetModelos();
            }).ContinueWith((r) => {
                InvokeOnMainThread(() => LoginResponse.LoadingOverlay.Hide());
            });
        }


        #region User Actions

        partial void btnEntrar_TouchUpInside(UIButton sender)
        {

           
            PerformLogin();
        }

        #endregion

        




        void ReleaseDesignerOutlets()
        {
        }
    }
}
