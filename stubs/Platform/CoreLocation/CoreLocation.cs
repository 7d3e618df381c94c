// Stand-in for the iOS binding surface (CoreLocation), written from the project's calls. A device
// stand-in: authorization is granted when asked, and updates report one fixed position.
using System;
using Foundation;

namespace CoreLocation
{
	public enum CLAuthorizationStatus { NotDetermined, Restricted, Denied, Authorized, AuthorizedAlways = Authorized, AuthorizedWhenInUse }

	public struct CLLocationCoordinate2D
	{
		public CLLocationCoordinate2D (double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
		public double Latitude;
		public double Longitude;
	}

	public class CLLocation : NSObject
	{
		public CLLocation (double latitude, double longitude) { Coordinate = new CLLocationCoordinate2D (latitude, longitude); }
		public CLLocationCoordinate2D Coordinate { get; }
	}

	public class CLLocationsUpdatedEventArgs : EventArgs
	{
		public CLLocationsUpdatedEventArgs (CLLocation [] locations) { Locations = locations; }
		public CLLocation [] Locations { get; }
	}

	public class CLAuthorizationChangedEventArgs : EventArgs
	{
		public CLAuthorizationChangedEventArgs (CLAuthorizationStatus status) { Status = status; }
		public CLAuthorizationStatus Status { get; }
	}

	public class CLLocationManager : NSObject
	{
		static CLAuthorizationStatus granted = CLAuthorizationStatus.NotDetermined;
		bool updating;

		public event EventHandler<CLLocationsUpdatedEventArgs> LocationsUpdated;
		public event EventHandler<CLAuthorizationChangedEventArgs> AuthorizationChanged;

		public static CLAuthorizationStatus Status => granted;
		public CLLocation Location { get; private set; }

		public void RequestWhenInUseAuthorization () => Grant (CLAuthorizationStatus.AuthorizedWhenInUse);
		public void RequestAlwaysAuthorization () => Grant (CLAuthorizationStatus.Authorized);

		void Grant (CLAuthorizationStatus status)
		{
			granted = status;
			BeginInvokeOnMainThread (() => AuthorizationChanged?.Invoke (this, new CLAuthorizationChangedEventArgs (status)));
		}

		/// <summary>
		/// In this stub, starting updates grants Authorized when nothing was asked yet. Only one
		/// update is posted per start, whereas iOS sends nothing without authorization and keeps
		/// reporting as the device moves.
		/// </summary>
		public void StartUpdatingLocation ()
		{
			updating = true;
			if (granted == CLAuthorizationStatus.NotDetermined)
				Grant (CLAuthorizationStatus.Authorized);
			Location = new CLLocation (19.4326, -99.1332);
			BeginInvokeOnMainThread (() => {
				if (updating)
					LocationsUpdated?.Invoke (this, new CLLocationsUpdatedEventArgs (new [] { Location }));
			});
		}

		/// <summary>
		/// Location keeps the last fixed position after stopping.
		/// </summary>
		public void StopUpdatingLocation () => updating = false;
	}
}
