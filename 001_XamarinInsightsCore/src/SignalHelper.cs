/*
 * Lists four POSIX signal numbers and imports libc sigaction; HookSignalHandling just runs the
 * given action synchronously.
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
            signalHandlingCode();
        }
    }
}
