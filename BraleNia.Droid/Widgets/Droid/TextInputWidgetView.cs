/*
 * Wraps an Android EditText as a single-line editor for whichever TextInputWidget is assigned
 * through WidgetValue. Assigning a widget runs OnWidgetChanged, which drops the old widget's
 * subscriptions and subscribes to the new one's hint, font, color, input type, alignment and
 * select-all request. Text, focus and selection are synced both ways by three TwoWayBinding
 * objects built on the same WidgetValue. Native events feed those bindings through
 * SetValueFromView, and the Write delegates push widget values back into the EditText. Pressing
 * Enter fires the widget's EditAccepted and drops focus.
 */
using Android.Graphics.Drawables;
using Android.Views.InputMethods;
using Android.Widget;
using System;
using Utils;
using Widgets.Core;

namespace Widgets.Droid;

// Normal text input is always single line. For multi-line text input use the
// TextMultilineInputWidgetView.
internal class TextInputWidgetView : EditText, IWidgetView
{
  /// <summary>
  /// Supplies the Context for the base constructor and is passed to BasicSubscriptions, which uses
  /// its Density for positioning.
  /// </summary>
  private readonly ViewFactory _factory;
  /// <summary>
  /// Each binding pairs one widget value with a delegate that writes it into the EditText, while
  /// native events report back through SetValueFromView.
  /// </summary>
  private TwoWayBinding<TextInputWidget, string> _textTWB;
  private TwoWayBinding<TextInputWidget, bool> _focusTWB;
  private TwoWayBinding<TextInputWidget, (int, int)> _selectionTWB;
  /// <summary>
  /// Holds every subscription to the current widget, so a single Clear detaches the view from that
  /// widget.
  /// </summary>
  private readonly CompositeDisposable _disposables = [];
  /// <summary>
  /// Starts with no widget; ViewFactory assigns one through the Widget property.
  /// </summary>
  public readonly BindableValue<TextInputWidget> WidgetValue = new(null);

  public Android.Views.View NativeView => this;

  public AWidget Widget
  {
    get => WidgetValue.Value;
    // The cast throws for any other AWidget subtype, while null passes through and detaches the
    // view, as ReturnViewChildren does before pooling.
    set => WidgetValue.Value = (TextInputWidget)value;
  }

  public TextInputWidgetView(ViewFactory factory) : base(factory.Context)
  {
    _factory = factory;

    // Zero size is only a starting value; ApplyPosition replaces width and height from the widget.
    LayoutParameters = new FrameLayout.LayoutParams(0, 0);
    SetMaxLines(1); // Normal text inputs are always one line.
    Background = new ColorDrawable(Android.Graphics.Color.Transparent);
    SetPadding(0, 0, 0, 0);

    TextChanged += TextInputWidgetView_TextChanged;
    KeyPress += TextInputWidgetView_KeyPress;

    FocusChange += TextInputWidgetView_FocusChange;
    WidgetValue.Changed += OnWidgetChanged;

    _textTWB = new TwoWayBinding<TextInputWidget, string>(
      WidgetValue,
      w => w.TextValue,
      v => Text = v);

    _focusTWB = new TwoWayBinding<TextInputWidget, bool>(
      WidgetValue,
      w => w.FocusedValue,
      WriteFocused);

    // The tuple is (start, end) in character offsets, matching SetSelection's arguments.
    _selectionTWB = new TwoWayBinding<TextInputWidget, (int, int)>(
      WidgetValue,
      w => w.SelectionValue,
      WriteSelection);
  }

  // Used to notify an edit has been accepted when return key is pressed
  // (or equivalent).
  private void TextInputWidgetView_KeyPress(
    object sender, 
    Android.Views.View.KeyEventArgs e)
  {
    // Enter fires EditAccepted once, on its key down, and then clears focus through the binding,
    // which also hides the keyboard in WriteFocused.
    if (e.KeyCode == Android.Views.Keycode.Enter && e.Event?.Action == Android.Views.KeyEventActions.Down)
    {
      var w = WidgetValue.Value;
      if (w != null)
      {
        w.EditAccepted.Fire();
        w.FocusedValue.Value = false;
      }
    }

    // We never want to track if key had been handled because we're just
    // listening for additional events.
    e.Handled = false;
  }

  private void OnWidgetChanged()
  {
    // Clearing first releases the old widget's callbacks even when the new value is null and the
    // method returns early.
    _disposables.Clear();

    var w = WidgetValue.Value;
    if (w == null)
      return;

    // Position, size and visibility are handled by the shared extension.
    w.BasicSubscriptions(this, _factory, _disposables);
    w.HintValue.Subscribe(OnHintChanged, _disposables);
    w.FontSizeValue.Subscribe(OnFontSizeChanged, _disposables);
    w.TextColorValue.Subscribe(OnTextColorChanged, _disposables);
    w.InputTypeValue.Subscribe(OnInputTypeChanged, _disposables);
    w.FontValue.Subscribe(OnFontChanged, _disposables);
    w.HorizontalTextAlignmentValue.Subscribe(
      OnHorizontalTextAlignmentChanged,
      _disposables);

    // The disposable returned by Add is kept so the select-all callback is removed with the other
    // subscriptions.
    _disposables.Add(w.SelectAll.Add(OnSelectAllCallback));
  }

  private void OnHintChanged(string value)
  {
    Hint = value;
  }

  private void TextInputWidgetView_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
  {
    // Interpolation turns the character sequence into a string, and a null e.Text becomes an empty
    // string.
    _textTWB.SetValueFromView($"{e.Text}");
  }

  private void OnTextColorChanged(RgbaColor value)
  {
    SetTextColor(value.ToAndroidColor());
    // The hint uses the same color with alpha 127, so opaque red (255,0,0,255) gives a hint of
    // (255,0,0,127).
    SetHintTextColor(value.WithAlpha(127).ToAndroidColor());

    try
    {
      // The ability to set the text input blocks to the correct color value
      // was introduced in API 29. Anything lower will use whatever the global
      // theme is.

      if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Q)
      {
        TextCursorDrawable?.SetTint(value.ToAndroidColor());
      }
    }
    catch (Exception e)
    {
      // The failure is only logged, so the text and hint colors set above stay applied.
      Console.WriteLine(e);
    }
  }

  private void OnFontSizeChanged(float value)
  {
    TextSize = value;
  }

  private void OnFontChanged(IFont font)
  {
    // The cast throws for an IFont that is not a Font, while a null font passes a null typeface,
    // which Android treats as the default typeface.
    var typeface = ((Font)font)?.Typeface;
    SetTypeface(typeface, Android.Graphics.TypefaceStyle.Normal);
  }

  private void OnHorizontalTextAlignmentChanged(
    TextAlignment alignment)
  {
    // Any value that is neither center nor right, middle included, gets start alignment with
    // vertical centering, and Center already centers on both axes.
    switch (alignment)
    {
      case TextAlignment.left:
      default:
        Gravity = Android.Views.GravityFlags.Start | Android.Views.GravityFlags.CenterVertical;
        break;
      case TextAlignment.center: 
        Gravity = Android.Views.GravityFlags.Center;
        break;
      case TextAlignment.right:
        Gravity = Android.Views.GravityFlags.End | Android.Views.GravityFlags.CenterVertical;
        break;
    };
  }

  private void OnInputTypeChanged(TextInputWidget.InputTypes value) {
    // Assigning InputType can replace the typeface (password variants switch to monospace) and
    // reset the cursor, so both are captured here and restored after the switch.
    var font = Typeface;
    var selection = (SelectionStart, SelectionEnd);

    switch (value)
    {
      case TextInputWidget.InputTypes.Password:
        InputType = Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextVariationPassword;
        break;
      case TextInputWidget.InputTypes.Number:
        // Signed decimal input accepts values such as -3.5.
        InputType = Android.Text.InputTypes.ClassNumber | Android.Text.InputTypes.NumberFlagDecimal | Android.Text.InputTypes.NumberFlagSigned;
        break;
      case TextInputWidget.InputTypes.Tel:
        InputType = Android.Text.InputTypes.ClassPhone;
        break;
      case TextInputWidget.InputTypes.Email:
        InputType = Android.Text.InputTypes.TextVariationEmailAddress | Android.Text.InputTypes.ClassText;
        break;
      case TextInputWidget.InputTypes.Default:
      default:
        InputType = Android.Text.InputTypes.ClassText;
        break;
    }

    Typeface = font;
    SetSelection(selection.Item1, selection.Item2);
  }

  private void TextInputWidgetView_FocusChange(object sender, Android.Views.View.FocusChangeEventArgs e)
  {
    // Reports every native focus change, including taps by the user, into the widget's
    // FocusedValue.
    _focusTWB.SetValueFromView(e.HasFocus);
  }

  private void WriteSelection((int, int) selection)
  {
    // Clamping to the text length keeps SetSelection in range when the widget holds offsets past
    // the end, so (2, 10) on "abcd" becomes (2, 4).
    var len = Length();
    var start = Math.Min(selection.Item1, len);
    var end = Math.Min(selection.Item2, len);

    SetSelection(start, end);
  }

  private void WriteFocused(bool value)
  {
    if (value)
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
    else
    {
      // HasFocus must be read before ClearFocus resets it, and the keyboard is hidden only if this
      // view had focus, which leaves another field's keyboard alone.
      bool hasFocus = HasFocus;
      ClearFocus();

      if (hasFocus)
      {
        try
        {
          var imm = Context!.GetSystemService(Android.Content.Context.InputMethodService) as InputMethodManager;
          imm!.HideSoftInputFromWindow(WindowToken, HideSoftInputFlags.None);
        }
        catch
        {
        }
      }
    }
  }

  private void OnSelectAllCallback()
  {
    SelectAll();
  }

  protected override void OnSelectionChanged(int selStart, int selEnd)
  {
    // The null check is needed because the EditText base constructor can call OnSelectionChanged
    // before this constructor has created _selectionTWB.
    _selectionTWB?.SetValueFromView((selStart, selEnd));
    base.OnSelectionChanged(selStart, selEnd);
  }
}
