/*
 * Draws a filled, stroked rectangle, with rounded corners when the radius is positive, in whatever
 * width and height OnVisual is given. Each of the four styled values invalidates the visual when
 * it changes, and OnVisual rebuilds the shape from the current values.
 */
using Widgets.Core;

namespace Widgets.Ext;

public class BorderWidget : CanvasWidget
{
    int _shadow;

    public RgbaColor FillColor { get => FillColorValue.Value; set => FillColorValue.Value = value; }
    public RgbaColor StrokeColor { get => StrokeColorValue.Value; set => StrokeColorValue.Value = value; }
    public double StrokeThickness { get => StrokeThicknessValue.Value; set => StrokeThicknessValue.Value = value; }
    public double Radius { get => RadiusValue.Value; set => RadiusValue.Value = value; }
    Thickness _padding = 0;

    public readonly StyledBindableValue<RgbaColor> FillColorValue = new();
    public readonly StyledBindableValue<RgbaColor> StrokeColorValue = new();
    public readonly StyledBindableValue<double> StrokeThicknessValue = new(0);
    public readonly StyledBindableValue<double> RadiusValue = new(0);

    public BorderWidget()
    {
        FillColorValue.Subscribe(InvalidateVisual);
        StrokeColorValue.Subscribe(InvalidateVisual);
        StrokeThicknessValue.Subscribe(InvalidateVisual);
        RadiusValue.Subscribe(InvalidateVisual);
    }

    public override IEnumerable<AVisualUnit> OnVisual(double width, double height)
    {
        var adaptation = StrokeThickness * 0.5; // To match canvas strike drawing behaviour
        // The shape is inset by half the stroke on every side; e.g. stroke 4 in a 100x50 area
        // gives left 2, top 2, right 98 and bottom 48.
        var left = adaptation + _padding.Left;
        var top = adaptation + _padding.Top;
        var right = width - adaptation - _padding.Right;
        var bottom = height - adaptation - _padding.Bottom;
        // Nothing is drawn when the stroke leaves no room, e.g. stroke 120 in a 100-wide area
        // gives left 60 and right 40.
        if (right < left || bottom < top) yield break;

        for (var it = 0; it < _shadow; it++)
            yield return BuildShape(left - it * 0.5, top + it, right + it * 0.5, bottom + it, (0, 0, 0, 12), 0, 0);
        yield return BuildShape(left, top, right, bottom, FillColor, StrokeThickness, StrokeColor);
    }

    ShapeUnit BuildShape(double left, double top, double right, double bottom, RgbaColor fillColor, double strokeThickness, RgbaColor strokeColor)
    {
        // A zero or negative radius falls through to the plain rectangle below.
        if (Radius > 0) // "Rect" pattern
        {
            // width and height hold the full extents, not halves.
            var width = right - left; // intentionally
            var height = bottom - top;
            var radius = Radius;
            // A radius larger than half an extent is replaced by half of that extent; e.g. radius 30
            // on a 40-wide box becomes 20, so the corner arcs never overlap.
            if (radius > width / 2) radius = width / 2;
            if (radius > height / 2) radius = height / 2;
            // The path starts where the top edge meets the top-right corner and goes down the
            // right side, along the bottom and up the left. Each arc ends at the point given, with
            // lines between the corners. The last arc ends at (left + radius, top), and the top
            // edge back to the start is not listed.
            return new ShapeUnit((right - radius, top), fillColor, true, strokeThickness, strokeColor, [
                new Arc(right, top + radius, radius),
                new Line(right, bottom - radius),
                new Arc(right - radius, bottom, radius),
                new Line(left + radius, bottom),
                new Arc(left, bottom - radius, radius),
                new Line(left, top + radius),
                new Arc(left + radius, top, radius),
            ]);
        }

        // Starting at the top-left, the polyline lists the other three corners, and the left edge
        // back to the start is not among them.
        return new ShapeUnit((left, top), fillColor, true, strokeThickness, strokeColor, [
            new Polyline([(right, top), (right, bottom), (left, bottom)])
        ]);
    }
}
