/*
 * Turns mouse or finger press, move and release events into a press animation and a click. A press
 * shows the down animation. Dragging outside the widget hides it, and dragging back shows it
 * again. Release always hides it and clicks only if it happens inside the widget.
 */
using Widgets.Core;

namespace Widgets.Ext;

public class DefaultButtonGesture(AWidget widget) : AGesture
{
    public Action? AnimateDown;
    public Action? AnimateUp;
    /// <summary>
    /// _mouseDown gates move events, so movement without a press is ignored; _pressed holds the
    /// last reported state, so the animations fire only when that state changes.
    /// </summary>
    bool _mouseDown, _pressed;
    public Action? Click;

    void Down(float x, float y)
    {
        _pressed = true;
        AnimateDown?.Invoke();
    }

    void Move(float x, float y)
    {
        // Coordinates are relative to the widget and the bounds are inclusive: on a 100-wide
        // widget, x 100 counts as inside and 100.5 does not.
        var pressed = 0 <= x && x <= widget.Width && 0 <= y && y <= widget.Height;
        if (_pressed != pressed)
        {
            _pressed = pressed;
            if (_pressed) AnimateDown?.Invoke();
            else AnimateUp?.Invoke();
        }
    }

    void Up(float x, float y)
    {
        var isInside = 0 <= x && x <= widget.Width && 0 <= y && y <= widget.Height;
        AnimateUp?.Invoke();
        if (isInside) Click?.Invoke();
    }

    void Cancel() => AnimateUp?.Invoke();

    public override void OnEvent(AGestureEvent evt)
    {
        switch (evt)
        {
            case MouseDownEvent e:
                _mouseDown = true;
                Down(e.X, e.Y);
                break;
            case MouseMoveEvent e when _mouseDown:
                Move(e.X, e.Y);
                break;
            case MouseUpEvent e:
                _mouseDown = false;
                Up(e.X, e.Y);
                break;
            case MouseCaptureLostEvent:
                _mouseDown = false;
                Cancel();
                break;
            case FingerDownEvent e:
                _mouseDown = true;
                Down(e.X, e.Y);
                break;
            case FingerMoveEvent e when _mouseDown:
                Move(e.X, e.Y);
                break;
            case FingerUpEvent e:
                _mouseDown = false;
                Up(e.X, e.Y);
                break;
            case FingerCancelEvent:
                _mouseDown = false;
                Cancel();
                break;
        }
    }
}
