/*
 * Collects drawing primitives into a list the caller supplies; CanvasExWidget reads that list back
 * through Units. Width and Height are the canvas size, cast from double to float.
 */
using System.Collections.Generic;
using Widgets.Core;

namespace Widgets.Ext;

public class DrawHelper
{
    public readonly float Width;
    public readonly float Height;

    private readonly List<AVisualUnit> _units;
    public IEnumerable<AVisualUnit> Units => _units;

    public DrawHelper(double width, double height, List<AVisualUnit> units)
    {
        Width = (float)width;
        Height = (float)height;
        _units = units;
    }

    /// <summary>
    /// Turns the width and height into right and bottom edges (x + width, y + height) and adds one
    /// filled, closed shape with no stroke.
    /// </summary>
    public void FillRoundRect(double x, double y, double width, double height, double radius, RgbaColor fillColor)
    {
        _units.Add(BuildRoundRectShape(x, y, x + width, y + height, radius, fillColor));
    }

    private static ShapeUnit BuildRoundRectShape(
        double left,
        double top,
        double right,
        double bottom,
        double radius,
        RgbaColor fillColor,
        double strokeThickness = 0,
        RgbaColor strokeColor = default
    )
    {
        // A radius of zero or less takes the else branch, so it never builds zero-length arcs.
        if (radius > 0)
        {
            double width = right - left;
            double height = bottom - top;
            double actualRadius = radius;
            // Limits the radius to half the shorter side so that opposite corner arcs can't
            // overlap; for a 40×20 rectangle with radius 15, the 20 / 2 limit makes it 10.
            if (actualRadius > width / 2)
            {
                actualRadius = width / 2;
            }

            if (actualRadius > height / 2)
            {
                actualRadius = height / 2;
            }

            // The path starts on the top edge beside the top-right corner and goes clockwise with
            // y pointing down: corner arc, right edge, corner, bottom edge, corner, left edge,
            // then the top-left corner. isClosed supplies the last stretch of the top edge.
            return new ShapeUnit(
                startPoint: (right - actualRadius, top),
                fillColor: fillColor,
                isClosed: true,
                strokeThickness: strokeThickness,
                strokeColor: strokeColor,
                segments: [
                    new Arc(right, top + actualRadius, actualRadius),
                    new Line(right, bottom - actualRadius),
                    new Arc(right - actualRadius, bottom, actualRadius),
                    new Line(left + actualRadius, bottom),
                    new Arc(left, bottom - actualRadius, actualRadius),
                    new Line(left, top + actualRadius),
                    new Arc(left + actualRadius, top, actualRadius)
                ]
            );
        }
        else
        {
            // A sharp rectangle goes from the top-left through the other three corners; isClosed
            // draws the final left edge.
            return new ShapeUnit(
                startPoint: (left, top),
                fillColor: fillColor,
                isClosed: true,
                strokeThickness: strokeThickness,
                strokeColor: strokeColor,
                segments: [
                    new Polyline(
                        [
                            (right, top),
                            (right, bottom),
                            (left, bottom)
                        ]
                    )
                ]
            );
        }
    }
}
