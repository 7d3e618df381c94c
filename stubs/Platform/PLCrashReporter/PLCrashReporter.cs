// Stand-in for the PLCrashReporter crash reporting library, written from the reporting library's calls.
// After EnableCrashReporter, a process that dies of an unhandled exception leaves a crash report file
// in the app's data folder; at the next start HasPendingCrashReport is true until the report is purged.
using System;
using System.IO;
using Foundation;

namespace PLCrashReporter
{
	public enum SignalHandlerType { BSD, MachExceptions }

	public enum SymbolicationStrategy { None }

	public class PLCrashReporterConfig
	{
		public PLCrashReporterConfig (SignalHandlerType signalHandlerType, SymbolicationStrategy symbolicationStrategy, bool shouldRegisterUncaughtExceptionHandler)
		{
			SignalHandlerType = signalHandlerType;
			SymbolicationStrategy = symbolicationStrategy;
		}
		public SignalHandlerType SignalHandlerType { get; }
		public SymbolicationStrategy SymbolicationStrategy { get; }
	}

	public class PLCrashReporter
	{
		readonly string path = Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), AppDomain.CurrentDomain.FriendlyName, "PLCrashReporter.crash");
		// A report written by this process is for the next start, not pending in this one.
		bool crashed;

		public PLCrashReporter (PLCrashReporterConfig config) { Config = config; }
		public PLCrashReporterConfig Config { get; }

		public bool HasPendingCrashReport => !crashed && File.Exists (path);

		public bool EnableCrashReporter ()
		{
			AppDomain.CurrentDomain.UnhandledException += (sender, e) => {
				crashed = true;
				Directory.CreateDirectory (Path.GetDirectoryName (path));
				File.WriteAllText (path, "Process: " + AppDomain.CurrentDomain.FriendlyName + "\nSignal: " + Config.SignalHandlerType
					+ "\nDate: " + DateTime.UtcNow.ToString ("o") + "\nException: " + e.ExceptionObject + "\n");
			};
			return true;
		}

		public NSData LoadPendingCrashReportDataAndReturnError (out NSError error)
		{
			error = HasPendingCrashReport ? null : new NSError (new NSString ("PLCrashReporterErrorDomain"), 1);
			return error == null ? NSData.FromFile (path) : null;
		}

		public bool PurgePendingCrashReport ()
		{
			if (File.Exists (path))
				File.Delete (path);
			return true;
		}
	}
}
