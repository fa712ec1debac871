/*
 * Builds a header bar by layering a filled border, a centered logo and a horizontal grid that
 * holds a left button slot, an empty text slot and a right button slot. Both button slots start
 * hidden. Each is shown only when its setter receives a non-null action. The border's fill follows
 * BackgroundColorValue through a subscription made in the constructor.
 */
using Widgets.Core;
using Widgets.Ext;

namespace BraleNia;

public class HeaderWidget : OverflowWidget
{
	private readonly ImageRepository _imageRepository;

	private readonly ButtonWidget _leftButton;
	private readonly ButtonWidget _rightButton;
	private readonly HorizontalGridWidget _grid;

	private readonly ImageWidget _logo;

	/// <summary>
	/// A null Action hides the left button and leaves its earlier icon and action assigned. A null
	/// Image paired with a non-null Action falls back to the repository's back-arrow image.
	/// </summary>
	public (IImage? Image, Action? Action) LeftButton
	{
		set
		{
			if (value.Action == null)
			{
				_leftButton.Visible = false;
			}
			else
			{
				_leftButton.Visible = true;
				_leftButton.Icon = value.Image ?? _imageRepository.HeaderArrowBack.Value;
				_leftButton.ClickAction = value.Action;
			}
		}
	}

	public (IImage? Image, Action? Action) RightButton
	{
		set
		{
			if (value.Action == null)
			{
				_rightButton.Visible = false;
			}
			else
			{
				_rightButton.Visible = true;
				// Unlike the left button, a null Image is assigned as is, with no fallback icon.
				_rightButton.Icon = value.Image;
				_rightButton.ClickAction = value.Action;
			}
		}
	}

	public (string? Text, float Width, RgbaColor Color) RightButtonText
	{
		set
		{
			_rightButton.Text = value.Text;
			_rightButton.TextColor = value.Color;
			_rightButton.Constraints.Width = value.Width;
			// The grid is laid out again so the new width constraint on the right button takes
			// effect at once.
			_grid.Layout();
		}
	}

	public readonly StyledBindableValue<RgbaColor>
		BackgroundColorValue = new(RgbaColors.Black);

	public HeaderWidget(ImageRepository imageRepository)
	{
		_imageRepository = imageRepository;

		var border = new BorderWidget();

		Widgets =
		[
			border,

			_logo = new ImageWidget
			{
				Image = imageRepository.HeaderLogo.Value,
				ImageAlignment = ImageAlignment.Center,
				Constraints =
				{
					Height = 32,
					LeftRight = 100,
				}
			},
			
			_grid = new HorizontalGridWidget
			{
				Widgets =
				[
					_leftButton = new ButtonWidget
					{
						Visible = false,
						IconSize = (24, 24), 
						Constraints = { Size = (48, 48) }
					},
					new TextWidget(),
					_rightButton = new ButtonWidget
					{
						Visible = false,
						IconSize = (24, 24), 
						Constraints =
						{
							Size = (48, 48), 
							Right = 0,
						},
					},
				],
			}
		];

		BackgroundColorValue.Subscribe(color => border.FillColor = color);
	}
}
