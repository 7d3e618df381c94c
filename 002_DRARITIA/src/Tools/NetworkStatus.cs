/*
 * NetworkStatus names three connectivity states: unreachable, carrier data, and Wi-Fi.
 */
using System.Net.Sockets;

namespace DRARITIA.Tools
{
    public enum NetworkStatus
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaWiFiNetwork
    }
}
