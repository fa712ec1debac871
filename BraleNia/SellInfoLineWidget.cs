/*
 * Lays out one 52-high row for a vendor's offer: a white background, a faint underline inset 16 on
 * each side, a vendor icon, the vendor name, and on the right either a price with a SELL button or
 * a "Not Currently Buying" label. Setting Price chooses between the two: a null or empty price
 * shows only the label.
 */
using Widgets.Core;
using Widgets.Ext;

namespace BraleNia;

public class SellInfoLineWidget : OverflowWidget
{
	private readonly TextWidget _vendor;
	private readonly TextWidget _price;
	private readonly ButtonWidget _button;
	private readonly TextWidget _notCurBuy;
	private readonly VendorImageWidget _icon;

	public SellInfoLineWidget(FontRepository fonts, ImageRepository imgRepo)
	{
		Height = 52;

		var back = new BorderWidget
		{
			FillColor = RgbaColors.White,
		};

		var underline = new BorderWidget
		{
			FillColor = RgbaColorExtensions.WithAlpha(ImageRepository.ColorGray1, 25),
			Constraints =
			{
				LeftRight = 16,
				Bottom = 0,
				Height = 1
			}
		};

		_vendor = new TextWidget
		{
			HorizontalTextAlignment = TextAlignment.Left,
			VerticalTextAlignment = TextAlignment.Center,
			StyleId = "BookTitle",
			TextSize = 18,
			Constraints =
			{
				Left = 54,
				Right = 193,
			}
		};

		_price = new TextWidget
		{
			Text = "$999.99",
			HorizontalTextAlignment = TextAlignment.Left,
			VerticalTextAlignment = TextAlignment.Center,
			TextSize = 18,
			TextColor = ImageRepository.ColorBlack1,
			Font = fonts.Normal,
			Constraints =
			{
				Width = 185,
				Right = 0,
			}
		};

		_button = new ButtonWidget
		{
			StyleId = "Primary1",
			Text = "SELL",
			TextSize = 18,
			Constraints =
			{
				Size = (89, 36),
				Right = 16,
			},
		};

		_notCurBuy = new TextWidget
		{
			Text = "Not Currently Buying",
			TextSize = 18,
			TextColor = ImageRepository.ColorGray1,
			Font = fonts.Shrink,
			Constraints =
			{
				Width = 150,
				Right = 16,
			}
		};

		_icon = new VendorImageWidget(imgRepo)
		{
			Constraints =
			{
				Size = (34, 34),
				Left = 16,
				Top = 9,
			}
		};

		Widgets = new ImmutableList<AWidget>(
			back,
			underline,
			_vendor,
			_price,
			_button,
			_notCurBuy,
			_icon
		);
	}

	public bool HasSellButton
	{
		// Price also sets the button's visibility, so whichever of HasSellButton and Price is set
		// last decides it.
		set => _button.Visible = value;
	}

	public string Vendor
	{
		set => _vendor.Text = value;
	}

	public string VendorSlug
	{
		set => _icon.VendorSlug = value;
	}

	public string Price
	{
		set
		{
			_price.Text = value;
			if (string.IsNullOrEmpty(value))
			{
				_button.Visible = false;
				_price.Visible = false;
				_notCurBuy.Visible = true;
			}
			else
			{
				_button.Visible = true;
				_price.Visible = true;
				_notCurBuy.Visible = false;
			}
		}
	}

	public Action ClickAction
	{
		set => _button.ClickAction = value;
	}

	public bool IsFirst
	{
		// True keeps the constructor's Primary1 style, and false switches the button to
		// PrimaryCyan.
		set => _button.StyleId = (value ? "Primary1" : "PrimaryCyan");
	}
}
