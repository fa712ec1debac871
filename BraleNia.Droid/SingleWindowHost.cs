#pragma warning disable CS1591

using System.ComponentModel;
using Android.App;
using Android.Views;
using Services;
using Widgets.Browser.Droid;
using Widgets.Core;
using Widgets.Droid;

namespace BraleNia.Droid
{
	/// <summary>
	/// The app's one window: shows a page's root widget as the activity's content and gives the
	/// phone's back key to that root's gestures.
	/// </summary>
	public class SingleWindowHost : ISingleWindowHost
	{
		Activity? _activity;
		ViewFactory? _viewFactory;
		RootWidgetView? _view;
		RootWidget? _root;

		public SingleWindowHost ()
		{
			AndroidAppLifecycleService.Instance.KeyDownEvent += OnKeyDown;
		}

		/// <summary>Shows the windows in this activity from now on, the current one at once.</summary>
		public void Attach (Activity activity)
		{
			_activity = activity;
			_viewFactory = new ViewFactory (activity);
			BrowserWidgetModule.Register (_viewFactory);
			_view = null;
			if (_root is { } root)
				ShowWindow (root);
		}

		public void ShowWindow (RootWidget root)
		{
			if (_view is { } old)
			{
				old.Widget = null;
				_viewFactory!.ReturnView (old);
			}
			_root = root;
			_view = _viewFactory!.GetView (root);
			_activity!.SetContentView (_view);
		}

		void OnKeyDown (Activity activity, Keycode keyCode, KeyEvent e, HandledEventArgs args)
		{
			if (keyCode != Keycode.Back || _root is not { } root)
				return;
			var gestures = root.Gestures.OfType<PhoneBackKeyPressedGesture> ().ToList ();
			foreach (var gesture in gestures)
				gesture.OnEvent (new PhoneBackKeyPressedEvent ());
			args.Handled = gestures.Count > 0;
		}
	}
}
