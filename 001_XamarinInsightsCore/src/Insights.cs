using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Xamarin.InsightsCore;

namespace Xamarin
{
	/// <summary>
	/// The public entry point of the library. Every call made before a successful Initialize does
	/// nothing, so callers can report from catch blocks whether or not reporting is on.
	/// </summary>
	public static class Insights
	{
		public enum Severity
		{
			Warning,
			Error
		}

		[Flags]
		public enum CollectionTypes
		{
		}

		public delegate void HasPendingCrashReportEventHandler(object sender, bool isStartupCrash);

		internal static HasPendingCrashReportEventHandler hasPendingCrashReport;

		/// <summary>
		/// Raised during Initialize when the crash reporter holds a report from an earlier run.
		/// </summary>
		public static event HasPendingCrashReportEventHandler HasPendingCrashReport
		{
			add { hasPendingCrashReport += value; }
			remove { hasPendingCrashReport -= value; }
		}

		public class AppInformation
		{
			public string DataPath;
			public string CachePath;
			public bool DiskPathsInitialized;
		}

		public class BuildInformation
		{
			public string Configuration;
		}

		/// <summary>
		/// Where journals are kept: a folder of the app's data folder.
		/// </summary>
		public static AppInformation ApplicationInformation { get; } = new AppInformation {
			DataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), AppDomain.CurrentDomain.FriendlyName, "Insights"),
			CachePath = Path.GetTempPath()
		};

		public static BuildInformation BuildInfo { get; } = new BuildInformation {
			Configuration = Assembly.GetEntryAssembly()?.GetCustomAttribute<AssemblyConfigurationAttribute>()?.Configuration
		};

		public static bool OverrideMonoHandlers { get; set; }

		public static DateTimeOffset? LibLoadTime { get; } = DateTimeOffset.UtcNow;

		internal static int Now
		{
			get { return Core.ConvertDateTimeIntoLogStamp(DateTime.UtcNow); }
		}

		static bool IsInitialized
		{
			get { return Config.apiKey != null && Device.core != null; }
		}

		static Core Core
		{
			get
			{
				EnsurePlatform();
				return Device.Core;
			}
		}

		static void EnsurePlatform()
		{
			if (Device.platformServices == null)
				Device.platformServices = new PlatformServices();
		}

		/// <summary>
		/// Starts reporting with the app's 40-character API key; a second call is refused.
		/// </summary>
		public static void Initialize(string apiKey)
		{
			Directory.CreateDirectory(ApplicationInformation.DataPath);
			ApplicationInformation.DiskPathsInitialized = true;
			if (Settings.CacheGetBool(Setting.DisableCollection))
				Config.disableCollection = true;

			Core.Initialize(apiKey);
			if (IsInitialized)
				Device.platformServices.Ready();
		}

		public static bool ForceDataTransmission
		{
			set
			{
				if (IsInitialized)
					Core.ForceDataCommunication = value;
			}
		}

		/// <summary>
		/// Kept across starts.
		/// </summary>
		public static bool DisableCollection
		{
			set { Core.DisableCollection = value; }
		}

		public static bool DisableDataTransmission
		{
			set { Core.DisableDataCommunication = value; }
		}

		public static bool DisableExceptionCatching
		{
			set { Config.DisableExceptionCatching = value; }
		}

		/// <summary>
		/// In debug mode Initialize does nothing and nothing is collected.
		/// </summary>
		public static bool DebugModeEnabled
		{
			set { Config.ClientDebugMode = value; }
		}

		public static void Identify(string uid, IDictionary<string, string> table = null)
		{
			if (IsInitialized)
				MessageProcessor.Identify(uid, table);
		}

		public static void Identify(string uid, string key, string value)
		{
			if (IsInitialized)
				MessageProcessor.Identify(uid, key, value);
		}

		public static void Track(string trackIdentifier, IDictionary<string, string> table = null)
		{
			if (IsInitialized)
				MessageProcessor.Track(trackIdentifier, table);
		}

		public static void Track(string trackIdentifier, string key, string value)
		{
			if (IsInitialized)
				MessageProcessor.Track(trackIdentifier, key, value);
		}

		/// <summary>
		/// A handle timing one event: Start and Stop it; disposing it tracks the event with its
		/// duration in milliseconds.
		/// </summary>
		public static ITrackHandle TrackTime(string trackIdentifier, IDictionary<string, string> table = null)
		{
			EnsurePlatform();
			return new TrackHandle(trackIdentifier, table, (sender, e) => Track(e.Uid, e.Table));
		}

		public static void Report(Exception exception = null, IDictionary extraData = null, Severity warningLevel = Severity.Warning)
		{
			if (IsInitialized)
				MessageProcessor.SubmitException(exception, extraData, MessageProcessor.ExceptionSource.User, warningLevel);
		}

		public static void Report(Exception exception, string key, string value, Severity warningLevel = Severity.Warning)
		{
			if (IsInitialized)
				MessageProcessor.SubmitException(exception, key, value, MessageProcessor.ExceptionSource.User, warningLevel);
		}

		/// <summary>
		/// Writes the journals to disk now.
		/// </summary>
		public static void Save()
		{
			if (IsInitialized)
				Device.core.ForceWrite();
		}

		static MessageProcessor MessageProcessor
		{
			get { return Device.core.MessageProcessor; }
		}
	}
}
