/*
 * Tracks the current Android activity and passes its callbacks (create, resume and pause,
 * permission results, activity results, key presses) on to subscribers through one shared
 * instance. OnCreate stores the activity and raises ActivityChanged, which GetActivityAsync waits
 * on when no activity is stored yet. OnResume and OnPause update Resumed unless _blockPauseResume
 * is set, and OnRequestPermissionsResult clears that flag. RegisterActionForResult hands out
 * rising request codes that OnActivityResult later maps back to their callbacks.
 */
using System.ComponentModel;
using Android.App;
using Android.Content.PM;
using Android.Views;

namespace Services;

public class AndroidAppLifecycleService : IAppLifecycleService
{
    /// <summary>
    /// The private constructor keeps other code from creating more instances than this one.
    /// </summary>
    public static readonly AndroidAppLifecycleService Instance = new();

    private AndroidAppLifecycleService()
    {
    }

    private Activity _activity;
    public Activity Activity => _activity;
    /// <summary>
    /// Returns the stored activity at once if OnCreate has run; otherwise waits until
    /// ActivityChanged fires with a non-null activity.
    /// </summary>
    public async Task<Activity> GetActivityAsync()
    {
        if (_activity is { })
            return _activity;
        var tcs = new TaskCompletionSource<Activity>();
        void ActivityChangedAction()
        {
            var activity = _activity;
            if (activity is not null)
                tcs.TrySetResult(activity);
        }
        // Subscribes before awaiting, so an OnCreate that runs in the meantime still completes the
        // task; the check after subscribing covers one that ran between the first check and it.
        ActivityChanged += ActivityChangedAction;
        ActivityChangedAction();
        var res = await tcs.Task;
        // Removes the handler once the task is done so it doesn't stay attached to the event.
        ActivityChanged -= ActivityChangedAction;
        return res;
    }

    public event Action ActivityChanged;
    private Action<Activity, bool> ActivityResumePauseChanged;
    public event Action<Activity, int, string[], Permission[]> RequestPermissionsResultEvent;
    public event Action<Activity, Keycode, KeyEvent, HandledEventArgs> KeyDownEvent;

    /// <summary>
    /// Each new activity replaces the stored one, and the notification also completes any pending
    /// GetActivityAsync wait.
    /// </summary>
    public void OnCreate(Activity activity, Android.OS.Bundle savedInstanceState)
    {
        _activity = activity;
        ActivityChanged?.Invoke();
    }

    private bool _blockPauseResume;
    public void OnRequestPermissionsResult(Activity activity, int requestCode, string[] permissions,
        Permission[] grantResults)
    {
        // Clears the flag that makes OnResume and OnPause ignore their calls.
        _blockPauseResume = false;
        RequestPermissionsResultEvent?.Invoke(activity, requestCode, permissions, grantResults);
    }

    private bool _resumed;

    public bool Resumed
    {
        get => _resumed;
        set
        {
            // Setting the same value does nothing, so ResumedChanged fires only on a real change.
            if (_resumed == value)
                return;
            _resumed = value;
            Console.WriteLine($"Resumed:{Resumed}");
            ResumedChanged?.Invoke();
        }
    }

    private Action ResumedChanged;


    public void OnResume(Activity activity)
    {
        // While the flag is set, the call is dropped and Resumed keeps its value.
        if (_blockPauseResume)
            return;
        Resumed = true;
        ActivityResumePauseChanged?.Invoke(activity, true);
    }

    public void OnPause(Activity activity)
    {
        if (_blockPauseResume)
            return;
        Resumed = false;
        ActivityResumePauseChanged?.Invoke(activity, false);
    }

    public Android.Content.Context ApplicationConext => Android.App.Application.Context;

    /// <summary>
    /// Codes start at 8000 and go up by one per registration: the first call gets 8000, the second
    /// 8001.
    /// </summary>
    private int _nextRequestCode = 8000;
    private readonly Dictionary<int, Action<Android.App.Result, Android.Content.Intent>> _onActivityResultActions = new();

    /// <summary>
    /// Keeps the action and returns the request code to start the activity with; OnActivityResult
    /// calls the action when a result comes back with that code.
    /// </summary>
    public int RegisterActionForResult(Action<Android.App.Result, Android.Content.Intent> action)
    {
        var requestCode = _nextRequestCode++;
        _onActivityResultActions[requestCode] = action;
        return requestCode;
    }

    /// <summary>
    /// Returns true if an action was registered for the request code.
    /// </summary>
    public bool OnActivityResult(Activity activity, int requestCode, Android.App.Result resultCode,
        Android.Content.Intent data)
    {
        // A code never registered here returns false, so the caller can handle the result some
        // other way.
        if (!_onActivityResultActions.TryGetValue(requestCode, out var action))
            return false;
        action(resultCode, data);
        return true;
    }

    /// <summary>
    /// Subscribers set Handled on the shared args, which start false; if several subscribers set
    /// it, the last write decides the return value.
    /// </summary>
    public bool OnKeyDown(Activity activity, Keycode keyCode, KeyEvent e)
    {
        var ev = new HandledEventArgs();
        ev.Handled = false;
        KeyDownEvent?.Invoke(activity, keyCode, e, ev);
        return ev.Handled;
    }
}
