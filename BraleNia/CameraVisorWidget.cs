/*
 * Draws the scanner overlay: a translucent black layer over the whole widget with a rectangular
 * window (the visor) cut out, optional white corner brackets around that window and, when
 * ShowDebugInfo is set, green outlines of detected barcodes and text blocks. GetVisorRect is the
 * single source of the window's edges for both BuildVisor and the brackets, so they stay aligned.
 * Detection points come in camera pixels and are scaled to the widget's size before drawing.
 */
using System;
using System.Collections.Generic;
using Widgets.Camera;
using Widgets.Core;

namespace BraleNia;

public class CameraVisorWidget : CanvasWidget
{
  public FrameResult Detections;
  public bool ShowDebugInfo;
  /// <summary>
  /// Left and Right inset the visor from the sides, Top is its top edge, and Bottom only caps how
  /// far down it may reach.
  /// </summary>
  public Thickness Padding = (16f, 168f, 16f, 32f);
  /// <summary>
  /// The requested visor height; GetVisorRect shortens it when the widget is too short.
  /// </summary>
  public double VisorHeight = 175d;
  public bool ShowLine = true;
  public bool ShowCorners = true;

  public override IEnumerable<AVisualUnit> OnVisual(double width, double height)
  {
    yield return BuildVisor(width, height);
    if (ShowCorners)
    {
      GetVisorRect(width, height, out double visorLeft, out double visorRight, out double visorTop, out double visorBottom);
      // Brackets sit 4 units outside the visor edges, and each has two arms 24 units long meeting
      // at the corner.
      double cornerLeft = visorLeft - 4d;
      double cornerRight = visorRight + 4d;
      double cornerTop = visorTop - 4d;
      double cornerBottom = visorBottom + 4d;
      yield return DrawUtils.Polyline(2f, RgbaColors.White, (cornerLeft, cornerTop + 24d), (cornerLeft, cornerTop), (cornerLeft + 24d, cornerTop));
      yield return DrawUtils.Polyline(2f, RgbaColors.White, (cornerRight, cornerTop + 24d), (cornerRight, cornerTop), (cornerRight - 24d, cornerTop));
      yield return DrawUtils.Polyline(2f, RgbaColors.White, (cornerLeft, cornerBottom - 24d), (cornerLeft, cornerBottom), (cornerLeft + 24d, cornerBottom));
      yield return DrawUtils.Polyline(2f, RgbaColors.White, (cornerRight, cornerBottom - 24d), (cornerRight, cornerBottom), (cornerRight - 24d, cornerBottom));
    }
    DetectorResult detections = Detections?.DetectorResult;
    if (detections == null)
      yield break;
    // Example: a widget 360 wide over a 720-pixel camera frame gives scaleX 0.5, so a point at x
    // 400 is drawn at 200. Width and height are scaled separately, so the frame is stretched
    // rather than letterboxed.
    double scaleX = width / detections.CameraWidth;
    double scaleY = height / detections.CameraHeight;
    if (!ShowDebugInfo)
      yield break;
    foreach (DetectorResult.Barcode barcode in detections.Barcodes)
    {
      ValueTuple<double, double> point1 = (barcode.P1.X * scaleX, barcode.P1.Y * scaleY);
      ValueTuple<double, double> point2 = (barcode.P2.X * scaleX, barcode.P2.Y * scaleY);
      ValueTuple<double, double> point3 = (barcode.P3.X * scaleX, barcode.P3.Y * scaleY);
      ValueTuple<double, double> point4 = (barcode.P4.X * scaleX, barcode.P4.Y * scaleY);
      // Each shape starts at P1 and runs through P2, P3 and P4, filled with green at alpha 32 and
      // outlined with green at alpha 128 at width 1.
      yield return new ShapeUnit(point1, (RgbaColor) ((byte) 0, (byte) 255, (byte) 0, (byte) 32), true, 1d, (RgbaColor) ((byte) 0, (byte) 255, (byte) 0, (byte) 128), new AShapeSegment[] { new Line(point2), new Line(point3), new Line(point4) });
    }
    foreach (DetectorResult.TextBlock textBlock in detections.TextBlocks)
    {
      ValueTuple<double, double> point1 = (textBlock.P1.X * scaleX, textBlock.P1.Y * scaleY);
      ValueTuple<double, double> point2 = (textBlock.P2.X * scaleX, textBlock.P2.Y * scaleY);
      ValueTuple<double, double> point3 = (textBlock.P3.X * scaleX, textBlock.P3.Y * scaleY);
      ValueTuple<double, double> point4 = (textBlock.P4.X * scaleX, textBlock.P4.Y * scaleY);
      yield return new ShapeUnit(point1, (RgbaColor) ((byte) 0, (byte) 255, (byte) 0, (byte) 32), true, 1d, (RgbaColor) ((byte) 0, (byte) 255, (byte) 0, (byte) 128), new AShapeSegment[] { new Line(point2), new Line(point3), new Line(point4) });
    }
  }

  private AVisualUnit BuildVisor(double width, double height)
  {
    GetVisorRect(width, height, out double x1, out double x2, out double y1, out double y2);
    // The outer rectangle is traced one way and the visor rectangle the opposite way. Under either
    // usual fill rule this leaves the visor as an unfilled hole in the dark layer.
    return new ShapeUnit((0.0, 0.0), RgbaColors.Black.WithAlpha(99),
      new Line(width, 0.0),
      new Line(width, height),
      new Line(0.0, height),
      new Line(0.0, 0.0),
      new Line(x1, y1),
      new Line(x1, y2),
      new Line(x2, y2),
      new Line(x2, y1),
      new Line(x1, y1));
  }

  private void GetVisorRect(
    double width,
    double height,
    out double x1,
    out double x2,
    out double y1,
    out double y2)
  {
    // Example with the default padding on a 360×640 widget: x 16–344, y 168–343. The bottom limit
    // is 608, so no clipping happens. On a height of 300 the limit is 268, and the visor shrinks
    // to 168–268.
    x1 = Padding.Left;
    x2 = width - Padding.Right;
    y1 = Padding.Top;
    y2 = Padding.Top + VisorHeight;
    double maxBottom = height - Padding.Bottom;
    if (y2 > maxBottom)
      y2 = maxBottom;
  }
}
