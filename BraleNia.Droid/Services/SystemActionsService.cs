/*
 * Opens the system settings page that shows this app's details, found through the current
 * activity's package name.
 */
using Android.Content;
using Android.Net;
using Uri = Android.Net.Uri;

namespace Services;

public class SystemActionsService : ISystemActionsService
{
    private readonly AndroidAppLifecycleService _lifecycleService;

    public SystemActionsService(AndroidAppLifecycleService lifecycleService)
    {
        _lifecycleService = lifecycleService;
    }

    public void OpenSystemSettingsApp()
    {
        var activity = _lifecycleService.Activity;
        var intent = new Intent(Android.Provider.Settings.ActionApplicationDetailsSettings);
        intent.AddFlags(ActivityFlags.NewTask);
        // Builds a "package:" URI carrying the package name, which tells the settings screen which
        // app to show.
        var uri = Uri.FromParts("package", activity.PackageName, null);
        intent.SetData(uri);
        activity.StartActivity(intent);
    }
}
