/*
 * Sign-in DTOs: Login is the posted body, LoginResponse the answer with the token. Its statics hold
 * the signed-in user as Home reads it and the shared overlay (the same one as Utils.LoadingOverlay).
 */
using Newtonsoft.Json;
using DRARITIA.Tools;

namespace DRARITIA
{
    public class Login
    {
        public string usuario { get; set; }
        public string password { get; set; }
        public int clientType { get; set; }
    }

    public class Usuario
    {
        [JsonProperty("PersonName")]
        public string strNombreCompleto { get; set; }
        [JsonProperty("RoleName")]
        public string strRole { get; set; }
        [JsonProperty("RoleId")]
        public int intRole { get; set; }
    }

    public class LoginResponse
    {
        public string access_token { get; set; }

        public static Usuario USUARIO;
        public static bool returnCatalog;
        public static LoadingOverlay LoadingOverlay
        {
            get { return Utils.LoadingOverlay; }
            set { Utils.LoadingOverlay = value; }
        }
    }

    public static class CurrentUser
    {
        public static int TipoUsuario;
    }
}
