/*
 * Renders a canvas widget by asking it for drawing units sized to this view and painting each one:
 * shapes become paths, images become scaled or rotated bitmaps, and text is drawn at a point.
 * Widget coordinates are density-independent and are multiplied by the factory density on the way
 * to pixels. Binding a widget makes every change of its visual value invalidate the view, which
 * schedules OnDraw. One shared Paint is reconfigured by each prepare call before use.
 */
using System.Diagnostics;
using Widgets.Core;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Utils;
using Color = Android.Graphics.Color;
using Math = System.Math;
using FrameLayout = Android.Widget.FrameLayout;
using LayoutParams = Android.Views.ViewGroup.LayoutParams;
using Path = Android.Graphics.Path;
using Rect = Android.Graphics.Rect;

namespace Widgets.Droid;

class CanvasWidgetView : View, IWidgetView
{
    private readonly ViewFactory _factory;

    public View NativeView => this;
    public AWidget Widget { get => WidgetValue.Value; set => WidgetValue.Value = (CanvasWidget)value; }

    private readonly CompositeDisposable _disposables = new();
    public readonly BindableValue<CanvasWidget?> WidgetValue = new(null);

    private readonly Paint _paint = new();
    private readonly Paint _imagePaint = new(PaintFlags.AntiAlias | PaintFlags.FilterBitmap);

    public CanvasWidgetView(ViewFactory factory)
        : base(factory.Context) {
        _factory = factory;
        LayoutParameters = new FrameLayout.LayoutParams(0, 0);
        SetLayerType(LayerType.Hardware, null);
        WidgetValue.Changed += OnWidgetChanged;
    }

    private void OnWidgetChanged()
    {
        _disposables.Clear();

        var widget = WidgetValue.Value;
        if (widget == null)
        {
            return;
        }

        ViewExtentions.BasicSubscriptions(widget, this, _factory, _disposables);

        _disposables.Add(WidgetUtils.Subscribe(widget.VisualValue, OnVisualChanged));
    }

    /// <summary>
    /// called when visual should be redrawn
    /// </summary>
    private void OnVisualChanged()
    {
        Invalidate();
    }

    /// <summary>
    /// prevPoint holds the last end point, unscaled, because an arc starts where the previous
    /// segment ended; unknown segment types throw.
    /// </summary>
    private Path BuildPath(ShapeUnit unit)
    {
        float density = _factory.Density;
        var path = new Android.Graphics.Path();
        (double X, double Y) prevPoint = unit.StartPoint;
        path.MoveTo((float)unit.StartPoint.X * density, (float)unit.StartPoint.Y * density);

        foreach (var segment in unit.Segments)
        {
            switch (segment)
            {
                case Polyline polyline:
                    foreach (var point in polyline.Points)
                    {
                        path.LineTo((float)point.X * density, (float)point.Y * density);
                        prevPoint = point;
                    }
                    break;
                case Line line:
                    path.LineTo((float)line.Point.X * density, (float)line.Point.Y * density);
                    prevPoint = line.Point;
                    break;
                case Core.Arc arc:
                    float r = (float)arc.Radius * density;
                    Core.Vector2 arcStart = (Vector2)prevPoint * density;
                    Core.Vector2 arcEnd = (Vector2)arc.Point * density;

                    var chord = arcEnd - arcStart;
                    float chordLen = chord.Length();
                    // A radius under half the chord can't reach both ends, so it is raised to
                    // exactly half, which puts the centre on the chord midpoint and keeps the
                    // square root below from going negative.
                    if (r * 2 < chordLen)
                    {
                        r = chordLen / 2;
                    }
                    var half = (arcStart + arcEnd) * 0.5f; // center of the chord
                    // Distance from chord midpoint to centre by Pythagoras: ends (0,0) and (6,0)
                    // with radius 5 give chordLen 6 and sqrt(25 - 9) = 4, so the centre is 4 off
                    // (3,0) along the perpendicular.
                    float sagitta = (float)Math.Sqrt(r * r - chordLen * chordLen / 4);

                    // Equal flags put the centre on one side of the chord, differing flags on the
                    // other.
                    var center = arc.IsRightSide != arc.IsLargeArc
                        ? half - chord.Rotate90().Normalized() * sagitta // center
                        : half + chord.Rotate90().Normalized() * sagitta; // center

                    float ang1 = (arcStart - center).GetAngleDegrees();
                    float ang2 = (arcEnd - center).GetAngleDegrees();

                    // Adding 720 keeps the operand positive, as C# % keeps the left side's sign;
                    // angles 350 and 10 give 20 and 340, which add up to 360.
                    float ccwSweep = (ang2 - ang1 + 720) % 360; // ccw, 0..360
                    float cwSweep = (ang1 - ang2 + 720) % 360; // cw, 0..360

                    // A large arc takes the longer sweep and a small one the shorter, and the
                    // second direction is passed negated: with 350 and 10, the small arc sweeps 20
                    // and the large arc -340.
                    float sweepAngle = arc.IsLargeArc
                        ? (ccwSweep > cwSweep ? ccwSweep : -cwSweep) // two options: clockwise, counter-clockwise
                        : (ccwSweep < cwSweep ? ccwSweep : -cwSweep);

                    path.ArcTo(center.X - r, center.Y - r, center.X + r, center.Y + r, ang1, sweepAngle, false);
                    prevPoint = arc.Point;
                    break;
                default:
                    throw new Exception($"segment not supported {segment}");
            }
        }

        if (unit.IsClosed)
        {
            path.Close();
        }
        return path;

    }

    private Paint PrepareStrokePaint(RgbaColor color, float strokeThickness)
    {
        this._paint.Color = color.ToAndroidColor();
        this._paint.StrokeWidth = strokeThickness * this._factory.Density;
        this._paint.SetStyle(Paint.Style.Stroke);
        this._paint.TextAlign = Paint.Align.Left;
        // Clearing all flags drops whatever an earlier draw set on the shared paint before the
        // wanted flags are set again.
        this._paint.Flags = (PaintFlags)0;

        this._paint.AntiAlias = true;
        this._paint.FilterBitmap = true;
        this._paint.Dither = true;

        return this._paint;
    }

    private Paint PrepareFillPaint(RgbaColor color)
    {
        this._paint.Color = color.ToAndroidColor();
        this._paint.SetStyle(Paint.Style.Fill);
        this._paint.TextAlign = Paint.Align.Left;
        this._paint.Flags = (PaintFlags)0;

        this._paint.AntiAlias = true;
        this._paint.FilterBitmap = true;
        this._paint.Dither = true;

        return this._paint;
    }

    protected override void OnDraw(Canvas canvas)
    {
        // Any exception while drawing is caught and discarded, so drawing stops at the unit that
        // threw.
        try
        {
            // Clear mode wipes the layer to transparent rather than blending over the previous
            // frame.
            canvas.DrawColor(Color.Transparent, PorterDuff.Mode.Clear);

            float density = _factory.Density;
            // Pixel layout size back to density-independent units: 600 by 400 at density 2 gives
            // 300 by 200.
            float width = this.LayoutParameters.Width / density;
            float height = this.LayoutParameters.Height / density;


            var widget = WidgetValue.Value;
            if (widget == null)
            {
                return;
            }

            foreach (var unit in widget.OnVisual(width, height))
            {
                switch (unit)
                {
                    case ShapeUnit shapeUnit:
                        // Transparent colours and zero thickness count as absent; a shape with
                        // neither is skipped before its path is built.
                        bool hasStroke = shapeUnit.StrokeColor.A > 0 && shapeUnit.StrokeThickness > 0;
                        bool hasFill = shapeUnit.FillColor.A > 0;
                        if (!hasStroke && !hasFill)
                        {
                            continue;
                        }
                        var path = this.BuildPath(shapeUnit);

                        // Fill goes first so the stroke lies on top of it.
                        if (hasFill)
                        {
                            canvas.DrawPath(path, this.PrepareFillPaint(shapeUnit.FillColor));
                        }


                        if (!hasStroke)
                        {
                            continue;
                        }
                        canvas.DrawPath(path, this.PrepareStrokePaint(shapeUnit.StrokeColor, (float)shapeUnit.StrokeThickness));

                        break;
                    case ImageUnit imageUnit:
                        if (imageUnit.Image is not Image image)
                        {
                            continue;
                        }
                        // Angles under 0.001 count as zero, and the whole bitmap is stretched into
                        // the unit's rectangle.
                        if (Math.Abs(imageUnit.Angle) < 0.001)
                            canvas.DrawBitmap(image.Bitmap, new Rect(0, 0, image.Bitmap.Width, image.Bitmap.Height), new RectF((float)imageUnit.X * density, (float)imageUnit.Y * density, (float)(imageUnit.X + imageUnit.Width) * density, (float)(imageUnit.Y + imageUnit.Height) * density), _imagePaint);
                        else
                        {
                            Android.Graphics.Matrix matrix = new Android.Graphics.Matrix();
                            // A 100 by 50 bitmap for a 20 by 10 unit at density 2 scales by 0.4.
                            // Rotating about the origin next turns the image about its top-left
                            // corner, which the translation then moves to X, Y. The angle's sign
                            // is negated for Android.
                            matrix.PostScale((float)imageUnit.Width * density / image.Bitmap.Width, (float)imageUnit.Height * density / image.Bitmap.Height);
                            matrix.PostRotate(-(float)imageUnit.Angle);
                            matrix.PostTranslate((float)imageUnit.X * density, (float)imageUnit.Y * density);
                            canvas.DrawBitmap(image.Bitmap, matrix, _imagePaint);
                        }
                        break;
                    case TextUnit text:
                        // Text reuses the fill paint with its size set; as the paint is
                        // left-aligned, the position is the left end of the baseline.
                        var paint = this.PrepareFillPaint(text.Color);
                        paint.TextSize = text.TextSize * density;
                        canvas.DrawText(text.Text, (float)text.Position.X * density, (float)text.Position.Y * density, paint);
                        break;
                }
            }
        } catch (Exception) { }
    }

    [Conditional("DEBUG")]
    private void ThrowDebugException(string message)
    {
        throw new Exception(message);
    }
}
