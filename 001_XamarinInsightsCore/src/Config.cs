/*
 * Holds process-wide switches and the API key, read by initialization and the upload path. Most
 * fields are volatile because background tasks read them.
 */
using Foundation;
using Security;

namespace Xamarin.InsightsCore
{
	static class Config
	{
		public static volatile string apiKey;

		public static volatile bool disableCollection;

		public static volatile bool disableDataCommunication;

		public static volatile bool silentDisable;

		public static bool DisableExceptionCatching;

		public static volatile bool clientDebugMode;

		public static bool ClientDebugMode
		{
			set { clientDebugMode = value; }
		}
	}
}
