/*
 * Wraps the ISBN entry in an overflow widget together with a gray hint text that is visible only
 * while the entry is empty. Text, InsertChar and DeleteText change the entry first and then
 * refresh the hint's visibility. Color, hint text, callbacks and Activate pass straight through to
 * the inner widgets.
 */
using Utils;
using Widgets.Core;
using Widgets.Ext;

namespace BraleNia
{
	class FakeIsbnEntryWidgetEx : OverflowWidget
	{
		readonly FakeIsbnEntryWidget _fakeIsbn;
		readonly TextWidget _hint;
		public string Text
		{
			get => _fakeIsbn.Text;
			set
			{
				_fakeIsbn.Text = value;
				// Reads back the entry's text, since the entry turns null into an empty string.
				_hint.Visible = _fakeIsbn.Text.IsEmpty();
			}
		}

		public RgbaColor TextColor
		{
			get => _fakeIsbn.TextColor;
			set => _fakeIsbn.TextColor = value;
		}

		public string Hint
		{
			get => _hint.Text;
			set => _hint.Text = value;
		}
		public Action<string> TextChangedAction
		{
			set => _fakeIsbn.TextChangedAction = value;
		}

		public Action LongClickAction
		{
			set => _fakeIsbn.LongClickAction = value;
		}

		public FakeIsbnEntryWidgetEx(FontRepository fontRepository)
		{
			// The entry's default text size is 16, the same as the hint's.
			_fakeIsbn = new()
			{
				Margin = (0, 8),
				Font = fontRepository.Normal,
			};

			_hint = new()
			{
				TextColor = ImageRepository.ColorGray1,
				TextSize = 16,
				Font = fontRepository.Normal,
				HorizontalTextAlignment = TextAlignment.Start,
				VerticalTextAlignment = TextAlignment.Middle,
			};
			Widgets = (_hint, _fakeIsbn);
		}

		internal void InsertChar(string text)
		{
			_fakeIsbn.InsertChar(text);
			// Hint visibility is refreshed here because InsertChar changes the text without going
			// through the Text setter.
			_hint.Visible = _fakeIsbn.Text.IsEmpty();
		}

		internal void DeleteText()
		{
			_fakeIsbn.DeleteText();
			_hint.Visible = _fakeIsbn.Text.IsEmpty();
		}

		internal void Activate(CancellationToken token)
		{
			_fakeIsbn.Activate(token);
		}
	}
}
