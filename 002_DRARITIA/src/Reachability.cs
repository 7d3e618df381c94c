using System.Net.NetworkInformation;
using DRARITIA.Tools;

namespace DRARITIA
{
	/// <summary>
	/// Tells whether the device has a network connection.
	/// </summary>
	public static class Reachability
	{
		public static NetworkStatus InternetConnectionStatus()
		{
			return NetworkInterface.GetIsNetworkAvailable() ? NetworkStatus.ReachableViaWiFiNetwork : NetworkStatus.NotReachable;
		}
	}
}
