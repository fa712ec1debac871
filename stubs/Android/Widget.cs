// Stand-in for the Android API (Mono.Android): Android.Widget (FrameLayout, ScrollView, TextView,
// EditText, Toast), Android.Text and Android.Views.InputMethods. Here text is measured with an
// estimate of average glyph widths (Paint.MeasureText uses the same), an EditText takes focus when
// tapped and takes typed text at its cursor (CommitText, used by the host's Instrumentation), and
// a Toast is printed to stdout.
#pragma warning disable CS1591

using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;

namespace Android.Text
{
	[Flags]
	public enum InputTypes
	{
		Null = 0,
		ClassText = 1,
		ClassNumber = 2,
		ClassPhone = 3,
		TextVariationEmailAddress = 0x20,
		TextVariationPassword = 0x80,
		NumberFlagSigned = 0x1000,
		NumberFlagDecimal = 0x2000,
		TextFlagMultiLine = 0x20000,
	}

	public class TextChangedEventArgs : EventArgs
	{
		public TextChangedEventArgs (string? text, int start, int beforeCount, int afterCount)
		{
			Text = text;
			Start = start;
			BeforeCount = beforeCount;
			AfterCount = afterCount;
		}

		public string? Text { get; }
		public int Start { get; }
		public int BeforeCount { get; }
		public int AfterCount { get; }
	}

	public static class TextUtils
	{
		public enum TruncateAt
		{
			Start,
			Middle,
			End,
			Marquee,
		}
	}
}

namespace Android.Views.InputMethods
{
	public enum ShowFlags
	{
		Implicit = 1,
		Forced = 2,
	}

	public enum HideSoftInputFlags
	{
		None = 0,
		ImplicitOnly = 1,
	}

	public class InputMethodManager : Java.Lang.Object
	{
		internal InputMethodManager ()
		{
		}

		/// <summary>
		/// Both calls always return true and show or hide no keyboard here; on Android they can
		/// return false.
		/// </summary>
		public bool ShowSoftInput (View? view, ShowFlags flags) => true;

		public bool HideSoftInputFromWindow (Android.OS.IBinder? windowToken, HideSoftInputFlags flags) => true;
	}
}

namespace Android.Widget
{
	public enum ToastLength
	{
		Short = 0,
		Long = 1,
	}

	public class FrameLayout : ViewGroup
	{
		public FrameLayout (Context context) : base (context)
		{
		}

		public new class LayoutParams : MarginLayoutParams
		{
			public LayoutParams (int width, int height) : base (width, height)
			{
			}

			public GravityFlags Gravity { get; set; }
		}
	}

	public class LinearLayout : ViewGroup
	{
		public LinearLayout (Context context) : base (context)
		{
		}
	}

	/// <summary>Scrolls its content vertically (finger moves beyond a small slop scroll it; ScrollTo clamps to the content).</summary>
	public class ScrollView : FrameLayout
	{
		const int TouchSlop = 16;
		float _downY, _lastY;

		public ScrollView (Context context) : base (context)
		{
		}

		internal override bool UnboundedHeight => true;

		int MaxScrollY => GetChildAt (0) is { } c ? Math.Max (0, c.Height - (Height - PaddingTop - PaddingBottom)) : 0;

		public override void ScrollTo (int x, int y)
		{
			if (ChildCount > 0)
				y = Math.Clamp (y, 0, MaxScrollY);
			base.ScrollTo (0, y);
		}

		protected override void OnLayout (bool changed, int left, int top, int right, int bottom)
		{
			base.OnLayout (changed, left, top, right, bottom);
			if (ScrollY > MaxScrollY)
				ScrollTo (0, MaxScrollY);
		}

		public override bool OnInterceptTouchEvent (MotionEvent ev)
		{
			if (ev.Action == MotionEventActions.Down)
				_downY = _lastY = ev.GetY ();
			return ev.Action == MotionEventActions.Move && Math.Abs (ev.GetY () - _downY) > TouchSlop;
		}

		public override bool OnTouchEvent (MotionEvent e)
		{
			if (e.Action == MotionEventActions.Move)
				ScrollTo (0, ScrollY + (int) (_lastY - e.GetY ()));
			_lastY = e.GetY ();
			return ChildCount > 0;
		}
	}

	public class TextView : View
	{
		string _text = "";
		float _textSizePx;
		int _maxLines = int.MaxValue;
		bool _singleLine;

		public TextView (Context context) : base (context)
		{
			TextSize = 14;
		}

		/// <summary>Setting a different text raises TextChanged and puts the cursor at its end.</summary>
		public string? Text
		{
			get => _text;
			set => Replace (0, _text.Length, value ?? "");
		}

		public string? Hint { get; set; }

		public Typeface? Typeface { get; set; }

		public GravityFlags Gravity { get; set; }

		public InputTypes InputType { get; set; } = InputTypes.ClassText;

		public TextUtils.TruncateAt? Ellipsize { get; set; }

		public Android.Graphics.Drawables.Drawable? TextCursorDrawable { get; } = new Android.Graphics.Drawables.ColorDrawable (Color.Black);

		public int SelectionStart { get; private set; }

		public int SelectionEnd { get; private set; }

		/// <summary>Get: pixels. Set: scaled pixels (density × font scale), as on Android.</summary>
		public float TextSize
		{
			get => _textSizePx;
			set => SetTextSize (ComplexUnitType.Sp, value);
		}

		public event EventHandler<TextChangedEventArgs>? TextChanged;

		public int Length () => _text.Length;

		public void SetTextSize (ComplexUnitType unit, float size)
		{
			var res = Context.Resources;
			// Every unit other than Px and Dip is taken as Sp here, so Pt, In and Mm sizes come
			// out wrong; Android converts each of those units in its own way.
			_textSizePx = unit switch
			{
				ComplexUnitType.Px => size,
				ComplexUnitType.Dip => size * res.DisplayMetrics.Density,
				_ => size * res.DisplayMetrics.Density * res.Configuration.FontScale,
			};
			RequestLayout ();
		}

		/// <summary>
		/// The style argument is ignored here; Android applies it, for instance by faking bold or
		/// italic when the typeface lacks that style.
		/// </summary>
		public void SetTypeface (Typeface? tf, [GeneratedEnum] TypefaceStyle style) => Typeface = tf;

		/// <summary>
		/// Text and hint colours are ignored in this stub; Android draws the text in the colour
		/// given.
		/// </summary>
		public void SetTextColor (Color color)
		{
		}

		public void SetHintTextColor (Color color)
		{
		}

		public void SetMaxLines (int maxLines) => _maxLines = Math.Max (1, maxLines);

		public void SetSingleLine (bool singleLine) => _singleLine = singleLine;

		protected virtual void OnSelectionChanged (int selStart, int selEnd)
		{
		}

		internal void Select (int start, int end)
		{
			start = Math.Clamp (start, 0, _text.Length);
			end = Math.Clamp (end, 0, _text.Length);
			if (start == SelectionStart && end == SelectionEnd)
				return;
			SelectionStart = start;
			SelectionEnd = end;
			OnSelectionChanged (start, end);
		}

		void Replace (int start, int end, string value)
		{
			var text = _text[..start] + value + _text[end..];
			if (text == _text)
				return;
			_text = text;
			SelectionStart = SelectionEnd = -1;
			TextChanged?.Invoke (this, new TextChangedEventArgs (text, start, end - start, value.Length));
			Select (start + value.Length, start + value.Length);
			RequestLayout ();
		}

		/// <summary>Stand-in for the keyboard: replaces the selection with the text, as an input method commits it.</summary>
		public void CommitText (string text)
		{
			int start = Math.Clamp (Math.Min (SelectionStart, SelectionEnd), 0, _text.Length);
			int end = Math.Clamp (Math.Max (SelectionStart, SelectionEnd), 0, _text.Length);
			Replace (start, end, text);
		}

		bool MultiLine => !_singleLine && _maxLines > 1;

		protected override void OnMeasure (int widthMeasureSpec, int heightMeasureSpec)
		{
			int padW = PaddingLeft + PaddingRight;
			var shown = _text.Length > 0 ? _text : Hint ?? "";
			var lines = new List<string> ();
			int limit = View.MeasureSpec.GetMode (widthMeasureSpec) == MeasureSpecMode.Unspecified ? int.MaxValue : View.MeasureSpec.GetSize (widthMeasureSpec) - padW;
			foreach (var line in shown.Split ('\n'))
				lines.AddRange (MultiLine ? TextMetrics.Wrap (line, _textSizePx, limit) : new[] { line });
			if (!MultiLine && lines.Count > 1)
				lines = new () { string.Join (" ", lines) };
			int count = Math.Min (lines.Count, _maxLines);
			int w = (int) Math.Ceiling (lines.Take (count).Select (l => TextMetrics.Width (l, _textSizePx)).DefaultIfEmpty (0).Max ()) + padW;
			int h = (int) Math.Ceiling (count * TextMetrics.LineHeight (_textSizePx)) + PaddingTop + PaddingBottom;
			SetMeasuredDimension (ResolveSize (w, widthMeasureSpec), ResolveSize (h, heightMeasureSpec));
		}
	}

	public class EditText : TextView
	{
		public EditText (Context context) : base (context)
		{
			Clickable = true;
			Focusable = true;
		}

		public void SetSelection (int start, int stop) => Select (start, stop);

		public void SetSelection (int index) => Select (index, index);

		public void SelectAll () => Select (0, Length ());

		/// <summary>A tap focuses the field and puts the cursor at the end of its text.</summary>
		public override bool OnTouchEvent (MotionEvent e)
		{
			if (e.Action == MotionEventActions.Up && IsShown)
			{
				RequestFocus ();
				// The cursor always goes to the end of the text here; on Android a tap puts it at
				// the character that was touched.
				Select (Length (), Length ());
			}
			return true;
		}

		/// <summary>Del deletes before the cursor (or the selection); Enter starts a new line in a multi-line field.</summary>
		public override bool OnKeyDown ([GeneratedEnum] Keycode keyCode, KeyEvent? e)
		{
			if (keyCode == Keycode.Del && Length () > 0)
			{
				if (SelectionStart == SelectionEnd && SelectionStart > 0)
					Select (SelectionStart - 1, SelectionEnd);
				CommitText ("");
				return true;
			}
			if (keyCode == Keycode.Enter && (InputType & InputTypes.TextFlagMultiLine) != 0)
			{
				CommitText ("\n");
				return true;
			}
			return base.OnKeyDown (keyCode, e);
		}
	}

	/// <summary>Shown as a line on stdout.</summary>
	public class Toast : Java.Lang.Object
	{
		readonly string _text;

		Toast (string text)
		{
			_text = text;
		}

		/// <summary>
		/// The context and duration are ignored here: the text is only printed when Show is called,
		/// while Android shows it on screen for a short or long time.
		/// </summary>
		public static Toast? MakeText (Context? context, string? text, [GeneratedEnum] ToastLength duration) => new (text ?? "");

		public void Show () => Console.WriteLine ($"[toast] {_text}");
	}
}
