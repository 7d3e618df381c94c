using System;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;

namespace DRARITIA
{
	/// <summary>
	/// Blocking service calls run in the background by the sales labour screens.
	/// </summary>
	public static class WebServices
	{
		/// <summary>
		/// The user's notifications, as JSON (WSNotificacion items), or null.
		/// </summary>
		public static string ObtenerNotificaciones()
		{
			return WebClient.Get("/GetNotificaciones");
		}

		/// <summary>
		/// Sends the client's photos kept on the device; false when they could not be sent.
		/// </summary>
		public static bool IntentaEnviarFotos(int clienteId)
		{
			try {
				var json = JsonConvert.SerializeObject(DBHelper.ListaFotos(clienteId));
				var response = new HttpClient().PostAsync(DRARITIAService.url + "/UpdateFotos", new StringContent(json, Encoding.UTF8, "application/json")).Result;
				return response.IsSuccessStatusCode;
			} catch (Exception) {
				return false;
			}
		}
	}
}
