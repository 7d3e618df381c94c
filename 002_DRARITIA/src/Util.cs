using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UIKit;

namespace DRARITIA
{
	/// <summary>
	/// Conversions shared by the sales labour screens.
	/// </summary>
	public static class Util
	{
		/// <summary>
		/// The items of a JSON array answered by the service; none when there was no answer.
		/// </summary>
		public static IEnumerable<T> ParseJsonArray<T>(string payload)
		{
			return payload == null ? new List<T>() : JsonConvert.DeserializeObject<List<T>>(payload);
		}

		/// <summary>
		/// A value made safe to put in a service address.
		/// </summary>
		public static string EscapeForPath(string valor)
		{
			return Uri.EscapeDataString(valor ?? "");
		}

		/// <summary>
		/// "#RRGGBB" to a color.
		/// </summary>
		public static UIColor GetColorFromHexa(string hexa)
		{
			int rgb = Convert.ToInt32(hexa.TrimStart('#'), 16);
			return UIColor.FromRGB((rgb >> 16) & 0xFF, (rgb >> 8) & 0xFF, rgb & 0xFF);
		}
	}
}
