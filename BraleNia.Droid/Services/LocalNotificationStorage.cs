/*
 * Keeps lists of integers as string sets in a private shared-preferences file, one set per key.
 * The preferences and a change listener are created on first use and shared by all later calls,
 * and the listener forwards every change to Changed.
 */
using Android.Content;

namespace Services;

public static class LocalNotificationStorage
{
    private static ISharedPreferences _prefs;
    private static ChangeListener _listener;
    private static Action Changed;

    private static ISharedPreferences InitPrefs(Context context)
    {
        if (_prefs == null)
        {
            // The listener is kept in a static field because Android holds preference listeners
            // only weakly, so without this reference it could be collected.
            _listener = new ChangeListener(key =>
            {
                Changed?.Invoke();
            });
            _prefs = context.GetSharedPreferences("local_notification_service", FileCreationMode.Private);
            _prefs.RegisterOnSharedPreferenceChangeListener(_listener);
        }
        return _prefs;
    }

    public static void AppendInt(Context context, string key, int n)
    {
        var prefs = InitPrefs(context);
        // Copies the stored set, or starts empty when the key is missing, because the returned set
        // must not be modified. As a set, it keeps one copy of a repeated number: appending 5
        // twice leaves {"5"}.
        var list = new List<string>(prefs.GetStringSet(key, null) ?? []);
        list.Add($"{n}");
        var editor = prefs.Edit();
        editor.PutStringSet(key, list);
        // Commit writes synchronously and then triggers the change listener.
        editor.Commit();
    }

    private class ChangeListener : Java.Lang.Object, ISharedPreferencesOnSharedPreferenceChangeListener
    {
        private readonly Action<string> _action;
        public ChangeListener(Action<string> action)
        {
            _action = action;
        }

        public void OnSharedPreferenceChanged(ISharedPreferences sharedPreferences, string key)
        {
            _action(key);
        }
    }
}
