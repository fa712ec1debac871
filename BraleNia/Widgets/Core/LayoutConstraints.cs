/*
 * Stores named float layout settings for a widget, such as size, edges, order and flags, in
 * dictionaries that are created on first write. Every write or removal that actually changes a
 * value invokes the subscribers, while equal writes and removals of absent keys stay silent. Reads
 * look in plain values first and then in function values, whose function runs again on each read.
 * Flags are stored as 1 or 0.
 */
using System;
using System.Collections.Generic;
using Utils;

namespace Widgets.Core;

public class LayoutConstraints
{
    public void Subscribe(Action action, CompositeDisposable disposables)
    {
        // The local copy is used by both the add and the later removal, so disposing removes
        // exactly the delegate that was added.
        var handler = action;
        _subscribersList += handler;
        disposables.Add(() => _subscribersList -= handler);
    }

    private Dictionary<string, float>? _floatValues;

    private Dictionary<string, Func<float>>? _floatFuncValues;

    private event Action? _subscribersList;

    /// <summary>
    /// The ref parameter lets the first write create the dictionary and store it in the field. For
    /// example, setting width to 10 twice notifies only once, because the second call finds an
    /// equal value and returns early.
    /// </summary>
    private LayoutConstraints SetValue<T>(ref Dictionary<string, T>? values, string id, T value)
    {
        if (values == null)
        {
            values = new Dictionary<string, T>();
        }
        else
        {
            if (values.TryGetValue(id, out var oldValue) && Equals(oldValue, value))
                return this;
        }

        values[id] = value;
        _subscribersList?.Invoke();
        return this;
    }

    public LayoutConstraints SetFloatValue(string id, float value) => SetValue(ref _floatValues, id, value);

    /// <summary>
    /// No ref is needed because this never creates a dictionary; when there is none, there is
    /// nothing to remove.
    /// </summary>
    private LayoutConstraints RemoveValue<T>(Dictionary<string, T>? values, string id)
    {
        if (values == null)
            return this;

        if (!values.Remove(id))
            return this;

        _subscribersList?.Invoke();
        return this;
    }

    public LayoutConstraints RemoveFloatValue(string id)
    {
        RemoveValue(_floatValues, id);

        return this;
    }

    bool TryGetValue<T>(Dictionary<string, T>? values, string id, out T value)
    {
        if (values != null)
            return values.TryGetValue(id, out value);

        value = default!;
        return false;
    }

    public bool TryGetFloatValue(string id, out float value)
    {
        if (TryGetValue(_floatValues, id, out value))
            return true;

        if (TryGetValue(_floatFuncValues, id, out var func))
        {
            value = func();
            return true;
        }

        return false;
    }

    public float Width
    {
        set { SetFloatValue("width", value); }
    }

    public float Height
    {
        set { SetFloatValue("height", value); }
    }

    /// <summary>
    /// Sets width and then height as two separate writes, so subscribers may run twice.
    /// </summary>
    public (float, float) Size
    {
        set { LayoutParamsUtils.WithSize(this, value.Item1, value.Item2); }
    }

    public bool UseActualWidth
    {
        set { SetFloatValue("use_actual_width", value ? 1 : 0); }
    }

    public bool UseActualHeight
    {
        get
        {
            if (!TryGetFloatValue("use_actual_height", out var actual))
                return false;

            // A missing key reads as false; a stored 1 gives true and a stored 0 gives false.
            return actual > 0.5;
        }
        set { SetFloatValue("use_actual_height", value ? 1 : 0); }
    }

    public float Top
    {
        set { LayoutParamsUtils.WithTop(this, value); }
    }

    public float Bottom
    {
        set { LayoutParamsUtils.WithBottom(this, value); }
    }

    public float TopBottom
    {
        set { LayoutParamsUtils.WithBottom(LayoutParamsUtils.WithTop(this, value), value); }
    }

    public float Left
    {
        set { LayoutParamsUtils.WithLeft(this, value); }
    }

    public float Right
    {
        set { LayoutParamsUtils.WithRight(this, value); }
    }

    public float LeftRight
    {
        set { LayoutParamsUtils.WithRight(LayoutParamsUtils.WithLeft(this, value), value); }
    }

    public Thickness Margin
    {
        set { LayoutParamsUtils.WithMargin(this, value.Left, value.Top, value.Right, value.Bottom); }
    }

    public int Order
    {
        set { LayoutParamsUtils.WithOrder(this, value); }
    }
}
