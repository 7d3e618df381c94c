/*
 * Defines the payload objects the library queues for upload. Each blob class hands an endpoint and
 * a payload object to its ApiBlob base. The crash payload takes a snapshot of device and app state
 * and turns the exception chain into nested ExceptionMessage objects. Envelope and AppState set
 * their values in field initializers, so the values reflect the moment of construction.
 */
using System;
using System.Collections.Generic;
using Xamarin.InsightsCore.Json;
using Xamarin.InsightsCore.Resources;
using TrackStrings = Xamarin.InsightsCore.Resources.TrackStrings;

namespace Xamarin.InsightsCore
{
	/// <summary>
	/// The common part of every payload: who queued it, its number in its journal, and when.
	/// </summary>
	class Envelope
	{
		public string Owner;
		public ulong Id;
		/// <summary>
		/// Whole seconds since the Unix epoch in UTC, taken from Insights.Now when the envelope is
		/// created.
		/// </summary>
		public int Timestamp = Insights.Now;
	}

	class IdentifyBlob : ApiBlob
	{
		/// <summary>
		/// Traits get exactly one entry; a null key makes the collection initializer throw
		/// ArgumentNullException.
		/// </summary>
		public IdentifyBlob(string owner, ulong id, string uid, string key, string value)
			: base(Api.Identity, new Identity { Owner = owner, Id = id, Identifier = uid, Traits = new Dictionary<string, string> { { key, value } } })
		{
		}
	}

	class TrackBlob : ApiBlob
	{
		public TrackBlob(string owner, ulong id, string uid, IDictionary<string, string> table)
			: base(Api.Track, new Track { Owner = owner, Id = id, TrackId = uid, Properties = table })
		{
		}
	}

	/// <summary>
	/// An exception with its stack, the caller's data, the severity and the device and app state.
	/// </summary>
	class ExceptionBlob : ApiBlob
	{
		/// <summary>
		/// The timestamp is reused as the Id, cast to ulong. data must hold a "source" key or the
		/// indexer throws KeyNotFoundException. Severity is stored as the enum name, such as
		/// "Error".
		/// </summary>
		public ExceptionBlob(string owner, int timestamp, Exception exception, Dictionary<string, string> data, Insights.Severity severity)
			: base(Api.Crash, new RawException {
				Owner = owner,
				Id = (ulong)timestamp,
				AppState = new AppState(),
				DeviceState = HardwareDetector.DeviceState,
				RawStackTrace = new ExceptionMessage(exception),
				Source = data["source"],
				Data = data,
				Severity = severity.ToString()
			})
		{
		}
	}

	/// <summary>
	/// Each field is read from HardwareDetector once, at construction, so an instance is a snapshot
	/// rather than a live view.
	/// </summary>
	class AppState
	{
		public long FreeSpace = HardwareDetector.FreeSpace;
		public long TotalMemory = HardwareDetector.TotalMemory;
		public float BatteryLevel = HardwareDetector.BatteryLevel;
		public bool IsCharging = HardwareDetector.IsCharging;
		public string NetworkState = HardwareDetector.NetworkState;
		public string CellularProvider = HardwareDetector.CellularProvider;
		public string Version = HardwareDetector.Version;
		public bool IsJailBroken = HardwareDetector.IsJailBroken;
	}

	class ExceptionMessage
	{
		public string ExceptionType;
		public string Message;
		public string StackTrace;
		public ExceptionMessage InnerException;

		/// <summary>
		/// Follows InnerException recursively, one nested object per level: A wrapping B wrapping C
		/// gives three levels.
		/// </summary>
		public ExceptionMessage(Exception exception)
		{
			ExceptionType = exception.GetType().FullName;
			Message = exception.Message;
			// StackTrace is null for an exception that was created but never thrown.
			StackTrace = exception.StackTrace;
			if (exception.InnerException != null)
				InnerException = new ExceptionMessage(exception.InnerException);
		}
	}

	class DeviceInfoData
	{
		public DeviceInfoObject[] Data;
	}

	class DeviceInfoObject
	{
		public string Category;
		public string Info;
		public string Name;
		public object Value;
	}

	class DeviceState
	{
		public DeviceResolution Resolution;
		public DeviceResolution PhysicalSize;
		public string Orientation;
	}

	struct DeviceResolution
	{
		public uint Height;
		public uint Width;
	}

	/// <summary>
	/// The event tracked when the library starts in an app.
	/// </summary>
	class NewAppLaunchEvent
	{
		public readonly string Id = TrackStrings.AppState.Key;
		public readonly IDictionary<string, string> Data = new Dictionary<string, string> { { TrackStrings.AppState.Status, TrackStrings.AppState.Started } };
	}
}
