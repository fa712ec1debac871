// Stand-in for the Android API (Mono.Android): Android.App (Application, Activity, notifications).
// Here an Activity is created and driven through its lifecycle by the host (see Instrumentation);
// its window is one phone screen; permission requests and activities started for a result answer
// through the main queue (OnRequestPermissionsResult / OnActivityResult) as on Android.
#pragma warning disable CS1591

using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
	public enum Result
	{
		Canceled = 0,
		FirstUser = 1,
		Ok = -1,
	}

	[AttributeUsage (AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public string? Label { get; set; }
		public bool MainLauncher { get; set; }
		public string? Theme { get; set; }
		public string? Icon { get; set; }
		public bool Exported { get; set; }
		public ConfigChanges ConfigurationChanges { get; set; }
	}

	public class Application : Context
	{
		static Context? s_context;

		/// <summary>The application context; settable here (a plain Application when the host sets none).</summary>
		public static Context Context
		{
			get => s_context ??= new Application ();
			set => s_context = value;
		}

		/// <summary>Stand-in: the package name every Context reports.</summary>
		public static string PackageNameValue { get; set; } = "com.example.bralenia";
	}

	public class Activity : Context
	{
		public Activity ()
		{
			Window = new Window (this);
		}

		public Window Window { get; }

		public bool IsFinishing { get; private set; }

		public bool IsDestroyed { get; private set; }

		internal bool IsResumed { get; private set; }

		public View? CurrentFocus => View.Focused is { } v && v.RootView == Window.DecorView ? v : null;

		protected virtual void OnCreate (Bundle? savedInstanceState)
		{
		}

		protected virtual void OnStart ()
		{
		}

		protected virtual void OnResume ()
		{
		}

		protected virtual void OnPause ()
		{
		}

		protected virtual void OnStop ()
		{
		}

		protected virtual void OnDestroy ()
		{
		}

		public virtual void OnRequestPermissionsResult (int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
		{
		}

		protected virtual void OnActivityResult (int requestCode, [GeneratedEnum] Result resultCode, Intent? data)
		{
		}

		public virtual bool OnKeyDown ([GeneratedEnum] Keycode keyCode, KeyEvent? e)
		{
			if (keyCode != Keycode.Back)
				return false;
			OnBackPressed ();
			return true;
		}

		public virtual bool OnKeyUp ([GeneratedEnum] Keycode keyCode, KeyEvent? e) => false;

		public virtual void OnBackPressed () => Finish ();

		public virtual bool DispatchTouchEvent (MotionEvent ev) => Window.DecorView.DispatchTouchEvent (ev) || OnTouchEvent (ev);

		public virtual bool OnTouchEvent (MotionEvent e) => false;

		/// <summary>The focused view sees the key first (its KeyPress), then the activity's OnKeyDown / OnKeyUp.</summary>
		public virtual bool DispatchKeyEvent (KeyEvent e)
		{
			if (CurrentFocus is { } focused && focused.DispatchKeyEvent (e))
				return true;
			return e.Action == KeyEventActions.Down ? OnKeyDown (e.KeyCode, e) : OnKeyUp (e.KeyCode, e);
		}

		public void SetContentView (View view) => Window.SetContentView (view);

		public View? FindViewById (int id) => Window.FindViewById (id);

		public void RunOnUiThread (Action action)
		{
			if (Looper.MainLooper.IsCurrentThread)
				action ();
			else
				Looper.MainLooper.Post (action);
		}

		public virtual void Finish ()
		{
			if (IsFinishing)
				return;
			IsFinishing = true;
			Looper.MainLooper.Post (() =>
			{
				if (IsResumed)
					PerformPause ();
				OnStop ();
				OnDestroy ();
				IsDestroyed = true;
			});
		}

		public void RequestPermissions (string[] permissions, int requestCode)
		{
			var results = permissions.Select (CheckSelfPermission).ToArray ();
			for (int i = 0; i < permissions.Length; i++)
				Console.WriteLine ($"[permission] {permissions[i]} {results[i]}");
			Looper.MainLooper.Post (() => OnRequestPermissionsResult (requestCode, permissions, results));
		}

		public bool ShouldShowRequestPermissionRationale (string permission) => false;

		/// <summary>The started activity's answer comes from the stand-in that made the intent (Google sign-in); any other is printed and cancelled.</summary>
		public virtual void StartActivityForResult (Intent intent, int requestCode)
		{
			(Result, Intent?) answer = (Result.Canceled, null);
			if (intent.ResultProvider is { } provider)
				answer = provider ();
			else
				Console.WriteLine ($"[intent] {intent} (for a result: cancelled)");
			Looper.MainLooper.Post (() => OnActivityResult (requestCode, answer.Item1, answer.Item2));
		}

		internal void PerformCreate (Bundle? savedInstanceState) => OnCreate (savedInstanceState);

		internal void PerformStart () => OnStart ();

		internal void PerformResume ()
		{
			IsResumed = true;
			OnResume ();
		}

		internal void PerformPause ()
		{
			IsResumed = false;
			OnPause ();
		}
	}

	public class NotificationManager : Java.Lang.Object
	{
		public static NotificationManager FromContext (Context context) => new ();

		public void Cancel (string? tag, int id)
		{
			Console.WriteLine ($"[notification] cancel {tag} {id}");
		}
	}
}
