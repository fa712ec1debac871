/*
 * Renders an info notice: a white backdrop, a light-blue rounded panel, an info icon at the top
 * left and a left-aligned wrapping message. The widget's height is recomputed whenever the text's
 * size or the padding changes.
 */
using Widgets.Ext;
using Widgets.Core;

namespace BraleNia;

internal class NoticeWidget : OverflowWidget
{
	private readonly AutoHeightTextWidget _textWidget;
	
	public NoticeWidget(ImageRepository imgs, FontRepository fonts, string message)
	{
		Constraints.UseActualHeight = true;

		var white = new BorderWidget
		{
			FillColor = RgbaColors.White,
		};

		var back = new BorderWidget
		{
			FillColor = new(232, 243, 255),
			Radius = 2,
		};

		var image = new ImageWidget
		{
			Image = imgs.NoticeInfo.Value,
			Constraints =
			{
				Left = 12, Top = 16,
				Width = 14, Height = 14
			}
		};

		_textWidget = new AutoHeightTextWidget
		{
			Text2 = message,
			TextSize = 12,
			HorizontalTextAlignment = TextAlignment.Left,
			Multiline = true,
			Font = fonts.Normal,
			TextColor = ImageRepository.ColorBlack1,
			Constraints =
			{
				Left = 38, Right = 12, Top = 16,
				UseActualHeight = true
			}
		};

		Widgets = [ white, back, image, _textWidget ];

		PaddingValue.Subscribe(it =>
		{
			// Negative constraints push the white layer outward by the padding, so the padded
			// margin is covered as well.
			white.Constraints.Left = -it.Left;
			white.Constraints.Right = -it.Right;
			white.Constraints.Top = -it.Top;
			white.Constraints.Bottom = -it.Bottom;
			UpdateHeight();
		});
		_textWidget.SizeValue.Subscribe(UpdateHeight);
	}
	
	private void UpdateHeight()
	{
		// The constant 32 covers the text's top offset of 16 and an equal 16 below it. For
		// example, text height 40 with Padding.Vertical 16 gives 88.
		Height = _textWidget.Height + Padding.Vertical + 32;
	}
}
