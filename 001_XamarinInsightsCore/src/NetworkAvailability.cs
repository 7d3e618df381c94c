/*
 * Records network state in static volatile fields, so every instance shares one state, and each
 * setter logs the new value before storing it. IsNetworkAvailable decides from the last reported
 * state and the force flag. NetworkChanged passes subscriptions straight through to the platform
 * services.
 */
using System.IO.Compression;
using Xamarin.InsightsCore.States;

namespace Xamarin.InsightsCore
{
    class NetworkAvailability : INetworkAvailability
    {
        static volatile object clientPosterLock = new object();
        static IWebPoster clientPoster;

        static IWebPoster ClientPoster
        {
            set
            {
                // The lock covers only this setter; the constructor writes the field directly.
                lock (clientPosterLock)
                {
                    clientPoster = value;
                }
            }
        }

        static volatile FuzzyNetworkState networkState;
        static volatile bool forceCommunication = false;
        static volatile bool testCommunicationResult;
        static volatile int lastCommunicationTime;

        public static string ApiKey;

        /// <summary>
        /// Each construction replaces the poster shared by all instances.
        /// </summary>
        public NetworkAvailability(IWebPoster clientPoster)
        {
            NetworkAvailability.clientPoster = clientPoster;
        }

        public FuzzyNetworkState NetworkState
        {
            set
            {
                Utilities.InfoLog("NetworkState: " + value);
                networkState = value;
            }
        }

        public bool ForceCommunication
        {
            set
            {
                Utilities.InfoLog("ForceCommunication: " + value);
                forceCommunication = value;
            }
        }

        public int LastCommunicationTime
        {
            set
            {
                Utilities.InfoLog("LastCommunicationTime: " + value);
                lastCommunicationTime = value;
            }
        }

        static bool isActiveOverride = false;

        public bool IsActive
        {
            set
            {
                Utilities.InfoLog("IsActive: " + value);
                isActiveOverride = value;
            }
        }

        public string IsActiveReason { get { return "NetworkAvailability"; } }

        /// <summary>
        /// Available unless the last known state is offline, or when communication is forced.
        /// </summary>
        public bool IsNetworkAvailable()
        {
            // With communication forced the answer is true even when the state is Offline;
            // otherwise both None and Offline count as unavailable.
            return forceCommunication || (networkState != FuzzyNetworkState.None && networkState != FuzzyNetworkState.Offline);
        }

        /// <summary>
        /// The platform's network changes.
        /// </summary>
        public event System.EventHandler<FuzzyNetworkChangeEventArgs> NetworkChanged
        {
            // Handlers attach to whichever services Device holds at that moment, so handlers added
            // before the services are replaced stay on the old services.
            add { Device.platformServices.NetworkChanged += value; }
            remove { Device.platformServices.NetworkChanged -= value; }
        }

        static object lockObj = new object();
    }
}
