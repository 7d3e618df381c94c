/*
 * No-op implementations of the stopwatch, web poster and exception processor interfaces. The
 * stopwatch never runs and always reads zero elapsed, and every post is discarded.
 */
using Xamarin.InsightsCore.Messaging;

namespace Xamarin.InsightsCore
{
    class DebugModeStopWatch : IStopwatch
    {
        public void Start() { }
        public void Stop() { }
        public void Restart() { } 

        public long ElapsedMilliseconds
        {
            get { return 0; }
        }

        public bool IsRunning
        {
            get { return false; }
        }
    }

	class DebugModeWebPoster : IWebPoster
	{
		public bool ShouldReturnPingTrue = false;
		public bool ShouldReturnNewDeviceInfoRequest = false;


        public void WebPostBlob(string host, string apikey, ApiBlob blob)
        {}

		public void WebPostString(string endpoint, string json, global::Xamarin.InsightsCore.States.CompressionType compressionType = global::Xamarin.InsightsCore.States.CompressionType.None)
		{}

		public void WebPostBytes(string endpoint, byte[] data, global::Xamarin.InsightsCore.States.CompressionType compressionType = global::Xamarin.InsightsCore.States.CompressionType.None)
		{}

		public void WebPostStringWithCallback(string endpoint, string message, WebPostBlobWithCallbackCallback callback)
		{}

		/// <summary>
		/// Answers a ping without any network call. The two flags come back as the strings "True"
		/// or "False" under "ping" and "deviceInfo", so setting them controls what the caller sees.
		/// </summary>
		public System.Collections.Generic.IDictionary<string, string> TestPing(string host, string apiKey)
		{
			return new System.Collections.Generic.Dictionary<string, string> { { "ping", ShouldReturnPingTrue.ToString() }, { "deviceInfo", ShouldReturnNewDeviceInfoRequest.ToString() } };
		}
	}

	class DebugModeExceptionProcessor : IExceptionProcessor
	{}
}
