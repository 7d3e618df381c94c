using System;

namespace DRARITIA
{
	/// <summary>
	/// A notification for the user as the service sends it.
	/// </summary>
	public class WSNotificacion
	{
		public int NotificacionId { get; set; }
		public string Mensaje { get; set; }
		public DateTime Fecha { get; set; }
	}
}
