/*
 * Shows a small red rounded badge near the top-right corner. It sizes itself to its text and hides
 * when the text is empty.
 */
using Widgets.Core;
using Widgets.Ext;

namespace BraleNia;

public class RedBubbleWidget : OverflowWidget
{
	private readonly TextWidget _text;

	public string Text
	{
		set
		{
			var v = value ?? "";
			_text.Text = v;
			// Width is 6 per character with a minimum of 12, so "3" gives 12 and "123" gives 18.
			// Height is always 12.
			Constraints.WithSize(Math.Max(v.Length * 6, 12), 12);
			Visible = v.Length != 0;
		}
	}

	public RedBubbleWidget()
	{
		Constraints.Top = 5;
		Constraints.Right = 20;

		var bubble = new BorderWidget
		{
			FillColor = ImageRepository.ColorRed1,
			Radius = 6
		};

		_text = new TextWidget
		{
			TextColor = RgbaColors.White,
			TextSize = 7.5f
		};

		// Runs the setter with null, so the badge starts hidden at its minimum size.
		Text = null;

		Widgets = [bubble, _text];
	}

}
