/*
 * Builds an on-screen keypad over a background fill: four rows of three keys holding digits 1 to
 * 9, a 978 / X key, 0 and Delete. Digit keys pass their digit to InsertCharAction, the 978 / X key
 * passes "X", and Delete calls DeleteCharAction. Both actions are read when a key is pressed, so
 * they can be set after construction and may stay null.
 */
using Utils;
using Widgets.Core;
using Widgets.Ext;

namespace BraleNia
{
	class FakeIsbnKeyboardWidget : OverflowWidget
	{
		readonly ImageRepository _imageRepository;
		public Action<string>? InsertCharAction;
		public Action? DeleteCharAction;

		public FakeIsbnKeyboardWidget(ImageRepository imageRepository)
		{
			_imageRepository = imageRepository;
			var bg = new BorderWidget
			{
				FillColor = ImageRepository.ColorBG,
			};
			// The vertical grid stacks the four horizontal rows, and each row holds three keys.
			var grid = new VerticalGridWidget()
			{
				Margin = (8 * 2, 0),
				Widgets = new AWidget[] {
				new HorizontalGridWidget
				{
					Widgets =
						(
							CreateKey("1", () => InsertCharAction?.Invoke("1")),
							CreateKey("2", () => InsertCharAction?.Invoke("2")),
							CreateKey("3", () => InsertCharAction?.Invoke("3"))
						),
				},
				new HorizontalGridWidget
				{
					Widgets =
						(
							CreateKey("4", () => InsertCharAction?.Invoke("4")),
							CreateKey("5", () => InsertCharAction?.Invoke("5")),
							CreateKey("6", () => InsertCharAction?.Invoke("6"))
						),
				},
				new HorizontalGridWidget
				{

					Widgets =
						(
							CreateKey("7", () => InsertCharAction?.Invoke("7")),
							CreateKey("8", () => InsertCharAction?.Invoke("8")),
							CreateKey("9", () => InsertCharAction?.Invoke("9"))
						),
				},
				new HorizontalGridWidget
				{
					Widgets =
						(
							CreateKey("978 / X", () => InsertCharAction?.Invoke("X")),
							CreateKey("0", () => InsertCharAction?.Invoke("0")),
							CreateKey("Delete", () => DeleteCharAction?.Invoke())
						)

				}}
			};

			this.Widgets = (bg, grid);
		}

		/// <summary>
		/// Each key stacks a rounded white button over a gray rounded background inside an overflow
		/// widget with margin 3.
		/// </summary>
		private AWidget CreateKey(string text, Action action)
		{
			var background = new BorderWidget
			{
				Radius = 4,
				FillColor = (196, 196, 196)
			};

			var button = new ButtonWidget
			{
				ClickAction = action,
				Margin = (0, 0, 0, 1),
				BorderRadius = 4,
				BorderFillColor = RgbaColors.White,
				TextColor = ImageRepository.ColorBlue2,
			};
			// The Delete key is recognised by its label and shows a 24 by 24 icon instead of text.
			if (text == "Delete")
			{
				button.IconSize = (24, 24);
				button.Icon = _imageRepository.ButtonDelete.Value;
			}
			else
			{
				button.Text = text;
			}
			return new OverflowWidget
			{
				Margin = (3),
				Widgets = (background, button),
			};
		}
	}
}
