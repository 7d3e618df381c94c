/*
 * Holds a CLLocationManager that only this class can set; it stays null after construction.
 */
using CoreLocation;
namespace DRARITIA
{
	public class LocationManager
	{
		CLLocationManager locMgr;
		
		public CLLocationManager iLocationManager {
			get {
				return locMgr;
			}
			private set {
				locMgr = value;
			}
		}
		
		public LocationManager ()
		{
			
		}
	}
}
