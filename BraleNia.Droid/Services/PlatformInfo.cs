/*
 * Reports screen size and safe-area insets in density-independent units, plus app and device
 * details. At construction and on each ActivityChanged it waits for an activity, reads the display
 * metrics, and on Android 15 and newer attaches a window-insets listener. Inset updates go through
 * SetInsets, which raises Changed only when a value actually moves. Screen size updates don't
 * raise Changed.
 */
using Android.Graphics;
using Android.OS;
using Android.Views;

namespace Services;

public class PlatformInfo : IPlatformInfo
{
    private readonly InsetsListener _listener;
    private readonly AndroidAppLifecycleService _appLifecycle;

    public event Action Changed;

    public PlatformInfo(AndroidAppLifecycleService appLifecycle)
    {
        _appLifecycle = appLifecycle;
        _listener = new InsetsListener((insets) =>
        {
            OnInsetsChanged(insets);
        });

        // Subscribing means each later activity is measured again, and the direct call covers an
        // activity that already exists.
        appLifecycle.ActivityChanged += StartUpdateSizes;
        StartUpdateSizes();
    }

    public double ScreenWidth
    {
        get => _screenWidth;
        private set => _screenWidth = value;
    }

    public double ScreenHeight { get; private set; }

    public double SafeAreaInsetsLeft { get; private set; }
    public double SafeAreaInsetsRight { get; private set; }
    public double SafeAreaInsetsTop { get; private set; }
    public double SafeAreaInsetsBottom { get; private set; }
    private double _screenWidth;

    private void SetInsets(double left, double top, double right, double bottom)
    {
        // The 0.001 tolerance keeps float rounding from raising Changed, and all four values are
        // replaced together when any one differs.
        if (Math.Abs(SafeAreaInsetsLeft - left) > 0.001 || Math.Abs(SafeAreaInsetsTop - top) > 0.001 ||
            Math.Abs(SafeAreaInsetsRight - right) > 0.001 || Math.Abs(SafeAreaInsetsBottom - bottom) > 0.001)
        {
            SafeAreaInsetsLeft = left;
            SafeAreaInsetsTop = top;
            SafeAreaInsetsRight = right;
            SafeAreaInsetsBottom = bottom;

            Changed?.Invoke();
        }
    }

    private async void StartUpdateSizes()
    {
        var activity = await _appLifecycle.GetActivityAsync();
        // Density is pixels per dp: 1080 px wide at density 2.75 gives about 392.7.
        var density = activity.Resources.DisplayMetrics.Density;
        ScreenWidth = activity.Resources.DisplayMetrics.WidthPixels / density;
        ScreenHeight = activity.Resources.DisplayMetrics.HeightPixels / density;

        // Below this SDK level the insets keep their previous values, 0 at first.
        if (Build.VERSION.SdkInt < BuildVersionCodes.VanillaIceCream)
            return;
        activity.Window.DecorView.SetOnApplyWindowInsetsListener(_listener);
        // Reads the current insets because the listener fires only on later dispatches; the value
        // is null while the view isn't attached.
        var windowInsets = activity.Window.DecorView.RootWindowInsets;
        if (windowInsets == null)
            return;
        OnInsetsChanged(windowInsets);
    }

    private void OnInsetsChanged(WindowInsets insets)
    {
        // Uses the application context's density, not the activity's.
        var density = _appLifecycle.ApplicationConext.Resources.DisplayMetrics.Density;
        SetInsets(insets.SystemWindowInsetLeft / density, insets.SystemWindowInsetTop / density,
            insets.SystemWindowInsetRight / density, insets.SystemWindowInsetBottom / density);
    }

    public string GetAppVersion()
    {
        try
        {
            var pInfo = _appLifecycle.ApplicationConext.PackageManager.GetPackageInfo(_appLifecycle.ApplicationConext.PackageName, 0);
            return pInfo.VersionName;
        }
        catch (Exception)
        {
            // Any failure to read the package info yields an empty string.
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
            var pInfo = _appLifecycle.ApplicationConext.PackageManager.GetPackageInfo(_appLifecycle.ApplicationConext.PackageName, 0);
            // Produces text like "brand model product ___ release ___ v. version".
            return Build.Brand + " " + Build.Model + " " + Build.Product + " ___ " + Build.VERSION.Release + " ___ v. " + pInfo.VersionName;
        }
        catch (Exception)
        {
            return "";
        }
    }

    private class InsetsListener : Java.Lang.Object, View.IOnApplyWindowInsetsListener
    {
        private readonly Action<WindowInsets> _callback;

        public InsetsListener(Action<WindowInsets> callback)
        {
            _callback = callback;
        }

        /// <summary>
        /// Task.Yield runs the callback later rather than inside the insets dispatch.
        /// </summary>
        private async void RaiseCallback(WindowInsets insets)
        {
            await Task.Yield();
        _callback(insets);
        }
        public WindowInsets OnApplyWindowInsets(View v, WindowInsets insets)
        {
            Console.WriteLine($"Insets: {insets.SystemWindowInsets} - {insets.StableInsets}");
            RaiseCallback(insets);
            // Setting a listener replaces the view's own insets handling, so this call keeps the
            // default behaviour.
            v.OnApplyWindowInsets(insets);

            return insets;
        }
    }
}
