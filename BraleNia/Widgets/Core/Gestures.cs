#pragma warning disable CS1591

using System;

namespace Widgets.Core;

/// <summary>
/// An input event given to a widget's gestures. Coordinates are relative to the widget.
/// </summary>
public abstract class AGestureEvent
{
}

public abstract class APointerEvent (float x, float y) : AGestureEvent
{
	public float X { get; } = x;
	public float Y { get; } = y;
}

public abstract class AFingerEvent (float x, float y, int fingerId) : APointerEvent (x, y)
{
	public int FingerId { get; } = fingerId;
}

public class FingerDownEvent (float x, float y, int fingerId) : AFingerEvent (x, y, fingerId);

public class FingerMoveEvent (float x, float y, int fingerId) : AFingerEvent (x, y, fingerId);

public class FingerUpEvent (float x, float y, int fingerId) : AFingerEvent (x, y, fingerId);

public class FingerCancelEvent (float x, float y, int fingerId) : AFingerEvent (x, y, fingerId);

public class MouseDownEvent (float x, float y) : APointerEvent (x, y);

public class MouseMoveEvent (float x, float y) : APointerEvent (x, y);

public class MouseUpEvent (float x, float y) : APointerEvent (x, y);

public class MouseCaptureLostEvent : AGestureEvent
{
}

/// <summary>
/// The phone's back key, given to the root widget's gestures.
/// </summary>
public class PhoneBackKeyPressedEvent : AGestureEvent
{
}

public abstract class AGesture
{
	public abstract void OnEvent (AGestureEvent evt);
}

/// <summary>
/// A gesture written as Down/Move/Up/Cancel; mouse and finger events both map to them.
/// </summary>
public abstract class CustomGesture : AGesture
{
	public virtual void Down (float x, float y)
	{
	}

	public virtual void Move (float x, float y)
	{
	}

	public virtual void Up (float x, float y)
	{
	}

	public virtual void Cancel (float x, float y)
	{
	}

	public override void OnEvent (AGestureEvent evt)
	{
		switch (evt)
		{
			case FingerDownEvent or MouseDownEvent:
				var down = (APointerEvent)evt;
				Down (down.X, down.Y);
				break;
			case FingerMoveEvent or MouseMoveEvent:
				var move = (APointerEvent)evt;
				Move (move.X, move.Y);
				break;
			case FingerUpEvent or MouseUpEvent:
				var up = (APointerEvent)evt;
				Up (up.X, up.Y);
				break;
			case FingerCancelEvent cancel:
				Cancel (cancel.X, cancel.Y);
				break;
			case MouseCaptureLostEvent:
				Cancel (0, 0);
				break;
		}
	}
}

/// <summary>
/// Runs the action when a press is released (finger or left mouse button). A cancelled press does nothing.
/// </summary>
public class LeftClickGesture (Action action) : AGesture
{
	public static readonly LeftClickGesture Empty = new (() => { });

	bool _down;

	public override void OnEvent (AGestureEvent evt)
	{
		switch (evt)
		{
			case FingerDownEvent or MouseDownEvent:
				_down = true;
				break;
			case FingerUpEvent or MouseUpEvent:
				if (_down)
					action ();
				_down = false;
				break;
			case FingerCancelEvent or MouseCaptureLostEvent:
				_down = false;
				break;
		}
	}
}

/// <summary>
/// Runs the action when a press held for at least the given number of seconds is released.
/// </summary>
public class LongLeftClickGesture (Action action, int seconds) : AGesture
{
	DateTime? _downTime;

	public override void OnEvent (AGestureEvent evt)
	{
		switch (evt)
		{
			case FingerDownEvent or MouseDownEvent:
				_downTime = DateTime.UtcNow;
				break;
			case FingerUpEvent or MouseUpEvent:
				if (_downTime is { } downTime && DateTime.UtcNow - downTime >= TimeSpan.FromSeconds (seconds))
					action ();
				_downTime = null;
				break;
			case FingerCancelEvent or MouseCaptureLostEvent:
				_downTime = null;
				break;
		}
	}
}

/// <summary>
/// Runs the action when the phone's back key is pressed.
/// </summary>
public class PhoneBackKeyPressedGesture (Action action) : AGesture
{
	public override void OnEvent (AGestureEvent evt)
	{
		if (evt is PhoneBackKeyPressedEvent)
			action ();
	}
}

/// <summary>
/// A mouse wheel gesture (desktop input; no platform view sends wheel events).
/// </summary>
public class WheelGesture : AGesture
{
	public override void OnEvent (AGestureEvent evt)
	{
	}
}

/// <summary>
/// A mouse hover gesture (desktop input; no platform view sends hover events).
/// </summary>
public class MouseMoveGesture : AGesture
{
	public override void OnEvent (AGestureEvent evt)
	{
	}
}
