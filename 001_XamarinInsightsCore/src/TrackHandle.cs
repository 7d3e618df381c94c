using System;
using System.Collections.Generic;

namespace Xamarin.InsightsCore
{
    /// <summary>
    /// Thrown when Start or Stop is called after the handle has been disposed.
    /// </summary>
    class TrackAlreadyFired : Exception
    {
        public TrackAlreadyFired()
        {
        }
    }

    /// <summary>
    /// Times one tracked action and collects its data; the elapsed time is stored under the
    /// duration key, and disposing the handle tracks the event.
    /// </summary>
    class TrackHandle : ITrackHandle, IDisposable
    {
        IDictionary<String, String> dataStore;

        readonly String identifier;
        readonly IStopwatch timer;
        readonly TrackHandleReadyEvent finishedEvent;

        bool finished = false;

        public TrackHandle(String identifier, IDictionary<String, String> dataStore = null, TrackHandleReadyEvent finishedEvent = null)
        {
            this.identifier = identifier;
            this.dataStore = dataStore ?? new Dictionary<String, String>();

            // The key is added up front with a null value so it is present even before the timer
            // is stopped.
            this.dataStore[Resources.TrackStrings.TrackTime.Key] = null;
            this.finishedEvent = finishedEvent;

            this.timer = Device.platformServices.CreateStopwatch();
        }

        public void Start()
        {
            if (finished)
                throw new TrackAlreadyFired();

            timer.Start();
        }

        public void Stop()
        {
            if (finished)
                throw new TrackAlreadyFired();

            // Stopping a timer that never started removes the key, so no zero duration is
            // reported; a second Stop keeps the time of the first.
            if (timer.IsRunning)
            {
                timer.Stop();
                dataStore[Resources.TrackStrings.TrackTime.Key] = timer.ElapsedMilliseconds.ToString();
            }
            else if (dataStore.TryGetValue(Resources.TrackStrings.TrackTime.Key, out var elapsed) && elapsed == null)
                dataStore.Remove(Resources.TrackStrings.TrackTime.Key);
        }

        public IDictionary<String, String> Data
        {
            // The lock covers only reading the reference; callers then use the dictionary without
            // it.
            get { lock (this) return dataStore; }
        }

        /// <summary>
        /// After disposal Data returns null and Start or Stop throws TrackAlreadyFired.
        /// </summary>
        public void Dispose()
        {
            if (!finished && finishedEvent != null)
                finishedEvent(this, new TrackHandleReadyEventArgs(identifier, dataStore));
            finished = true;
            timer.Stop();
            dataStore = null;
        }
    }
}
