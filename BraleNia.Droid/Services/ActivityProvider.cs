/*
 * Holds the current activity and relays its permission-request results to subscribers of
 * OnRequestPermissionsResultEvent; Activity must be assigned before anything reads it.
 */
using Android.App;
using Android.Content.PM;

namespace Services
{
	public class ActivityProvider
	{
		public Activity Activity { get; set; } = null!;

		public event Action<int, string[], Permission[]>? OnRequestPermissionsResultEvent;

		public void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
		{
			OnRequestPermissionsResultEvent?.Invoke(requestCode, permissions, grantResults);
		}
	}
}
