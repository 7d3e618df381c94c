/*
 * Wraps one PLCrashReporter instance. The constructor chooses the signal-handling mode, and
 * PendingCrashReports hands the stored report back as bytes and then removes it.
 */
using System;
using Foundation;
using PLCrashReporter;

namespace Xamarin.InsightsCore
{
    class PLCrashReporterReadDataException : Exception
    {
        public NSError Error;

        public PLCrashReporterReadDataException (NSError error)
        {
            Error = error;
        }
    }

    class PLCrashReporterHandler : ICrashReporter
    {
        readonly PLCrashReporter.PLCrashReporter crashReporter;

        public bool HasPendingCrashReport {
            get {
                return crashReporter.HasPendingCrashReport;
            }
        } 

        public byte[] PendingCrashReports {
            get {
                if (!HasPendingCrashReport) {
                    return null;
                }

                NSError error;
                var data = crashReporter.LoadPendingCrashReportDataAndReturnError (out error);

                // The purge runs whether or not loading produced data, so a report is returned at
                // most once, and null data gives null.
                PurgePendingCrashReport ();

                return data?.ToArray ();
            }
        }

        public PLCrashReporterHandler ()
        {
            // Mach exception handling is the default; when OverrideMonoHandlers is set, BSD
            // signals are used, and the same flag is also passed as the config's third argument.
            var signalHandlerType = SignalHandlerType.MachExceptions;
            if (Insights.OverrideMonoHandlers) {
                signalHandlerType = SignalHandlerType.BSD;
            }

            var config = new PLCrashReporterConfig (signalHandlerType, SymbolicationStrategy.None, Insights.OverrideMonoHandlers);

            crashReporter = new PLCrashReporter.PLCrashReporter (config);
            SignalHelper.HookSignalHandling (() => crashReporter.EnableCrashReporter ());
        }

        /// <summary>
        /// The pending report, read without purging it.
        /// </summary>
        public System.Collections.Generic.IEnumerable<byte[]> GetPendingCrashBlobs ()
        {
            NSError error;
            if (HasPendingCrashReport) {
                yield return crashReporter.LoadPendingCrashReportDataAndReturnError (out error)?.ToArray ();
            }
        }

        internal void PurgePendingCrashReport ()
        {
            crashReporter.PurgePendingCrashReport ();
        }
    }
}
