/*
 * Wraps the remote REST service in static async calls. Each GET builds a URI from the base url
 * plus path segments, sends App.MyToken as a bearer header, reads the body as a string and
 * deserializes it with Newtonsoft into a list of the matching record type. Many calls read the
 * signed-in User from App.InMemorySettings["loggedUser"] and append a user id query parameter. Two
 * POST calls upload WSCaso and WSLaborVenta lists and return per-item results. Each list-returning
 * call catches every exception and returns null, so callers cannot tell network, HTTP status and
 * JSON failures apart.
 */
using System;
using System.Net;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DRARITIA
{
    #region auth

    public partial class DRARITIAService
    {
        /// <summary>
        /// Base address for every request, the one service setting (Utils.URL_BASE); each URI is
        /// built by plain concatenation with no separator check.
        /// </summary>
        public static string url { get { return Utils.URL_BASE; } set { Utils.URL_BASE = value; } }

        /// <summary>
        /// Held in a static field; AuthenticateAsync runs it on a pool thread.
        /// </summary>
        static Func<string, string, User> AuthenticateM;

        #region masterdatasync

        /// <summary>
        /// Path is /GetCarteraSnapshot/{vendedorId}/{mes}/{año}. Unlike the calls that test
        /// PersonId, the userId query is added whenever the sessionVendedorId setting is non-empty;
        /// with PersonId 12 and a non-empty setting the URI ends in ?userId=12.
        /// </summary>
        async public static Task<List<WSCarteraSnapshot>> GetCarteraSnapshotsAsync(string vendedorId, string mes, string año)
        {
            try
            {
                User usr = App.InMemorySettings["loggedUser"] as User;
                var client = new HttpClient();
                // mes and año are already strings, so ToString() returns the same text; all values
                // are concatenated without URL encoding. usr is dereferenced only when
                // sessionVendedorId is non-empty, so a missing loggedUser fails this call only in
                // that case.
                var uri = new Uri(DRARITIAService.url + "/GetCarteraSnapshot/" + vendedorId + "/" + mes.ToString() + "/" + año.ToString() + (!string.IsNullOrEmpty(App.InMemorySettings["sessionVendedorId"].ToString()) ? "?userId=" + usr.PersonId : ""));
                // One minute; a slower reply makes HttpClient throw TaskCanceledException, which
                // the catch turns into null.
                client.Timeout = new System.TimeSpan(0, 1, 0);
                // App.MyToken is read on every call, so a changed token applies to the next
                // request.
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", App.MyToken);
                // A non-success status code makes GetStringAsync throw HttpRequestException, which
                // also ends in the catch.
                var content = await client.GetStringAsync(uri);
                if (content == null)
                    return null;
                // A body of [] gives an empty list while a body of null gives null, so a null
                // result does not always mean the request failed.
                return JsonConvert.DeserializeObject<List<WSCarteraSnapshot>>(content);
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Worked example: PersonId 42 gives url + "/GetCasos?UserId=42"; PersonId 0 or below gives
        /// url + "/GetCasos" with no user filter.
        /// </summary>
        async public static Task<List<DBCaso>> GetCasosAsync()
        {
            try
            {
                // as User yields null when the entry is not a User; usr.PersonId then throws
                // NullReferenceException, and the catch returns null.
                User usr = App.InMemorySettings["loggedUser"] as User;
                var client = new HttpClient();
                var uri = new Uri(DRARITIAService.url + "/GetCasos" + (usr.PersonId > 0 ? "?UserId=" + usr.PersonId : ""));
                // Five minutes; only this call and GetLaboresVentaAsync allow that long, the other
                // master-data calls allow one minute.
                client.Timeout = new System.TimeSpan(0, 5, 0);
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", App.MyToken);
                var content = await client.GetStringAsync(uri);
                if (content == null)
                    return null;
                return JsonConvert.DeserializeObject<List<DBCaso>>(content);
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// The path puts mercadoId before vendedorId, the reverse of the parameter order:
        /// /GetClientesPedidos/{mercadoId}/{vendedorId}, plus ?userId= when PersonId is positive.
        /// </summary>
        async public static Task<List<WSCliente>> GetClientesAsync(string vendedorId, string mercadoId)
        {
            try
            {
                User usr = App.InMemorySettings["loggedUser"] as User;
                var client = new HttpClient();
                var uri = new Uri(DRARITIAService.url + "/GetClientesPedidos/" + mercadoId + "/" + vendedorId + (usr.PersonId > 0 ? "?userId=" + usr.PersonId : ""));
                client.Timeout = new System.TimeSpan(0, 1, 0);
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", App.MyToken);
                var content = await client.GetStringAsync(uri);
                if (content == null)
                    return null;
                return JsonConvert.DeserializeObject<List<WSCliente>>(content);
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        async public static Task<List<DBFormaContacto>> GetFormasContactoAsync()
        {
            try
            {
                User usr = App.InMemorySettings["loggedUser"] as User;
                var client = new HttpClient();
                // The query key is UserId here but userId in some other calls; each call sends the
                // casing it has.
                var uri = new Uri(DRARITIAService.url + "/GetFormasContacto" + (usr.PersonId > 0 ? "?UserId=" + usr.PersonId : ""));
                client.Timeout = new System.TimeSpan(0, 1, 0);
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", App.MyToken);
                var content = await client.GetStringAsync(uri);
                if (content == null)
                    return null;
                return JsonConvert.DeserializeObject<List<DBFormaContacto>>(content);
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Same URI rule as GetCarteraSnapshotsAsync, userId added when sessionVendedorId is
        /// non-empty, but with the five-minute timeout of GetCasosAsync.
        /// </summary>
        async public static Task<List<DBLaborVenta>> GetLaboresVentaAsync(string vendedorId, string mes, string año)
        {
            try
            {
                User usr = App.InMemorySettings["loggedUser"] as User;
                var client = new HttpClient();
                var uri = new Uri(DRARITIAService.url + "/GetLaboresVenta/" + vendedorId + "/" + mes.ToString() + "/" + año.ToString() + (!string.IsNullOrEmpty(App.InMemorySettings["sessionVendedorId"].ToString()) ? "?userId=" + usr.PersonId : ""));
                client.Timeout = new System.TimeSpan(0, 5, 0);
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", App.MyToken);
                var content = await client.GetStringAsync(uri);
                if (content == null)
                    return null;
                return JsonConvert.DeserializeObject<List<DBLaborVenta>>(content);
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Path is /GetMercados/{vendedorId}, with ?userId= only when PersonId is above zero.
        /// </summary>
        async public static Task<List<WSMercado>> GetMercadosAsync(string vendedorId)
        {
            try
            {
                User usr = App.InMemorySettings["loggedUser"] as User;
                var client = new HttpClient();
                var uri = new Uri(DRARITIAService.url + "/GetMercados/" + vendedorId + (usr.PersonId > 0 ? "?userId=" + usr.PersonId : ""));
                client.Timeout = new System.TimeSpan(0, 1, 0);
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", App.MyToken);
                var content = await client.GetStringAsync(uri);
                if (content == null)
                    return null;
                return JsonConvert.DeserializeObject<List<WSMercado>>(content);
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Takes no arguments; only the signed-in user's PersonId changes the request.
        /// </summary>
        async public static Task<List<WSPromocion>> GetPromocionesAsync()
        {
            try
            {
                User usr = App.InMemorySettings["loggedUser"] as User;
                var client = new HttpClient();
                var uri = new Uri(DRARITIAService.url + "/GetPromociones" + (usr.PersonId > 0 ? "?userId=" + usr.PersonId : ""));
                client.Timeout = new System.TimeSpan(0, 1, 0);
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", App.MyToken);
                var content = await client.GetStringAsync(uri);
                if (content == null)
                    return null;
                return JsonConvert.DeserializeObject<List<WSPromocion>>(content);
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        async public static Task<List<DBProyecto>> GetProyectosAsync()
        {
            try
            {
                User usr = App.InMemorySettings["loggedUser"] as User;
                var client = new HttpClient();
                var uri = new Uri(DRARITIAService.url + "/GetProyectos" + (usr.PersonId > 0 ? "?UserId=" + usr.PersonId : ""));
                client.Timeout = new System.TimeSpan(0, 1, 0);
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", App.MyToken);
                var content = await client.GetStringAsync(uri);
                if (content == null)
                    return null;
                return JsonConvert.DeserializeObject<List<DBProyecto>>(content);
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// The endpoint segment is GetProyectoTipos even though the method name says
        /// ProyectosTipos.
        /// </summary>
        async public static Task<List<DBProyectoTipo>> GetProyectosTiposAsync()
        {
            try
            {
                User usr = App.InMemorySettings["loggedUser"] as User;
                var client = new HttpClient();
                var uri = new Uri(DRARITIAService.url + "/GetProyectoTipos" + (usr.PersonId > 0 ? "?UserId=" + usr.PersonId : ""));
                client.Timeout = new System.TimeSpan(0, 1, 0);
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", App.MyToken);
                var content = await client.GetStringAsync(uri);
                if (content == null)
                    return null;
                return JsonConvert.DeserializeObject<List<DBProyectoTipo>>(content);
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        async public static Task<List<DBRangoInventario>> GetRangosInventariosAsync()
        {
            try
            {
                User usr = App.InMemorySettings["loggedUser"] as User;
                var client = new HttpClient();
                // The endpoint segment is GetRangosInventario, singular Inventario.
                var uri = new Uri(DRARITIAService.url + "/GetRangosInventario" + (usr.PersonId > 0 ? "?UserId=" + usr.PersonId : ""));
                client.Timeout = new System.TimeSpan(0, 1, 0);
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", App.MyToken);
                var content = await client.GetStringAsync(uri);
                if (content == null)
                    return null;
                return JsonConvert.DeserializeObject<List<DBRangoInventario>>(content);
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        async public static Task<List<WSRegion>> GetRegionesAsync()
        {
            try
            {
                User usr = App.InMemorySettings["loggedUser"] as User;
                var client = new HttpClient();
                var uri = new Uri(DRARITIAService.url + "/GetRegiones" + (usr.PersonId > 0 ? "?userId=" + usr.PersonId : ""));
                client.Timeout = new System.TimeSpan(0, 1, 0);
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", App.MyToken);
                var content = await client.GetStringAsync(uri);
                if (content == null)
                    return null;
                return JsonConvert.DeserializeObject<List<WSRegion>>(content);
            }
            catch (Exception ex)
            {
                // This is the one call here that hands the exception to Xamarin.Insights before
                // returning null; the others return null without reporting.
                Xamarin.Insights.Report(ex);
                return null;
            }
        }

        async public static Task<List<DBStatusAtencion>> GetStatusAtencionAsync()
        {
            try
            {
                User usr = App.InMemorySettings["loggedUser"] as User;
                var client = new HttpClient();
                var uri = new Uri(DRARITIAService.url + "/GetStatusAtencion" + (usr.PersonId > 0 ? "?UserId=" + usr.PersonId : ""));
                client.Timeout = new System.TimeSpan(0, 1, 0);
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", App.MyToken);
                var content = await client.GetStringAsync(uri);
                if (content == null)
                    return null;
                return JsonConvert.DeserializeObject<List<DBStatusAtencion>>(content);
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        async public static Task<List<DBTipoProspecto>> GetTiposProspectoAsync()
        {
            try
            {
                User usr = App.InMemorySettings["loggedUser"] as User;
                var client = new HttpClient();
                var uri = new Uri(DRARITIAService.url + "/GetTiposProspecto" + (usr.PersonId > 0 ? "?UserId=" + usr.PersonId : ""));
                client.Timeout = new System.TimeSpan(0, 1, 0);
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", App.MyToken);
                var content = await client.GetStringAsync(uri);
                if (content == null)
                    return null;
                return JsonConvert.DeserializeObject<List<DBTipoProspecto>>(content);
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        #endregion

        #region Users

        /// <summary>
        /// Needs no loggedUser entry and sends no user filter; the mercado value becomes the last
        /// path segment of /getusers/.
        /// </summary>
        async public static Task<List<User>> GetUsersAsync(string mercado)
        {
            try
            {
                var client = new HttpClient();
                var uri = new Uri(DRARITIAService.url + "/getusers/" + mercado);
                client.Timeout = new System.TimeSpan(0, 1, 0);
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", App.MyToken);
                var content = await client.GetStringAsync(uri);
                if (content == null)
                    return null;
                var items = JsonConvert.DeserializeObject<List<User>>(content);
                // items ?? null returns items unchanged, so a JSON null body still gives null.
                return items ?? null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        #endregion

        #region Dashboard

        /// <summary>
        /// year and month are ints joined in default format, so month 3 becomes the segment 3, not
        /// 03; this call reads no settings and sends no user filter.
        /// </summary>
        public async static Task<List<WSVentasAnualesCliente>> GetWSVentasAnualesCliente(string vendedorId, int year, int month)
        {
            try
            {
                var client = new HttpClient();
                var uri = new Uri(DRARITIAService.url + "/GetVentasAnualesCliente/" + vendedorId + "/" + year + "/" + month);
                // TimeSpan(0, 1, 5) is one minute five seconds, the timeout of all four dashboard
                // calls.
                client.Timeout = new System.TimeSpan(0, 1, 5);
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", App.MyToken);
                var content = await client.GetStringAsync(uri);
                if (content == null)
                    return null;
                return JsonConvert.DeserializeObject<List<WSVentasAnualesCliente>>(content);
            }
            catch (Exception ex)
            {

                return null;
            }
        }

        /// <summary>
        /// The only dashboard call with a user filter, following the sessionVendedorId rule; with
        /// an empty setting usr is never dereferenced.
        /// </summary>
        public async static Task<List<WSVentasAnualesMercado>> GetWSVentasAnualesMercado(int year, int month)
        {
            try
            {
                User usr = App.InMemorySettings["loggedUser"] as User;
                var client = new HttpClient();
                var uri = new Uri(DRARITIAService.url + "/GetVentasAnualesMercado/" + year + "/" + month + (!string.IsNullOrEmpty(App.InMemorySettings["sessionVendedorId"].ToString()) ? "?userId=" + usr.PersonId : ""));
                client.Timeout = new System.TimeSpan(0, 1, 5);
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", App.MyToken);
                var content = await client.GetStringAsync(uri);
                if (content == null)
                    return null;
                return JsonConvert.DeserializeObject<List<WSVentasAnualesMercado>>(content);
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        public async static Task<List<WSVentasAnualesRegion>> GetWSVentasAnualesRegion(string mercadoId, int year, int month)
        {
            try
            {
                var client = new HttpClient();
                // Path is /GetVentasAnualesRegion/{mercadoId}/{year}/{month}, with no query
                // string.
                var uri = new Uri(DRARITIAService.url + "/GetVentasAnualesRegion/" + mercadoId + "/" + year + "/" + month);
                client.Timeout = new System.TimeSpan(0, 1, 5);
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", App.MyToken);
                var content = await client.GetStringAsync(uri);
                if (content == null)
                    return null;
                return JsonConvert.DeserializeObject<List<WSVentasAnualesRegion>>(content);
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        public async static Task<List<WSVentasAnualesVendedor>> GetWSVentasAnualesVendedor(string regionId, int year, int month)
        {
            try
            {
                var client = new HttpClient();
                // Path is /GetVentasAnualesVendedor/{regionId}/{year}/{month}, with no query
                // string.
                var uri = new Uri(DRARITIAService.url + "/GetVentasAnualesVendedor/" + regionId + "/" + year + "/" + month);
                client.Timeout = new System.TimeSpan(0, 1, 5);
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", App.MyToken);
                var content = await client.GetStringAsync(uri);
                if (content == null)
                    return null;
                return JsonConvert.DeserializeObject<List<WSVentasAnualesVendedor>>(content);
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        #endregion

        /// <summary>
        /// Returns at once; Authenticate runs on a thread-pool thread through AuthenticateM, and
        /// the result reaches the caller only through callback.
        /// </summary>
        public static void AuthenticateAsync(string username, string password, Action<User> callback = null)
        {
            AuthenticateM = Authenticate;
            // The Task is not kept, so nobody can await it; callback runs on the pool thread, not
            // the caller's, and if Authenticate throws, callback is not called.
            Task.Run(() =>
            {
                User user = AuthenticateM(username, password);

                // With no callback the user is computed and dropped.
                if (callback != null)
                    callback(user);
            });
        }

        #region case sync

        /// <summary>
        /// Posts the whole list as one UTF-8 JSON body to url + "/UpdateCasos" and maps the reply
        /// to CasoUpdateResult items; no Timeout is set, so HttpClient's default of 100 seconds
        /// applies.
        /// </summary>
        async public static Task<List<CasoUpdateResult>> UpdateCasos(List<WSCaso> cs)
        {
            try
            {
                var client = new HttpClient();
                var uri = new Uri(DRARITIAService.url + "/UpdateCasos");
                string json = JsonConvert.SerializeObject(cs);
                var response = await client.PostAsync(uri, new StringContent(json, Encoding.UTF8, "application/json"));
                // A non-2xx status throws here, so the caller gets null and never sees the reply
                // body.
                response.EnsureSuccessStatusCode();
                string responseContent = await response.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<List<CasoUpdateResult>>(responseContent);
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Same flow as UpdateCasos for WSLaborVenta records, with LaborVentaUpdateResult items
        /// back.
        /// </summary>
        async public static Task<List<LaborVentaUpdateResult>> UpdateLaboresVenta(List<WSLaborVenta> lbs)
        {
            try
            {
                var client = new HttpClient();
                var uri = new Uri(DRARITIAService.url + "/UpdateLaboresVenta");
                string json = JsonConvert.SerializeObject(lbs);
                var response = await client.PostAsync(uri, new StringContent(json, Encoding.UTF8, "application/json"));
                response.EnsureSuccessStatusCode();
                string responseContent = await response.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<List<LaborVentaUpdateResult>>(responseContent);
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        #endregion
    }
    #endregion
}
