/*
 * Handles broadcasts whose action has the form "id:key": "12:opened" cancels the notification with
 * tag "12" and id 12, then appends 12 to the "opened" set in LocalNotificationStorage.
 */
using Android.App;
using Android.Content;

namespace Services;

[BroadcastReceiver]
public class LocalNotivicationBroadcastReceiver : BroadcastReceiver
{
    public override void OnReceive(Context context, Intent intent)
    {
        Console.WriteLine("==== LocalNotivicationReceiver.OnReceive(" + intent.Action + ") ====");
        var action = intent.Action;
        if (action == null)
            return;
        var i = action.IndexOf(':');
        if (i == -1)
            return;
        // Actions without a colon or with a non-integer prefix are ignored.
        if (!int.TryParse(action.Substring(0, i), out var id))
            return;
        var key = action.Substring(i+1);
        if(key == null)
            return;
        
        // The id's text also serves as the tag, so this cancels only a notification posted with
        // that same tag and id.
        NotificationManager.FromContext(context).Cancel($"{id}", id);
        LocalNotificationStorage.AppendInt(context, key, id);
    }
}
