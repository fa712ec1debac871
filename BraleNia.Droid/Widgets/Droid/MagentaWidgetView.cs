/*
 * Fills its whole area with solid magenta, whatever widget it holds. The widget is only used for
 * the shared basic subscriptions, which are disposed and redone each time a different widget is
 * assigned, and dropped when it is cleared.
 */
using Widgets.Core;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Utils;
using FrameLayout = Android.Widget.FrameLayout;
using LayoutParams = Android.Views.ViewGroup.LayoutParams;

namespace Widgets.Droid;

class MagentaWidgetView : View, IWidgetView
{
    private readonly ViewFactory _factory;

    public View NativeView => this;
    public AWidget Widget { get => WidgetValue.Value; set => WidgetValue.Value = value; }

    private readonly CompositeDisposable _disposables = new();
    public readonly BindableValue<AWidget?> WidgetValue = new(null);

    public MagentaWidgetView(ViewFactory factory)
        : base(factory.Context)
    {
        _factory = factory;
        LayoutParameters = new FrameLayout.LayoutParams(0, 0);
        WidgetValue.Changed += OnWidgetChanged;
    }

    private void OnWidgetChanged()
    {
        _disposables.Clear();
        var widget = WidgetValue.Value;
        if (widget == null)
            return;
        ViewExtentions.BasicSubscriptions(widget, this, _factory, _disposables);
    }

    private readonly Paint _paint = new Paint();

    /// <summary>
    /// Resets every flag and style on the single paint before turning anti-aliasing, filtering and
    /// dithering back on, so nothing from an earlier use carries over.
    /// </summary>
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
        PrepareFillPaint(RgbaColors.Magenta);
        // The rectangle uses the view's current pixel size, so it covers the view exactly.
        canvas.DrawRect(new Rect(0, 0, Width, Height), _paint);

    }
}
