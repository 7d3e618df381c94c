using System;
using System.Linq;
using UIKit;
using Xamarin;

namespace DRARITIA
{
	/// <summary>
	/// Entry class only; Main hands control to UIKit and never returns while the app runs.
	/// </summary>
	public class Application
	{
		public static string strJefeVentaComercial;

		// This is the main entry point of the application.
		static void Main(string[] args)
		{
			// if you want to use a different Application Delegate class from "AppDelegate"
			// you can specify it here.
			UIApplication.Main(args, null, "AppDelegate");
		}
	}
}
