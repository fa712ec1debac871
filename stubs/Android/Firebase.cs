// Stand-in for Firebase Analytics (Firebase.Analytics): each logged event is printed to stdout as
// "[analytics] <name> <key=value, ...>"; nothing is sent anywhere.
#pragma warning disable CS1591

using Android.Content;
using Android.OS;

namespace Firebase.Analytics
{
	public sealed class FirebaseAnalytics : Java.Lang.Object
	{
		static readonly FirebaseAnalytics s_instance = new ();

		FirebaseAnalytics ()
		{
		}

		public static FirebaseAnalytics GetInstance (Context context) => s_instance;

		public void LogEvent (string name, Bundle? parameters)
		{
			Console.WriteLine ($"[analytics] {name} {parameters}".TrimEnd ());
		}
	}
}
