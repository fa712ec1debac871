/*
 * Starts the app and relays the activity's platform callbacks. The first OnCreate in the process
 * builds the shared app over a set of platform services. A later OnCreate reuses that app and its
 * services, points the static activity provider and window host at the new activity, and asks the
 * app to start again. Each callback goes to AndroidAppLifecycleService first. The activity's own
 * handling then runs always for resume, pause and permission results, and for activity results and
 * keys only when the service leaves them unhandled.
 */
#pragma warning disable CS1591

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Services;
using Widgets.Droid;

namespace BraleNia.Droid
{
	/// <summary>
	/// The app's start: builds the dependencies over this activity once, runs the storyboard and
	/// finishes when it ends closed; passes the platform's callbacks on to the services.
	/// </summary>
	[Activity (Label = "BraleNia", MainLauncher = true, Exported = true)]
	public class MainActivity : Activity
	{
		// Google sign-in gives an ID token only when the app names its server's client id.
		const string GoogleServerClientId = "bralenia-server.apps.googleusercontent.com";

		/// <summary>
		/// These are static so that one provider and one host outlive each activity instance.
		/// OnCreate points them at the new activity, and the services built once keep holding these
		/// same objects.
		/// </summary>
		static readonly ActivityProvider s_activityProvider = new ();
		/// <summary>
		/// Its constructor subscribes to the lifecycle service's key events, so a single static
		/// instance subscribes only once.
		/// </summary>
		static readonly SingleWindowHost s_windowHost = new ();

		/// <summary>
		/// This is async void, so Android treats OnCreate as done at the first await, before the
		/// start has finished.
		/// </summary>
		protected override async void OnCreate (Bundle? savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			var lifecycle = AndroidAppLifecycleService.Instance;
			lifecycle.OnCreate (this, savedInstanceState);
			// Both are set before the app is created or started, so the services and ShowWindow
			// find this activity. ShowWindow needs Attach to have run first.
			s_activityProvider.Activity = this;
			s_windowHost.Attach (this);
			// This is null only before the first Create; after that the existing app and its
			// services are reused.
			if (BraleNiaAppBase.Shared == null)
			{
				// One Storage instance is passed both as Storage and to the local bookshelf, so
				// both read and write the same store.
				var storage = new Storage ();
				BraleNiaAppBase.Create (new BraleNiaAppDependencies
				{
					ImageFactory = new ImageFactory (this),
					CameraPermissionService = new CameraPermissionService (s_activityProvider),
					ToastService = new ToastService (lifecycle),
					CopyPasteService = new CopyPasteService (lifecycle),
					Storage = storage,
					LocalBookshelfBackend = new LocalBookshelfBackend (storage),
					AnalyticsService = new FirebaseAnalyticsService (lifecycle),
					SystemActionsService = new SystemActionsService (lifecycle),
					PlatformInfo = new PlatformInfo (lifecycle),
					ExternalAppService = new ExternalAppService (lifecycle),
					SingleWindowHost = s_windowHost,
					AppLifecycleService = lifecycle,
					GoogleHelper = new GoogleHelperService (lifecycle, GoogleServerClientId),
					AppleSignIn = new EmptyAppleSignInService (),
				});
			}
			if (await BraleNiaAppBase.Shared.StartFromMainIfStopped ())
				lifecycle.Activity.Finish ();
		}

		protected override void OnResume ()
		{
			base.OnResume ();
			AndroidAppLifecycleService.Instance.OnResume (this);
		}

		protected override void OnPause ()
		{
			// The service hears of the pause before the base call, the reverse of the order in
			// OnResume.
			AndroidAppLifecycleService.Instance.OnPause (this);
			base.OnPause ();
		}

		public override void OnRequestPermissionsResult (int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
		{
			AndroidAppLifecycleService.Instance.OnRequestPermissionsResult (this, requestCode, permissions, grantResults);
			// Both the lifecycle service and the activity provider see each result, so either of
			// them may have made the request.
			s_activityProvider.OnRequestPermissionsResult (requestCode, permissions, grantResults);
			base.OnRequestPermissionsResult (requestCode, permissions, grantResults);
		}

		protected override void OnActivityResult (int requestCode, [GeneratedEnum] Result resultCode, Intent? data)
		{
			// A true result means the service consumed it, and the base handler is skipped.
			if (!AndroidAppLifecycleService.Instance.OnActivityResult (this, requestCode, resultCode, data))
				base.OnActivityResult (requestCode, resultCode, data);
		}

		public override bool OnKeyDown ([GeneratedEnum] Keycode keyCode, KeyEvent? e)
		{
			// Because || short-circuits, base.OnKeyDown runs only when the service returns false.
			return AndroidAppLifecycleService.Instance.OnKeyDown (this, keyCode, e) || base.OnKeyDown (keyCode, e);
		}
	}
}
