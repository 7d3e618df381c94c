/*
 * Exception types for misuse of the library. One is for use before initialization and has a fixed
 * message. The other takes a message from the caller and is thrown by Core.Initialize for a bad
 * key or a second start.
 */
using System;
using Foundation;

namespace Xamarin.InsightsCore
{
	internal class InsightsIsNotInitialized : Exception
	{
        public InsightsIsNotInitialized() : base(
            "Xamarin Insights must first be initialized before used. Use one of the Insights.Initialize() methods with your unique key and preferred options.\n" +
            "It is recommended to initialize in your AppDelegate.FinishedLaunching()")
		{
		}
	}

	internal class InvalidInitialization : Exception
	{
		public InvalidInitialization(string message)
			: base(message)
		{
		}
	}
}
