/*
 * Turns UIKit application lifecycle notifications into two events: a backgrounded-state change and
 * a terminating signal. The constructor subscribes to five notifications. Entering the background
 * and resigning active both report true, while entering the foreground and becoming active both
 * report false. One trip to the background can therefore raise the event twice with the same
 * value, so handlers must tolerate repeats.
 */
using System;
using Foundation;
using UIKit;

namespace Xamarin.InsightsCore
{
    class BackgroundObserver
    {
        public event EventHandler<BackgroundedChangedEventArgs> BackgroundedChanged;
        public event EventHandler<EventArgs> Terminating;
        public bool IsBackgrounded;

        public BackgroundObserver ()
        {
            UIApplication.Notifications.ObserveWillTerminate (OnWillTerminate);
            UIApplication.Notifications.ObserveDidEnterBackground (OnDidEnterBackground);
            UIApplication.Notifications.ObserveWillEnterForeground (OnWillEnterForeground);
            UIApplication.Notifications.ObserveWillResignActive (OnWillResignActive);
            UIApplication.Notifications.ObserveDidBecomeActive (OnDidBecomeActive);
        }

        void EmitBackgroundChange (bool state)
        {
            // The public flag is updated before handlers run, so a handler that reads
            // IsBackgrounded sees the new state.
            IsBackgrounded = state;

            if (BackgroundedChanged != null) {
                BackgroundedChanged(this, new BackgroundedChangedEventArgs(state));
            }
        }

        void WillTerminate ()
        {
            if (Terminating != null) {
                Terminating(this, new EventArgs());
            }
        }

        void OnWillTerminate (object sender, NSNotificationEventArgs args)
        {
            WillTerminate();
        }

        void OnDidEnterBackground (object sender, NSNotificationEventArgs args)
        {
            EmitBackgroundChange(true);
        }

        void OnWillEnterForeground (object sender, NSNotificationEventArgs args)
        {
            EmitBackgroundChange(false);
        }

        void OnWillResignActive (object sender, NSNotificationEventArgs args)
        {
            EmitBackgroundChange(true);
        }

        void OnDidBecomeActive (object sender, NSNotificationEventArgs args)
        {
            EmitBackgroundChange(false);
        }
    }
}
