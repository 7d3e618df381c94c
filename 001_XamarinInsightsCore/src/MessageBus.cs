using System.Collections.Generic;

namespace Xamarin.InsightsCore
{
    /// <summary>
    /// A process-wide publish/subscribe table keyed by event. A listener added twice for one event
    /// is stored once because listeners are kept in a HashSet.
    /// </summary>
    static class MessageBus
    {
        public delegate void Listener(MessageBusEvent eventName, object extraData);

        static readonly object syncRoot = new object();

        static Dictionary<MessageBusEvent, HashSet<Listener>> eventStorage;

        public static void AddListener(MessageBusEvent eventName, Listener listener)
        {
            lock (syncRoot)
            {
                if (eventStorage == null)
                    eventStorage = new Dictionary<MessageBusEvent, HashSet<Listener>>();

                HashSet<Listener> listeners;
                if (!eventStorage.TryGetValue(eventName, out listeners))
                {
                    listeners = new HashSet<Listener>();
                    eventStorage[eventName] = listeners;
                }

                listeners.Add(listener);
            }
        }

        public static void RemoveListeners()
        {
            lock (syncRoot)
            {
                // Dropping the table removes every listener for every event at once; the next
                // AddListener creates a fresh table.
                eventStorage = null;
            }
        }

        public static void FireEvent(MessageBusEvent eventName, object extraData)
        {
            HashSet<Listener> listeners = null;

            // The set is looked up under the lock but invoked outside it, so a listener can add
            // listeners without deadlocking. Adding to the same set while it is being enumerated
            // would make the loop throw.
            lock (syncRoot)
            {
                if (eventStorage != null)
                    eventStorage.TryGetValue(eventName, out listeners);
            }

            if (listeners == null)
                return;

            foreach (var listener in listeners)
                listener (eventName, extraData);
        }

        public static void FireEvent(MessageBusEvent eventName)
        {
            FireEvent(eventName, null);
        }
    }
}
