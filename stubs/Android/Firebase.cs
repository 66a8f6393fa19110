// Stand-in for Firebase Analytics and Firebase Crash reporting: events and reports are printed.
using System;
using Android.Content;
using Android.OS;
using StandIn;

namespace Firebase.Analytics
{
	public class FirebaseAnalytics
	{
		static readonly FirebaseAnalytics instance = new FirebaseAnalytics();

		public static FirebaseAnalytics GetInstance(Context context) => instance;

		public void LogEvent(string name, Bundle parameters) => Phone.Print($"analytics: {name} {parameters}");

		public static class Event
		{
			public const string BeginCheckout = "begin_checkout";
		}
	}
}

namespace Firebase.Crash
{
	public static class FirebaseCrash
	{
		public static void Report(Exception throwable) => Phone.Print($"crash: {throwable.GetType().Name}: {throwable.Message}");
	}
}
