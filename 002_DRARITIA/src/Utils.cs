/*
 * The shell's REST calls to the app service at URL_BASE with the bearer TOKEN from sign-in: the
 * current user, cases into the local store, the catalogues, the Bandeja lists and the indicators.
 * Each download keeps its list in a static field here. LoadingOverlay is the one shared overlay.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json;
using DRARITIA.Tools;

namespace DRARITIA
{
    /// <summary>
    /// This is one entry of a /api/catalogos list, filled from the JSON by Newtonsoft, which
    /// matches the names Id and Descripcion without regard to case.
    /// </summary>
    public class Catalogo
    {
        public int Id { get; set; }
        public string Descripcion { get; set; }
    }

    public static class Utils
    {
        /// <summary>
        /// This is read once, when the class is first used. The paths below are appended to it as
        /// they stand, so a base ending in "/" gives addresses such as "//api/casos".
        /// </summary>
        public static string URL_BASE = Environment.GetEnvironmentVariable("DRARITIA_API_URL") ?? "http://127.0.0.1:5080";
        /// <summary>
        /// GetJson reads this on every request, so a token set after sign-in applies from the next
        /// call on.
        /// </summary>
        public static string TOKEN;
        public static LoadingOverlay LoadingOverlay;
        public static string strCanal = "";

        /// <summary>
        /// Each list stays null until its Get method has finished once. Each later download assigns
        /// a new list, so a reference taken earlier keeps the old data.
        /// </summary>
        public static List<Catalogo> Canales, Estados, Estatus, ICTelefonico, PuntosDeContacto, Relaciones, TipoCanales, TiposDeActividad, Pais, Ciudad, Modelos;
        public static List<DBCaso> BandejaA, BandejaC, BandejaE;
        // GetIndicadores refills this same list, so a reader that took it earlier sees the download.
        public static List<Indicador> Indicadores = new List<Indicador>();
        /// <summary>
        /// Unlike Indicadores, this list is replaced by a new one on each download, and it stays
        /// null before the first.
        /// </summary>
        public static List<Indicador> IndicadoresPorUsuario;

        /// <summary>
        /// A new HttpClient is made for each call and disposed when it returns.
        /// EnsureSuccessStatusCode throws on any non-success status, so a failed download escapes
        /// to the caller before any field is assigned.
        /// </summary>
        static async Task<string> GetJson(string path)
        {
            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", TOKEN);
                var response = await client.GetAsync(URL_BASE + path);
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadAsStringAsync();
            }
        }

        static async Task<T> Get<T>(string path)
        {
            // A body that is JSON null deserializes to null, which the catalogue and Bandeja
            // methods then store as their list.
            return JsonConvert.DeserializeObject<T>(await GetJson(path));
        }

        /// <summary>
        /// The one answer is deserialized twice, as User and as Usuario. The session entries that
        /// WSApiCall reads come from the User copy, and the role comes from the Usuario copy.
        /// Uri.EscapeDataString throws on a null usuario before any request is made.
        /// </summary>
        public static async Task<User> GetCurrentUser(string usuario)
        {
            var json = await GetJson("/api/usuarios/current?usuario=" + Uri.EscapeDataString(usuario));
            var user = JsonConvert.DeserializeObject<User>(json);
            LoginResponse.USUARIO = JsonConvert.DeserializeObject<Usuario>(json);
            App.InMemorySettings["loggedUser"] = user;
            App.InMemorySettings["sessionVendedorId"] = user.PersonId.ToString();
            Utilities.UserCurrent = user;
            CurrentUser.TipoUsuario = LoginResponse.USUARIO.intRole;
            Application.strJefeVentaComercial = usuario;
            return user;
        }

        public static async Task GetCasos(int from, int count)
        {
            // from and count go into the query as they are. The answered cases go straight into
            // the local store through DataSync.dbhelper, and nothing is kept in this class.
            DataSync.dbhelper.AddCaso(await Get<List<DBCaso>>("/api/casos?from=" + from + "&count=" + count));
        }

        public static async Task GetCanales() { Canales = await Get<List<Catalogo>>("/api/catalogos/Canales"); }
        public static async Task GetEstados() { Estados = await Get<List<Catalogo>>("/api/catalogos/Estados"); }
        public static async Task GetEstatus() { Estatus = await Get<List<Catalogo>>("/api/catalogos/Estatus"); }
        public static async Task GetICTelefonico() { ICTelefonico = await Get<List<Catalogo>>("/api/catalogos/ICTelefonico"); }
        public static async Task GetPuntosDeContacto() { PuntosDeContacto = await Get<List<Catalogo>>("/api/catalogos/PuntosDeContacto"); }
        public static async Task GetRelaciones() { Relaciones = await Get<List<Catalogo>>("/api/catalogos/Relaciones"); }
        public static async Task GetTipoCanales() { TipoCanales = await Get<List<Catalogo>>("/api/catalogos/TipoCanales"); }
        public static async Task GetTiposDeActividad() { TiposDeActividad = await Get<List<Catalogo>>("/api/catalogos/TiposDeActividad"); }
        public static async Task GetPais() { Pais = await Get<List<Catalogo>>("/api/catalogos/Pais"); }
        public static async Task GetCiudad() { Ciudad = await Get<List<Catalogo>>("/api/catalogos/Ciudad"); }
        public static async Task GetModelos() { Modelos = await Get<List<Catalogo>>("/api/catalogos/Modelos"); }

        public static async Task GetBandejaA() { BandejaA = await Get<List<DBCaso>>("/api/bandeja/A"); }
        public static async Task GetBandejaC() { BandejaC = await Get<List<DBCaso>>("/api/bandeja/C"); }
        public static async Task GetBandejaE() { BandejaE = await Get<List<DBCaso>>("/api/bandeja/E"); }

        public static async Task GetIndicadores()
        {
            // The download finishes before Clear runs, so a failed call leaves the old items in
            // place. On success the same list object is emptied and refilled.
            var lista = await Get<List<Indicador>>("/api/indicadores");
            Indicadores.Clear();
            Indicadores.AddRange(lista);
        }

        public static async Task GetIndicadoresPorUsuario(string user, string oficina, string canal, string jefe)
        {
            // Only user is escaped. oficina, canal and jefe are appended to the query as they
            // stand.
            IndicadoresPorUsuario = await Get<List<Indicador>>("/api/indicadores/" + Uri.EscapeDataString(user) + "?oficina=" + oficina + "&canal=" + canal + "&jefe=" + jefe);
        }
    }
}
