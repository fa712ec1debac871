/*
 * Stores string values by key in a private shared-preferences file opened once at construction.
 * LoadString and SaveString catch any exception and log it at debug level; LoadString then returns
 * the default, and SaveString does nothing more.
 */
using Android.App;
using Android.Content;

namespace Services;

public class Storage : IStorage
{
    private readonly ISharedPreferences _preferences;

    public Storage()
    {
        // Private mode makes the file private to the app.
        _preferences = Application.Context.GetSharedPreferences("_name_", FileCreationMode.Private);
    }

    public string LoadString(string key, string defaultValue)
    {
        try
        {
            // Returns defaultValue when the key is absent.
            return _preferences!.GetString(key, defaultValue);
        }
        catch (Exception exception)
        {
            _log.Debug($"{nameof(SaveString)} Exception:{exception}");
            return defaultValue;
        }
    }

    public void SaveString(string key, string value)
    {
        try
        {
            var editor = _preferences.Edit();
            // Saving null deletes the key, so a later load returns the caller's default.
            if (value == null)
            {
                editor.Remove(key);
            }
            else
            {
                editor.PutString(key, value);
            }

            // Commit writes the change synchronously before returning.
            editor.Commit();
        }
        catch (Exception exception)
        {
            _log.Debug($"{nameof(SaveString)} Exception:{exception}");
        }
    }

    private static readonly Logger _log = ServicesLoggerBuilder.Get();
}
