/*
 * Defines the segment kinds a ShapeUnit path is built from: a line to one point, a polyline
 * through a list of points, and an arc to a point with a radius and two flags. The base class has
 * an internal constructor, so segment kinds can only be derived inside this assembly.
 */
using System;
using System.Collections.Generic;

namespace Widgets.Core;

public class Line : AShapeSegment
{
    public readonly (double X, double Y) Point;

    public Line(double x, double y)
    {
        Point = (x, y);
    }

    public Line((double X, double Y) xy)
    {
        Point = xy;
    }
}

public class AShapeSegment
{
    internal AShapeSegment()
    {
    }
}

public class Polyline : AShapeSegment
{
    public IReadOnlyList<(double X, double Y)> Points;

    public Polyline(params (double X, double Y)[] points)
    {
        // Keeps the params array itself as Points.
        Points = points;
    }
}

public class Arc : AShapeSegment
{
    public readonly (double X, double Y) Point;
    public readonly double Radius;
    public readonly Boolean IsRightSide;
    public readonly Boolean IsLargeArc;
    public Arc(double x, double y, double radius,Boolean isRightSide, Boolean isLargeArc)
    {
        Point = (x, y);
        Radius = radius;
        IsRightSide = isRightSide;
        IsLargeArc = isLargeArc;
    }
     public Arc(double x, double y, double radius)
    {
        Point = (x, y);
        Radius = radius;
        IsRightSide = false;
        IsLargeArc = false;
    }
}
