/*
 * Measures text in density-independent units by laying it out in one reusable TextView with this
 * typeface; each call resets text, size and typeface before measuring. Density and font scale are
 * read from the context once, at construction.
 */
using Widgets.Core;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Widgets.Droid;

class Font : IFont
{
    public readonly Typeface Typeface;

    private readonly float _density;
    private readonly float _fontScale;
    private readonly Paint _paint = new();
    private readonly TextView _textView;

    public Font(Typeface typeface, Context context) {
        Typeface = typeface;
        _density = context.Resources.DisplayMetrics.Density;
        _fontScale = context.Resources.Configuration.FontScale;
        _textView = new TextView(context) { LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent) };
    }

    public (float Width, float Height) MeasureText(string text, float textSize)
    {
        this._textView.Text = text;
        this._textView.SetTextSize(ComplexUnitType.Px, textSize * this._density);
        this._textView.SetTypeface(this.Typeface, TypefaceStyle.Normal);
        var widthSpec = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
        var heightSpec = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
        this._textView.Measure(widthSpec, heightSpec);

        // Pixel size is divided by density and multiplied by the font scale: size 10 at density 2
        // sets 20 px, and a measured 80 px width becomes 40, or 52 with scale 1.3.
        return (width: this._fontScale * this._textView.MeasuredWidth / this._density, height: this._fontScale * this._textView.MeasuredHeight / this._density);
    }
}
