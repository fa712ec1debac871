/*
 * Describes the drawable items a canvas produces: an image placed by position, size and angle, or
 * a path from a start point through segments with fill and stroke settings. AVisualUnit's internal
 * constructor keeps subclasses inside this assembly.
 */
#pragma warning disable CA1822

using System.Collections.Generic;
using Widgets;

namespace Widgets.Core;

public class AVisualUnit
{
    internal AVisualUnit()
    {
    }
}

public class ImageUnit : AVisualUnit
{
    public IImage? Image;
    public double X;
    public double Y;
    public double Width;
    public double Height;
    public double Angle;
}

public class ShapeUnit : AVisualUnit
{
    public readonly (double X, double Y) StartPoint;
    /// <summary>
    /// Holds the segments array passed to the constructor, in the order given.
    /// </summary>
    public readonly IReadOnlyCollection<AShapeSegment> Segments;
    public readonly bool IsClosed;
    public readonly RgbaColor FillColor;
    public readonly double StrokeThickness;
    public readonly RgbaColor StrokeColor;

    public ShapeUnit((double X, double Y) startPoint, RgbaColor fillColor, bool isClosed, double strokeThickness, RgbaColor strokeColor, params AShapeSegment[] segments)
    {
        StartPoint = startPoint;
        IsClosed = isClosed;
        FillColor = fillColor;
        StrokeThickness = strokeThickness;
        StrokeColor = strokeColor;
        Segments = segments;
    }

    /// <summary>
    /// Fill-only shape: IsClosed stays false, StrokeThickness stays 0 and StrokeColor keeps its
    /// default value.
    /// </summary>
    public ShapeUnit((double X, double Y) startPoint, RgbaColor fillColor, params AShapeSegment[] segments)
    {
        StartPoint = startPoint;
        FillColor = fillColor;
        Segments = segments;
    }

    /// <summary>
    /// Stroke-only shape: IsClosed stays false and FillColor keeps its default value.
    /// </summary>
    public ShapeUnit((double X, double Y) startPoint, double strokeThickness, RgbaColor strokeColor, params AShapeSegment[] segments)
    {
        StartPoint = startPoint;
        StrokeThickness = strokeThickness;
        StrokeColor = strokeColor;
        Segments = segments;
    }
}
