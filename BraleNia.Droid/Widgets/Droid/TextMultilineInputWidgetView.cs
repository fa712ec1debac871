/*
 * Multi-line text editor for a TextMultilineInputWidget that syncs text by hand rather than
 * through bindings. Typing writes the new text into the widget while _textUpdateBlocked is set, so
 * a TextValue notification raised during that write is ignored by OnTextChanged instead of writing
 * the same text back. Changes from the widget's side go through OnTextChanged into Text. Focus is
 * driven by the widget's ClearFocus and RequestFocus callbacks, which also hide or show the soft
 * keyboard. As with the other views, assigning a widget replaces every subscription held in
 * _disposables.
 */
using Android.Graphics.Drawables;
using Android.Views.InputMethods;
using Android.Widget;
using Widgets.Core;
using Utils;
using System;

namespace Widgets.Droid
{
  // This text input is multiline. For single-line text input use the
  // TextInputWidgetView.
  internal class TextMultilineInputWidgetView : EditText, IWidgetView
  {
    private readonly ViewFactory _factory;
    private readonly CompositeDisposable _disposables = [];

    public readonly BindableValue<TextMultilineInputWidget> WidgetValue = 
      new BindableValue<TextMultilineInputWidget>(null);

    /// <summary>
    /// Set only while typed text is being written to the widget, so that OnTextChanged ignores the
    /// echo and does not reset the EditText.
    /// </summary>
    private bool _textUpdateBlocked = false;

    public Android.Views.View NativeView => this;

    public AWidget Widget
    {
      get => WidgetValue.Value;
      set => WidgetValue.Value = (TextMultilineInputWidget)value;
    }

    public TextMultilineInputWidgetView(ViewFactory factory) : base(factory.Context)
    {
      _factory = factory;

      // Zero size is only a starting value; ApplyPosition sets the real size from the widget.
      LayoutParameters = new FrameLayout.LayoutParams(0, 0);
      Background = new ColorDrawable(Android.Graphics.Color.Transparent);
      SetPadding(0, 0, 0, 0);

      // The multi-line flag makes Enter insert a newline instead of ending the edit.
      InputType = Android.Text.InputTypes.ClassText |
          Android.Text.InputTypes.TextFlagMultiLine;

      // Text starts at the top left like a text area, and the view grows to at most 100 lines.
      Gravity = Android.Views.GravityFlags.Top | Android.Views.GravityFlags.Left;
      SetMaxLines(100);

      TextChanged += TextMultilineInputWidgetView_TextChanged;

      WidgetValue.Changed += OnWidgetChanged;
    }

    private void TextMultilineInputWidgetView_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
    {
      var w = WidgetValue.Value;
      // Typing while no widget is attached changes only the native text.
      if (w == null)
        return;

      try
      {
        _textUpdateBlocked = true;
        var text = $"{e.Text}";
        w.Text = text;
      }
      finally
      {
        // Resetting in finally matters, because a flag left set after a throwing setter would make
        // the view ignore all later widget text.
        _textUpdateBlocked = false;
      }
    }

    private void OnWidgetChanged()
    {
      // Clearing first releases the old widget's callbacks even when the new widget is null.
      _disposables.Clear();

      var w = WidgetValue.Value;
      if (w == null)
        return;

      w.BasicSubscriptions(this, _factory, _disposables);
      w.HintValue.Subscribe(OnHintChanged, _disposables);
      w.TextValue.Subscribe(OnTextChanged, _disposables);
      w.TextSizeValue.Subscribe(OnTextSizeChanged, _disposables);
      w.TextColorValue.Subscribe(OnTextColorChanged, _disposables);
      w.FontValue.Subscribe(OnFontChanged, _disposables);

      // The disposables returned by Add are kept so these callbacks are removed along with the
      // value subscriptions.
      _disposables.Add(w.ClearFocus.Add(OnClearFocusCallback));
      _disposables.Add(w.RequestFocus.Add(OnRequestFocusCallback));
      _disposables.Add(w.SelectAll.Add(OnSelectAllCallback));
    }

    private void OnHintChanged(string value)
    {
      Hint = value;
    }

    private void OnTextChanged(string value)
    {
      if (_textUpdateBlocked)
        return;

      Text = value;
    }

    private void OnTextColorChanged(RgbaColor value)
    {
      SetTextColor(value.ToAndroidColor());
      SetHintTextColor(value.WithAlpha(127).ToAndroidColor());
    }

    private void OnFontChanged(IFont font)
    {
      var typeface = ((Font)font)?.Typeface;
      SetTypeface(typeface, Android.Graphics.TypefaceStyle.Normal);
    }

    private void OnTextSizeChanged(float value)
    {
      TextSize = value;
    }

    private void OnClearFocusCallback()
    {
      // The keyboard is hidden whether or not this view had focus, and failures from the input
      // method manager are swallowed.
      ClearFocus();

      try
      {
        var imm = Context!.GetSystemService(Android.Content.Context.InputMethodService) as InputMethodManager;
        imm!.HideSoftInputFromWindow(WindowToken, HideSoftInputFlags.None);
      }
      catch
      {
      }
    }

    private void OnRequestFocusCallback()
    {
      RequestFocus();

      try
      {
        // Native views said to magically show the keyboard when a view gets focus.
        // This doesn't seem to work in this app so we show it when app needs focus.
        var imm = Context!.GetSystemService(Android.Content.Context.InputMethodService) as InputMethodManager;
        imm!.ShowSoftInput(this, ShowFlags.Implicit);
      }
      catch
      {
      }
    }

    private void OnSelectAllCallback()
    {
      SelectAll();
    }
  }
}
