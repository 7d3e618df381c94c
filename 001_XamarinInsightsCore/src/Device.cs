/*
 * Holds the process-wide platform services and a lazily created Core, both guarded by one lock.
 * Setting the services while the debug services are active first saves the current journal
 * session. The Core is built on first access from whatever services are set at that moment, and a
 * later set does not rebuild it. Other code reads the platformServices field directly rather than
 * through the set-only property.
 */
using Xamarin.InsightsCore.States;

namespace Xamarin.InsightsCore
{
    static class Device
    {
        public static Insights.CollectionTypes DisabledCollectionTypes;

        #region Public  -------------------------------------------------------------------------------------------------------------
        internal static IPlatformServices PlatformServices
        {
            set
            {
                lock (SyncRoot)
                {
                    // When leaving the debug services, the current session is saved first so that
                    // journal data queued under them is written before the real platform takes
                    // over; before a core is created or initialized there is none to save.
                    if (platformServices is DebugModePlatformServices)
                    {
                        core?.JournalManager?.SaveCurrentSession();
                    }
                    Device.platformServices = value;

                    Utilities.CoreLog("Platform service has been set");
                }
            }
        }

        internal static bool PlatformServiceExists
        {
            get { return platformServices != null; }
        }

        internal static Core Core
        {
            get
            {
                // The unlocked check skips the lock once the core exists; the second check under
                // the lock stops two racing first readers from each building one.
                if (core == null)
                {
                    lock (SyncRoot)
                    {
                        if (core == null)
                        {
                            core = new Core(platformServices);
                        }
                    }
                }
                return core;
            }
        }
        #endregion

        #region Internal ------------------------------------------------------------------------------------------------------------
        internal static IPlatformServices platformServices;

        /// <summary>
        /// Volatile so the unlocked read in the getter sees a fully published reference.
        /// </summary>
        internal static volatile Core core;

        static readonly object SyncRoot = new object();
        #endregion
        #region Properties ---------------------------------------------------------------------------------------------------------
        public static string Id { get; }
        #endregion
    }
}
