/*
 * Holds at most one style per widget type and style id, so a later Add replaces an earlier one. It
 * applies the style that matches a widget's exact runtime type.
 */
using Widgets.Core;

namespace Widgets.Ext;

public class Theme : ITheme
{
    readonly Dictionary<(Type WidgetType, string? StyleId), AStyle> _styles = [];

    public T Add<T>(T style) where T : AStyle
    {
        var key = (style.WidgetType, style.StyleId);
        _styles[key] = style;
        return style;
    }

    public void Apply(AWidget widget, string? styleId)
    {
        var key = (widget.GetType(), styleId);
        // Styles presence is up to the package user
        if (_styles.TryGetValue(key, out var style)) style.Apply(widget);
    }
}
