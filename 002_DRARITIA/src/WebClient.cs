using System;
using System.Net.Http;
using System.Net.Http.Headers;

namespace DRARITIA
{
	/// <summary>
	/// Blocking calls to the service for the sales labour screens. Each answers null when the call
	/// fails.
	/// </summary>
	public static class WebClient
	{
		/// <summary>
		/// A blank new-client visit to fill in.
		/// </summary>
		public static LaborVentaNewClienteInfo LaborVentaNewClienteInfo()
		{
			return new LaborVentaNewClienteInfo();
		}

		/// <summary>
		/// The client's latest photos on the service, as JSON (LaborVentaFotoInfo items).
		/// </summary>
		public static string LaborVentaUltimaFoto(string clienteSelvinixId)
		{
			return Get("/GetLaborVentaUltimaFoto/" + clienteSelvinixId);
		}

		internal static string Get(string path)
		{
			try {
				var client = new HttpClient();
				client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", App.MyToken);
				return client.GetStringAsync(DRARITIAService.url + path).Result;
			} catch (Exception) {
				return null;
			}
		}
	}
}
