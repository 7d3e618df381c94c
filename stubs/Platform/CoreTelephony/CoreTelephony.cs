// Stand-in for the iOS CoreTelephony binding, written from the reporting library's calls.
// This machine has no cellular radio: no carrier and no radio technology are known.
namespace CoreTelephony
{
	public class CTCarrier
	{
		public string CarrierName { get; }
		public string IsoCountryCode { get; }
		public string MobileCountryCode { get; }
		public string MobileNetworkCode { get; }
	}

	public class CTTelephonyNetworkInfo
	{
		public CTCarrier SubscriberCellularProvider => null;
		public string CurrentRadioAccessTechnology => null;
	}

	public static class CTRadioAccessTechnology
	{
		public const string LTE = "CTRadioAccessTechnologyLTE";
	}
}
