/*
 * Builds a ShapeUnit that draws the given points as a polyline from an origin, with a width and
 * color.
 */
using Widgets.Core;

namespace BraleNia
{
    static class DrawUtils
    {
        internal static AVisualUnit Polyline(float width, RgbaColor color, (double x, double y) origin, params (double x, double y)[] points)
        {
            return new ShapeUnit(origin, width, color, new Polyline(points));
        }
    }
}
