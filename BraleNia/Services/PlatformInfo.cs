/*
 * Provides Android platform details: the top safe-area inset, the app version and a device
 * description. The constructor starts polling every 17 ms until the content view has a height. It
 * then stores the top inset measured from the window's visible frame and publishes this object
 * through Changed. SetInsets publishes only when a value moves by more than 0.001. Changed filters
 * out the subject's initial null, so subscribers receive nothing until a measurement has been
 * published.
 */
using Android.App;
using Android.Content;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace Services
{
	public class PlatformInfo : IPlatformInfo
	{
		readonly BehaviorSubject<IPlatformInfo?> _changed = new(null);
		readonly Activity _activity;
		readonly Context _context;
		public double SafeAreaInsetsLeft { get; private set; }
		public double SafeAreaInsetsRight { get; private set; }
		public double SafeAreaInsetsTop { get; private set; }
		public double SafeAreaInsetsBottom { get; private set; }
		public IObservable<IPlatformInfo> Changed => _changed.Where(it => it != null)!;

		public PlatformInfo(Activity activity, Context? context)
		{
			_activity = activity;
			// Falls back to the activity when no separate context is given.
			_context = context ?? activity;
			StartUpdateSizes();
		}

		private void SetInsets(double left, double top, double right, double bottom)
		{
			if (
					Math.Abs(SafeAreaInsetsLeft - left) > 0.001 ||
					Math.Abs(SafeAreaInsetsTop - top) > 0.001 ||
					Math.Abs(SafeAreaInsetsRight - right) > 0.001 ||
					Math.Abs(SafeAreaInsetsBottom - bottom) > 0.001
				)
			{
				SafeAreaInsetsLeft = left;
				SafeAreaInsetsTop = top;
				SafeAreaInsetsRight = right;
				SafeAreaInsetsBottom = bottom;
				_changed.OnNext(this);
			}
		}

		private async void StartUpdateSizes()
		{
			while (true)
			{
				// The loop ends only when a measurement succeeds; an exception or a zero-height
				// content view keeps it polling.
				if (TryGetDecorViewPadding(out var topPadding))
				{
					SetInsets(0, topPadding, 0, 0);
					return;
				}
				await Task.Delay(17);
			}
		}

		//Активный способ
		private bool TryGetDecorViewPadding(out int topPadding)
		{
			try
			{
				// With no activity the inset is reported as 0 and counted as success, which ends
				// the polling loop.
				if (_activity == null)
				{
					topPadding = 0;
					return true;
				}

				var window = _activity.Window;

				var rootView = window.FindViewById(Android.Resource.Id.Content);

				if (rootView.Height > 0)
				{
					var visibleSize = new Android.Graphics.Rect();
					window.DecorView.GetWindowVisibleDisplayFrame(visibleSize);

					var density = _activity.Resources.DisplayMetrics.Density;

					// Visible-frame top minus content-view top, each converted from pixels by the
					// density. At density 3, a frame top of 72 and a view top of 0 give 24.
					topPadding = (int)(visibleSize.Top / density - rootView.Top / density);
					return true;
				}
			}
			catch (Exception)
			{
			}
			topPadding = 0;
			return false;
		}

		//Не активный устаревший способ
		public bool TryGetStatusBarHeight(out int statusBarHeight)
		{
			try
			{
				// Looks up the system status_bar_height dimension and converts it from pixels by
				// the density. Returns false when the resource is missing or a call throws.
				int resourceId = _activity.Resources.GetIdentifier("status_bar_height", "dimen", "android");
				if (resourceId > 0)
				{
					var marginInPixelSize = _activity.Resources.GetDimensionPixelSize(resourceId);
					var density = _activity.Resources.DisplayMetrics.Density;

					statusBarHeight = (int)(marginInPixelSize / density);
					return true;
				}
			}
			catch (Exception)
			{
			}
			statusBarHeight = 0;
			return false;
		}

		public string GetAppVersion()
		{
			try
			{
				// Returns an empty string when the package lookup throws.
				var packageInfo = _context.PackageManager.GetPackageInfo(_context.PackageName, 0);
				return packageInfo.VersionName;
			}
			catch (Exception)
			{
				return "";
			}
		}

		public string GetSystemName()
		{
			return "Android";
		}

		public string GetAppInfo()
		{
			try
			{
				var packageInfo = _context.PackageManager.GetPackageInfo(_context.PackageName, 0);
				// Brand, model and product come first, then the OS release and the app version,
				// separated by ___ markers.
				return $"{Android.OS.Build.Brand} {Android.OS.Build.Model} {Android.OS.Build.Product} ___ {Android.OS.Build.VERSION.Release} ___ v. {packageInfo.VersionName}";
			}
			catch (Exception)
			{
				return "";
			}
		}
	}
}
