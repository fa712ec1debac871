/*
 * Sends named events with optional string parameters to Firebase Analytics on Android. The
 * constructor starts fetching the current activity in the background, and events logged before the
 * analytics instance exists are dropped, not queued.
 */
namespace Services;

using Android.OS;
using Firebase.Analytics;
using System.Collections.Generic;

public class FirebaseAnalyticsService : IAnalyticsService
{
    private readonly AndroidAppLifecycleService _lifecycleService;
    private FirebaseAnalytics? _firebaseAnalytics;
    private bool _isAvailable;

    public FirebaseAnalyticsService(AndroidAppLifecycleService lifecycleService)
    {
        _lifecycleService = lifecycleService;
        InitAsync();
    }

    /// <summary>
    /// The constructor does not await this, so the service can be used before initialization
    /// completes.
    /// </summary>
    private async void InitAsync()
    {
        var activity = await _lifecycleService.GetActivityAsync();

        _firebaseAnalytics = FirebaseAnalytics.GetInstance(activity);
        _isAvailable = _firebaseAnalytics != null;
    }

    public void LogEvent(string eventName, Dictionary<string, string>? parameters)
    {
        if (!_isAvailable)
            return;

        var bundle = new Bundle();
        if (parameters != null)
        {
            foreach (var parameter in parameters)
            {
                bundle.PutString(parameter.Key, parameter.Value);
            }
        }

        // The flag becomes true only after a non-null instance is stored, which is why the
        // null-forgiving access here holds.
        _firebaseAnalytics!.LogEvent(eventName, bundle);
    }
}
