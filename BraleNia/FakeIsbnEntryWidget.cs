/*
 * Draws an ISBN entry field out of separate widgets: one text widget per character, one tappable
 * cell per slot and a blinking border cursor. BeautifyISBNArray splits the text into slots.
 * OnTextChanged hides every cell, then places a tap area and its one or two characters for each
 * slot. It draws the cursor at the slot whose index equals the cursor position. InsertChar and
 * DeleteText edit the text and the cursor, and the Text and CursorPosition setters redraw too.
 * TextChangedAction fires only when the text itself changed.
 */
using System.Threading.Tasks;
using Utils;
using Widgets.Core;
using Widgets.Ext;

namespace BraleNia
{
	class FakeIsbnEntryWidget : ContainerWidget
	{
		/// <summary>
		/// Width of one character column; every X position is a column index times this value.
		/// </summary>
		const int SYMBOL_WIDTH = 8;
		readonly BorderWidget _cursor;
		/// <summary>
		/// 26 character widgets give two characters to each of the 13 tap slots.
		/// </summary>
		readonly TextWidget[] _chars = new TextWidget[26];
		readonly ContainerWidget[] _taps = new ContainerWidget[13];
		string _text = "";
		int _cursorPosition = 0;
		public Action<string>? TextChangedAction;
		public Action? LongClickAction;

		public string Text
		{
			get => _text;
			set
			{
				value ??= "";
				if (_text != value)
				{
					_text = value;
					// Assigning text moves the cursor to the end.
					_cursorPosition = _text.Length;
					OnTextChanged(true);
				}
			}
		}

		public int CursorPosition
		{
			set
			{
				if (_cursorPosition != value)
				{
					_cursorPosition = value;
					OnTextChanged(false);
				}
			}
		}

		public RgbaColor TextColor { get; set; } = RgbaColors.Black;
		public float TextSize { get; set; } = 16;

		public IFont Font
		{
			set
			{
				SetFont(value);
			}
		}

		public FakeIsbnEntryWidget()
		{
			Gestures.Add(new LeftClickGesture(() =>
			{
				// A tap handled by the field itself moves the cursor to the end of the text.
				CursorPosition = _text.Length;
			}));
			Gestures.Add(new LongLeftClickGesture(() =>
			{
				LongClickAction?.Invoke();
			}, 1));

			var widgets = new List<AWidget>();
			widgets.Add(_cursor = new BorderWidget
			{ X = 0, Y = 0, Width = 2 });

			for (var i = 0; i < _chars.Length; i++)
			{
				_chars[i] = new TextWidget
				{
					X = i * SYMBOL_WIDTH,
					Y = 0,
					Width = SYMBOL_WIDTH + 2,
					Height = Height,
					Text = "",
					TextColor = TextColor,
					TextSize = TextSize,
					HorizontalTextAlignment = TextAlignment.Middle,
					VerticalTextAlignment = TextAlignment.Middle,
				};
				widgets.Add(_chars[i]);
			}
			for (var i = 0; i < _taps.Length; i++)
			{
				// Copy of the loop variable so each slot's closure keeps its own index; a for-loop
				// variable is shared across iterations.
				var index = i;
				_taps[i] = new ContainerWidget
				{
					Y = 0,
					Width = SYMBOL_WIDTH,
					Height = Height,
				};
				_taps[i].Gestures.Add(new LeftClickGesture(() =>
				{
					CursorPosition = index;
				}));
				_taps[i].Gestures.Add(new LongLeftClickGesture(() =>
				{
					LongClickAction?.Invoke();
				}, 1));
				widgets.Add(_taps[i]);
			}
			Widgets = widgets.ToImmutableList();
			// Re-layout on resize, since cells and cursor take the field's height.
			SizeValue.Changed += OnSizeChanged;
		}

		/// <summary>
		/// Toggles cursor visibility every 700 ms; cancellation is checked only between delays, so
		/// blinking stops up to one delay later.
		/// </summary>
		public async void Activate(CancellationToken token)
		{
			while (!token.IsCancellationRequested)
			{
				_cursor.Visible = !_cursor.Visible;
				await Task.Delay(700);
			}
		}


		private void OnSizeChanged()
		{
			OnTextChanged(false);
		}

		private void ApplyTap(ContainerWidget w, float x, int length)
		{
			w.Visible = true;
			w.X = x * SYMBOL_WIDTH;
			w.Width = SYMBOL_WIDTH * length;
			w.Height = Height;
		}

		private void ApplyText(TextWidget w, char ch, int x)
		{
			w.Visible = true;
			w.X = x * SYMBOL_WIDTH;
			w.Height = Height;
			w.Text = $"{ch}";
			w.TextColor = TextColor;
			w.TextSize = TextSize;
		}

		private void OnTextChanged(bool textChanged)
		{
			//Очищаем буквы
			foreach (var ch in _chars)
			{
				ch.Visible = false;
			}
			//Отключим нажатия
			foreach (var button in _taps)
			{
				button.Visible = false;
			}

			// Dashes in a slot are stripped. Slots with one or two remaining characters are drawn,
			// and every slot advances x and charIndex by its length.
			var slots = _text.BeautifyISBNArray();
			var cursorX = -1;
			var x = 0;
			var tapIndex = 0;
			var charIndex = 0;
			foreach (var str in slots)
			{
				var tapText = str.Replace("-", "");
				ApplyTap(_taps[tapIndex], x, tapText.Length);
				if (tapText.Length == 1)
				{
					ApplyText(_chars[charIndex], tapText[0], x);
				}
				else if (tapText.Length == 2)
				{
					ApplyText(_chars[charIndex], tapText[0], x);
					ApplyText(_chars[charIndex + 1], tapText[1], x + 1);
				}
				// Example: slots "9", "7", "8" with cursor position 1 give cursorX 1 and cursor X
				// 8. With position 5, no slot matches and the cursor goes after the last slot, at
				// X 24.
				if (_cursorPosition == tapIndex)
				{
					cursorX = x;
				}
				x += tapText.Length;
				tapIndex++;
				charIndex += tapText.Length;
			}
			if (cursorX == -1)
			{
				cursorX = x;
			}
			_cursor.FillColor = TextColor;
			_cursor.Height = Height;
			_cursor.X = cursorX * SYMBOL_WIDTH;

			if (textChanged)
			{
				TextChangedAction?.Invoke(_text);
			}
		}

		public void InsertChar(string text)
		{
			var oldText = _text;

			// On empty text the X key inserts the prefix 978 instead of the letter.
			if (text == "X" && _text.Length == 0)
			{
				_text = "978";
				_cursorPosition = _text.Length;
			}
			else if (_cursorPosition < _text.Length)
			{
				// Inserting in the middle keeps the cursor right after the new text. Text 12345,
				// cursor 2, insert 9 gives 129345 with cursor 3.
				_text = _text[.._cursorPosition] + text + _text[_cursorPosition..];
				_cursorPosition += text.Length;
			}
			else
			{
				_text += text;
				_cursorPosition = _text.Length;
			}
			// Text is cut to 13 characters, so inserting into a full field drops the old last
			// character.
			if (_text.Length > 13)
			{
				_text = _text[..13];
			}
			// Typing at the end of a full field appends and then cuts back to the same text, so no
			// change event fires.
			OnTextChanged(oldText != _text);
		}

		public void DeleteText()
		{
			// Removes the character before the cursor; nothing happens on empty text or at
			// position 0.
			if (_text.Length > 0 && _cursorPosition > 0)
			{
				if (_cursorPosition < _text.Length)
				{
					// Example: text 123 with cursor 1 gives 23 with cursor 0.
					_text = _text[..(_cursorPosition - 1)] + _text[_cursorPosition..];
					_cursorPosition--;
				}
				else
				{
					_text = _text[..(_text.Length - 1)];
					_cursorPosition = _text.Length;
				}
				OnTextChanged(true);
			}
		}

		private void SetFont(IFont value)
		{
			foreach (var ch in _chars)
			{
				ch.Font = value;
			}
		}
	}
}
