using Widgets.Core;

namespace Widgets.Ext;

public static class FontExtensions
{
    /// <summary>
    /// Set Size.X and Size.Y by text and size
    /// </summary>
    public static TextWidget ResizeByText(this TextWidget v)
    {
        if (v.Font is { } font)
        {
            // Constraints.Size keeps the measured size as-is, while Size gets the Vector2
            // conversion of the same value.
            var size = font.MeasureText(v.Text, v.TextSize);
            v.Constraints.Size = size;
            v.Size = (Vector2)size;
        }

        return v;
    }
}
