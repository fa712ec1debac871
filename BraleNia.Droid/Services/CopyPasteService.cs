/*
 * Puts text on the system clipboard as a plain-text clip, reaching the clipboard manager through
 * the current activity.
 */
using Android.Content;

namespace Services;

public class CopyPasteService : ICopyPasteService
{
    private readonly AndroidAppLifecycleService _activityService;

    public CopyPasteService(AndroidAppLifecycleService activityService)
    {
        _activityService = activityService;
    }

    public string Text
    {
        set
        {
            // Needs an activity that OnCreate has already stored.
            var clipboard = (ClipboardManager)_activityService.Activity.GetSystemService(Context.ClipboardService);
            // "text" is the clip's label; value is its content.
            var clip = ClipData.NewPlainText("text", value);
            clipboard.PrimaryClip = clip;
        }
    }
}
