/*
 * Lists four POSIX signal numbers and imports libc sigaction; HookSignalHandling runs the given
 * action synchronously between saving and restoring the runtime's handlers of those signals.
 */
using System;
using System.Runtime.InteropServices;

namespace Xamarin.InsightsCore
{
    static class SignalHelper
    {
        public enum Signal
        {
            SIGABRT = 6,
            SIGFPE = 8,
            SIGBUS = 10,
            SIGSEGV = 11,
        }

        [DllImport ("/usr/lib/libc.dylib")]
        public static extern int sigaction (Signal sig, nint action, nint oldAction);

        public static void HookSignalHandling (Action signalHandlingCode)
        {
            // The runtime turns these signals into exceptions, so its handlers are put back after
            // the crash reporter installed its own. Where libc cannot be loaded the handlers are
            // unknown and the code just runs.
            var signals = (Signal[]) Enum.GetValues (typeof (Signal));
            var saved = new nint [signals.Length];
            try {
                for (int i = 0; i < signals.Length; i++) {
                    saved [i] = Marshal.AllocHGlobal (256);
                    sigaction (signals [i], 0, saved [i]);
                }
            } catch (DllNotFoundException) {
                foreach (var buffer in saved)
                    Marshal.FreeHGlobal (buffer);
                saved = new nint [0];
            }

            signalHandlingCode();

            for (int i = 0; i < saved.Length; i++) {
                sigaction (signals [i], saved [i], 0);
                Marshal.FreeHGlobal (saved [i]);
            }
        }
    }
}
