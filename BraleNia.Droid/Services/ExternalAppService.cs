/*
 * Opens outside apps through view intents: OpenBrowser shows a URL, and OpenMarket opens this
 * app's store listing, built from the activity's package name.
 */
using System.Diagnostics;
using Android.Content;
using Android.Net;
using Uri = Android.Net.Uri;

namespace Services;

public class ExternalAppService : IExternalAppService
{
    private readonly AndroidAppLifecycleService _lifecycleService;
    public ExternalAppService(AndroidAppLifecycleService lifecycleService)
    {
        _lifecycleService = lifecycleService;
    }

    public void OpenBrowser(string url)
    {
        try
        {
            // Null URLs and URLs starting with "data" are dropped without starting anything.
            if (url == null || url.StartsWith("data"))
                return;
            var uri = Uri.Parse(url);
            var intent = new Intent(Intent.ActionView, uri);
            // NewTask lets the viewer start in a task of its own.
            intent.AddFlags(ActivityFlags.NewTask);
            _lifecycleService.Activity.StartActivity(intent);
        }
        catch (Exception ex)
        {
            // Failures, for example when no app can handle the intent, are logged and not
            // rethrown.
            Log.Warn(ex.ToString());
        }
    }

    private static readonly Logger Log = ServicesLoggerBuilder.Get();

    public void OpenMarket(string url)
    {
        var activity = _lifecycleService.Activity;
        try
        {
            var uri = Uri.Parse("market://details?id=" + activity.PackageName);
            var intent = new Intent(Intent.ActionView, uri);
            intent.AddFlags(ActivityFlags.NoHistory | ActivityFlags.MultipleTask | ActivityFlags.NewDocument);
            activity.StartActivity(intent);
        }
        catch
        {
            // If the market intent throws, for example when no store app is installed, the same
            // listing opens as a web page through OpenBrowser.
            OpenBrowser("http://play.google.com/store/apps/details?id=" + activity.PackageName);
        }
    }
}
