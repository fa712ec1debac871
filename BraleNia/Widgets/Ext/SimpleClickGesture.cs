using Widgets.Core;

namespace Widgets.Ext;

/// <summary>
/// Invokes the action on press down, not on release; Empty has no action.
/// </summary>
public class SimpleClickGesture(Action? action = null) : AGesture
{
    public static readonly SimpleClickGesture Empty = new();

    public override void OnEvent(AGestureEvent evt)
    {
        if (evt is FingerDownEvent or MouseDownEvent) action?.Invoke();
    }
}
