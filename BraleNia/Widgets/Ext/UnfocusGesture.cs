using Widgets.Core;

namespace Widgets.Ext;

public class UnfocusGesture(Action callback) : AGesture
{
    DateTime _downTime;

    public override void OnEvent(AGestureEvent evt)
    {
        switch (evt)
        {
            case FingerDownEvent or MouseDownEvent:
                // Only the latest press time is kept.
                _downTime = DateTime.UtcNow;
                return;
            case FingerUpEvent or MouseUpEvent:
                // Require a short time between down and up to name it a click event, not a drag
                if (DateTime.UtcNow < _downTime.AddSeconds(1)) callback?.Invoke();
                return;
        }
    }

    /// <summary>
    /// Helper static method for recursively unfocusing text inputs inside container and scroll widgets
    /// </summary>
    public static void UnfocusRecursive(AWidget widget)
    {
        // Unknown widget types are skipped; only containers and scroll widgets are recursed into.
        switch (widget)
        {
            case ContainerWidget w:
                foreach (var x in w.Widgets)
                    UnfocusRecursive(x);
                break;
            case ScrollWidget w:
                UnfocusRecursive(w.Content);
                break;
            case TextInputWidget w:
                w.Focused = false;
                break;
            case TextMultilineInputWidget w:
                // Multiline inputs clear focus through an event instead of a property.
                w.ClearFocus.Fire();
                break;
        }
    }
}
