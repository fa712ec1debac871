/*
 * Flows children into rows inside the padded width and starts a new row when the next child
 * doesn't fit. Each row is as tall as its tallest child, and OverflowWidget.CalculateVerticalSize
 * positions each child within that height. When UseActualHeight is set, the widget's Height is
 * changed to fit all the rows.
 */
using System.Collections.Generic;
using System.Linq;
using Widgets.Core;

namespace Widgets.Ext;

public class HorizontalWrapWidget : ExtContainerWidget
{
    public readonly BindableValue<float> HorizontalSpacingValue = new(0);

    public readonly BindableValue<float> VerticalSpacingValue = new(0);

    public float HorizontalSpacing => HorizontalSpacingValue.Value;

    public float VerticalSpacing => VerticalSpacingValue.Value;

    public HorizontalWrapWidget()
    {
        HorizontalSpacingValue.Subscribe(Layout);
        VerticalSpacingValue.Subscribe(Layout);
    }

    protected override void LayoutInternal()
    {
        var widgets = GetActualWidgets();
        var line = new List<(Vector2 size, AWidget widget)>();
        var maxWidth = Width - Padding.Left - Padding.Right;
        var x = 0f;
        var y = Padding.Top;
        var maxY = y;

        foreach (var widget in widgets)
        {
            var size = widget.Size;
            // The test adds HorizontalSpacing and must stay strictly below maxWidth. With maxWidth
            // 100, spacing 10 and children 40 wide, the first child gives 50, and the second gives
            // 100, which is not below 100, so it wraps.
            if (x + HorizontalSpacing + size.X < maxWidth)
            {
                line.Add((size, widget));
                x += HorizontalSpacing + size.X;
            }
            else if (line.Count == 0)
            {
                line.Add((size, widget));
                y += PlaceLine(Padding.Left, y, line);
                maxY = y;
                y += VerticalSpacing;
                line.Clear();
                x = 0f;
            }
            else
            {
                y += PlaceLine(Padding.Left, y, line);
                maxY = y;
                y += VerticalSpacing;
                line.Clear();
                line.Add((size, widget));
                x = size.X;
            }
        }

        // Places the last, unfinished row; there is no vertical spacing after it.
        if (line.Count > 0)
        {
            y += PlaceLine(Padding.Left, y, line);
            maxY = y;
            line.Clear();
        }

        maxY += Padding.Bottom;
        if (Constraints.UseActualHeight && !Height.EqualsEpsilon(maxY))
        {
            Height = maxY;
        }
    }

    /// <summary>
    /// Every caller passes a non-empty row, so Max always has an element. Each child keeps its
    /// width, gets the height CalculateVerticalSize chooses for the row height, and left moves on
    /// by that width plus HorizontalSpacing. Returns the row height.
    /// </summary>
    private float PlaceLine(float left, float y, IReadOnlyList<(Vector2 size, AWidget widget)> line)
    {
        var lineHeight = line.Max(it => it.size.Y);
        foreach (var (size, widget) in line)
        {
            var (offset, height) = OverflowWidget.CalculateVerticalSize(lineHeight, widget);
            widget.Size = (size.X, height);
            widget.Position = (left, y + offset);
            left += size.X + HorizontalSpacing;
        }

        return lineHeight;
    }
}
