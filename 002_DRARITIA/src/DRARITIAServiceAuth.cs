using System;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;

namespace DRARITIA
{
    public partial class DRARITIAService
    {
        /// <summary>
        /// Blocking sign-in: posts the credentials, keeps the token and loads the current user into
        /// the session; null when the service refuses them or cannot be reached.
        /// </summary>
        public static User Authenticate(string username, string password)
        {
            try
            {
                var login = new Login { usuario = username, password = password, clientType = 2 };
                var response = new HttpClient().PostAsync(url + "/api/usuarios/login", new StringContent(JsonConvert.SerializeObject(login), Encoding.UTF8, "application/json")).Result;
                if (!response.IsSuccessStatusCode)
                    return null;
                App.MyToken = JsonConvert.DeserializeObject<LoginResponse>(response.Content.ReadAsStringAsync().Result).access_token;
                return Utils.GetCurrentUser(username).Result;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
    }
}
