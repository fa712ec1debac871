/*
 * Read-only TextView that shows a TextWidget's text. In the constructor it is made non-clickable
 * and transparent, with zero padding. Each widget property has a subscription that rereads the
 * value and applies it to the TextView. Most handlers take no argument and read WidgetValue.Value,
 * so they depend on OnWidgetChanged having cleared them whenever the widget is replaced. Both
 * alignment values share one handler that rebuilds the whole gravity.
 */
using Android.Graphics.Drawables;
using Android.Text;
using Android.Views;
using Android.Widget;
using Utils;
using Widgets.Core;

namespace Widgets.Droid
{
  internal class TextWidgetView : TextView, IWidgetView
  {
    private readonly ViewFactory _factory;
    private readonly CompositeDisposable _disposables = [];

    public readonly BindableValue<TextWidget> WidgetValue = new BindableValue<TextWidget>(null);

    public Android.Views.View NativeView => this;

    public AWidget Widget
    {
      get => WidgetValue.Value;
      set => WidgetValue.Value = (TextWidget)value;
    }

    public TextWidgetView(ViewFactory factory) : base(factory.Context)
    {
      _factory = factory;

      LayoutParameters = new FrameLayout.LayoutParams(0, 0);
      // Turning off clicks, long clicks and the touch listener keeps the label from reacting to
      // taps.
      Clickable = false;
      LongClickable = false;
      SetOnTouchListener(null);
      Background = new ColorDrawable(Android.Graphics.Color.Transparent);
      SetPadding(0, 0, 0, 0);

      WidgetValue.Changed += OnWidgetChanged;
    }

    private void OnWidgetChanged()
    {
      _disposables.Clear();

      var w = WidgetValue.Value;
      if (w == null)
        return;

      w.BasicSubscriptions(this, _factory, _disposables);
      w.TextValue.Subscribe(OnTextChanged, _disposables);
      w.TextColorValue.Subscribe(OnTextColorChanged, _disposables);
      w.TextSizeValue.Subscribe(OnTextSizeChanged, _disposables);
      w.HorizontalTextAlignmentValue.Subscribe(OnTextAlignChanged, _disposables);
      w.VerticalTextAlignmentValue.Subscribe(OnTextAlignChanged, _disposables);
      w.MultilineValue.Subscribe(OnMultilineChanged, _disposables);
      w.EllipsizeValue.Subscribe(OnEllipsizeChanged, _disposables);
      w.FontValue.Subscribe(OnFontChanged, _disposables);
    }

    private void OnMultilineChanged(bool value)
    {
      // Multi-line lifts the line cap to int.MaxValue, and single-line mode also keeps text on one
      // line instead of wrapping.
      SetMaxLines(value ? int.MaxValue : 1);
      SetSingleLine(!value);
    }

    private void OnEllipsizeChanged(bool value)
    {
      // When false, Marquee truncation is used instead of cutting the end with an ellipsis.
      Ellipsize = value ? TextUtils.TruncateAt.End : TextUtils.TruncateAt.Marquee;
    }

    private void OnTextSizeChanged()
    {
      // Reads the size from the current widget rather than from a callback argument.
      TextSize = WidgetValue.Value.TextSize;
    }

    private void OnTextChanged()
    {
      Text = WidgetValue.Value.Text;
    }

    private void OnTextAlignChanged()
    {
      // Building from zero drops flags left by an earlier alignment, and an unmatched value adds
      // no flag on its axis, so right plus middle gives Right | CenterVertical.
      GravityFlags gravity = 0;

      switch (WidgetValue.Value.HorizontalTextAlignment)
      {
        case TextAlignment.left:
          gravity |= GravityFlags.Left;
          break;
        case TextAlignment.center:
        case TextAlignment.middle:
          // Center already includes vertical centering, whatever the vertical switch adds.
          gravity |= GravityFlags.Center;
          break;
        case TextAlignment.right:
          gravity |= GravityFlags.Right;
          break;
        default: break;
      }

      switch (WidgetValue.Value.VerticalTextAlignment)
      {
        case TextAlignment.top:
          gravity |= GravityFlags.Top;
          break;
        case TextAlignment.center:
        case TextAlignment.middle:
          gravity |= GravityFlags.CenterVertical;
          break;
        case TextAlignment.bottom:
          gravity |= GravityFlags.Bottom;
          break;
        default: break;
      }

      Gravity = gravity;
    }

    private void OnTextColorChanged()
    {
      SetTextColor(WidgetValue.Value.TextColor.ToAndroidColor());
    }

    private void OnFontChanged(IFont font)
    {
      var typeface = ((Font)font)?.Typeface;
      SetTypeface(typeface, Android.Graphics.TypefaceStyle.Normal);
    }
  }
}
