// Stand-in for Xamarin.Insights and the Google Analytics tracker: they keep what they are given so it can be read back.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin
{
	public static class Insights
	{
		public static string ApiKey { get; private set; }

		public static List<string> Tracked { get; } = new List<string>();

		public static event EventHandler<bool> HasPendingCrashReport;

		public static void Initialize(string apiKey, object context)
		{
			ApiKey = apiKey;
			// No crash report is ever pending here.
			HasPendingCrashReport?.Invoke(null, false);
		}

		public static void Track(string identifier) => Tracked.Add(identifier);

		public static Task PurgePendingCrashReports() => Task.CompletedTask;
	}
}

namespace GallaLor
{
	public class GoogleTracker
	{
		public static GoogleTracker Instance { get; } = new GoogleTracker();

		public List<string> Screens { get; } = new List<string>();

		public void trackAppScreenView(string screenName) => Screens.Add(screenName);
	}
}
