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
			var grid = new VerticalGridWidget()
			{
				Margin = (8 * 2, 0),
				Widgets = new AWidget[] {
				new HorizontalGridWidget
				{
					Widgets =
						(
							AddChild("1", () => InsertCharAction?.Invoke("1")),
							AddChild("2", () => InsertCharAction?.Invoke("2")),
							AddChild("3", () => InsertCharAction?.Invoke("3"))
						),
				},
				new HorizontalGridWidget
				{
					Widgets =
						(
							AddChild("4", () => InsertCharAction?.Invoke("4")),
							AddChild("5", () => InsertCharAction?.Invoke("5")),
							AddChild("6", () => InsertCharAction?.Invoke("6"))
						),
				},
				new HorizontalGridWidget
				{

					Widgets =
						(
							AddChild("7", () => InsertCharAction?.Invoke("7")),
							AddChild("8", () => InsertCharAction?.Invoke("8")),
							AddChild("9", () => InsertCharAction?.Invoke("9"))
						),
				},
				new HorizontalGridWidget
				{
					Widgets =
						(
							AddChild("978 / X", () => InsertCharAction?.Invoke("X")),
							AddChild("0", () => InsertCharAction?.Invoke("0")),
							AddChild("Delete", () => DeleteCharAction?.Invoke())
						)

				}}
			};

			this.Widgets = (bg, grid);
		}

		private AWidget AddChild(string text, Action action)
		{
			var child = new BorderWidget
			{
				Radius = 4,
				FillColor = (196, 196, 196)
			};

			var child2 = new ButtonWidget
			{
				ClickAction = action,
				Margin = (0, 0, 0, 1),
				BorderRadius = 4,
				BorderFillColor = RgbaColors.White,
				TextColor = ImageRepository.ColorBlue2,
			};
			// The "Delete" label is replaced by an icon instead of text.
			if (text == "Delete")
			{
				child2.IconSize = (24, 24);
				child2.Icon = _imageRepository.ButtonDelete.Value;
			}
			else
			{
				child2.Text = text;
			}
			return new OverflowWidget
			{
				Margin = (3),
				Widgets = (child, child2),
			};
		}
	}
}
