/*
 * A process-wide registry that calls listeners by event, with every change to the registry made
 * under one lock. Each event keeps a set of listeners. The storage is created on the first
 * AddListener, and RemoveListeners drops all of it at once.
 */
using System.Collections.Generic;

namespace Xamarin.InsightsCore
{
    static class MessageBus
    {
        public delegate void Listener(MessageBusEvent eventName, object extraData);

        static readonly object syncRoot = new object();

        /// <summary>
        /// Null both before the first AddListener and after RemoveListeners; every reader checks
        /// for that.
        /// </summary>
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

                // Because entries form a set, a delegate equal to one already added is stored, and
                // called, only once.
                listeners.Add(listener);
            }
        }

        public static void RemoveListeners()
        {
            lock (syncRoot)
            {
                eventStorage = null;
            }
        }

        public static void RemoveListener(MessageBusEvent eventName, Listener listener)
        {
            lock (syncRoot)
            {
                HashSet<Listener> listeners;
                // Unknown events are ignored.
                if (eventStorage != null && eventStorage.TryGetValue(eventName, out listeners))
                    listeners.Remove(listener);
            }
        }

        public static void FireEvent(MessageBusEvent eventName, object extraData)
        {
            HashSet<Listener> listeners = null;

            // The set is copied under the lock and invoked outside it, so a listener can add or
            // remove listeners without deadlocking.
            lock (syncRoot)
            {
                if (eventStorage != null && eventStorage.TryGetValue(eventName, out listeners))
                    listeners = new HashSet<Listener>(listeners);
            }

            if (listeners == null)
                return;

            // Listeners run in turn on the firing thread; one that throws stops the rest and
            // passes the exception to the caller.
            foreach (var listener in listeners)
                listener (eventName, extraData);
        }

        public static void FireEvent(MessageBusEvent eventName)
        {
            FireEvent(eventName, null);
        }
    }
}
