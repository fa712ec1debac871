using Widgets.Core;

namespace Widgets.Ext;

public static class FontExtensions
{
    /// <summary>
    /// Set Size.X and Size.Y by text and size
    /// </summary>
    public static TextWidget ResizeByText(this TextWidget widget)
    {
        if (widget.Font is { } font)
        {
            // Constraints.Size keeps the measured size as-is, while Size gets the Vector2
            // conversion of the same value.
            var size = font.MeasureText(widget.Text, widget.TextSize);
            widget.Constraints.Size = size;
            widget.Size = (Vector2)size;
        }

        return widget;
    }
}
