/*
 * Keeps setter delegates for one exact widget type. Apply runs the BasedOn chain first, then this
 * style's setters in the order they were added, so a derived style overrides its base. Style<T>
 * adds typed Add calls and collection-initializer syntax.
 */
using System.Collections;
using Widgets.Core;

namespace Widgets.Ext;

public abstract class AStyle(Type widgetType, string? styleId, AStyle? basedOn)
{
    public Type WidgetType { get; } = widgetType;
    public string? StyleId { get; } = styleId;
    public AStyle? BasedOn { get; } = basedOn;
    readonly List<Action<AWidget>> _setters = [];

    protected void AddInternal<T>(Action<T> setter) where T : AWidget
    {
        // Types must match exactly, so a setter typed to a base widget class throws here, and so
        // does applying a style to a subclass instance.
        if (typeof(T) != WidgetType) throw new Exception();
        _setters.Add(it => setter((T)it));
    }

    public void Apply(AWidget widget)
    {
        if (widget.GetType() != WidgetType) throw new Exception();
        BasedOn?.Apply(widget);
        foreach (var setter in _setters)
            setter(widget);
    }
}

public class Style<T>(string? styleId = null, Style<T>? basedOn = null) : AStyle(typeof(T), styleId, basedOn), IEnumerable
    where T : AWidget
{
    public void Add<TValue>(Func<T, StyledBindableValue<TValue>> setter, TValue value)
        => AddInternal<T>(it => setter(it).SetStyledValue(value));

    /// <summary>
    /// The interface exists only so that collection-initializer braces compile against Add;
    /// enumerating the style throws.
    /// </summary>
    IEnumerator IEnumerable.GetEnumerator() => throw new NotSupportedException();
}
