// The library's example: reports to the collector at INSIGHTS_API_URL with the key in INSIGHTS_API_KEY.
// Run with the argument "crash" it ends with an unhandled exception; the next run sends the crash report.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Xamarin;

static class Program
{
	static void Main(string[] args)
	{
		Insights.HasPendingCrashReport += (sender, isStartupCrash) => Console.WriteLine("A crash report of an earlier run is pending; it is sent now.");
		Insights.Initialize(Environment.GetEnvironmentVariable("INSIGHTS_API_KEY"));

		Insights.Identify("ana@example.com", new Dictionary<string, string> { { "Name", "Ana" }, { "Role", "Gerente" } });
		Insights.Track("Example started", "source", "example");

		using (var handle = Insights.TrackTime("Example work", new Dictionary<string, string> { { "step", "sleep" } })) {
			handle.Start();
			Thread.Sleep(250);
			handle.Stop();
		}

		try {
			throw new InvalidOperationException("Something went wrong in the example");
		} catch (Exception ex) {
			Insights.Report(ex, new Dictionary<string, string> { { "customer", "Acme" } }, Insights.Severity.Error);
		}

		if (args.Length > 0 && args[0] == "crash")
			throw new ApplicationException("The example crashes on purpose");

		// The journals leave the data folder once the collector has them; wait for that, 12 s at most.
		for (var waited = 0; waited < 12000 && Directory.GetFiles(Insights.ApplicationInformation.DataPath).Length > 0; waited += 200)
			Thread.Sleep(200);
		Console.WriteLine(Directory.GetFiles(Insights.ApplicationInformation.DataPath).Length == 0 ? "Everything was sent." : "The collector did not answer; the journals wait on disk for the next run.");
	}
}
