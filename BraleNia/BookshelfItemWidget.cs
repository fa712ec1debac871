/*
 * Builds a fixed 225-high book card from child widgets placed by absolute constraints, and exposes
 * properties that write straight through to those children. The view-offers button, the trash
 * button and both ISBN copy buttons call lambdas that read SellBookAction, RemoveBookAction and
 * CopyAction only when clicked, so the owner can assign these actions after construction.
 */
using Utils;
using Widgets.Core;
using Widgets.Ext;

namespace BraleNia;

public class BookshelfItemWidget : OverflowWidget
{
    public BookshelfItemWidget(FontRepository fonts, ImageRepository images)
    {
        Height = 225;

        AddChild(new BorderWidget { FillColor = RgbaColors.White, Radius = 6 });

        // This rectangle matches the image widget added next: 72 by 102 at Left 10, Top 55. Change
        // both together.
        AddChild(new BorderWidget { FillColor = ImageRepository.ColorWhite1, Constraints = { Size = (72, 102), Left = 10, Top = 55 } });

        AddChild(_image = new ImageWithAutoLoadWidget(images) { ImageAlignment = ImageAlignment.Fill, Constraints = { Size = (72, 102), Left = 10, Top = 55 } });

        // Right = 50 keeps the title clear of the 29-wide trash button, which sits 10 from the
        // right edge and so reaches 39 in from it.
        AddChild(_title = new TextWidget { StyleId = "BookTitle", VerticalTextAlignment = TextAlignment.Start, TextSize = 24,
            Constraints = { Left = 10, Right = 50, Height = 35, Top = 10 }});

        // The info lines start at Left 98, to the right of the image column that ends at 82. They
        // step down 26 at a time: 55, 81, 107, then the price line at 133.
        AddChild(_authors = new BookInfoLineWidget(fonts, images) { Title = "Authors: ", Constraints = { Left = 98, Top = 55, Right = 10, Height = 18 } });
        AddChild(_isbn10 = new BookInfoLineWidget(fonts, images) { Title = "ISBN 10: ", Constraints = { Left = 98, Top = 81, Right = 10, Height = 18 }, ShowCopyButton = true, CopyAction = (t) => CopyAction?.Invoke(t) });
        AddChild(_isbn13 = new BookInfoLineWidget(fonts, images) { Title = "ISBN 13: ", Constraints = { Left = 98, Top = 107, Right = 10, Height = 18 }, ShowCopyButton = true, CopyAction = (t) => CopyAction?.Invoke(t) });

        AddChild(_price = new BookshelfBestOfferLineWidget(fonts, images) { Constraints = { Left = 98, Top = 133, Right = 10, Height = 24 }});

        AddChild(new ButtonWidget { Constraints = { Height=42, LeftRight=10, Bottom = 10 },
            Text = "VIEW OFFERS", StyleId = "Secondary1", Font = fonts.Roboto500, ClickAction = () => SellBookAction?.Invoke() } );

        AddChild(new ButtonWidget
        {
            Constraints = { Size = (29, 29), Right = 10, Top = 10 },
            Icon = images.IconTrash.Value,
            IconSize = (24, 24),
            BorderRadius = 6,
            ClickAction = () => RemoveBookAction?.Invoke()
        });
    }

    private readonly ImageWithAutoLoadWidget _image;
    private readonly TextWidget _title;
    private readonly BookInfoLineWidget _authors;
    private readonly BookInfoLineWidget _isbn10;
    private readonly BookInfoLineWidget _isbn13;
    private readonly BookshelfBestOfferLineWidget _price;
    /// <summary>
    /// Price's getter returns this number, not the formatted text shown in the price line.
    /// </summary>
    private float _priceValue = 0f;

    //Actions
    public Action? SellBookAction;
    public Action? RemoveBookAction;
    public Action<string>? CopyAction;

    public string? ImageUrl { set => _image.ImageUrl = value; }
    public bool LoadImagePaused { set => _image.LoadImagePaused = value; }
    public string Title { get => _title.Text ?? ""; set => _title.Text = value; }
    public string Author { get => _authors.Text; set => _authors.Text = value; }
    public string? Isbn10 { get => _isbn10.Text; set => _isbn10.SetTextOrNA(value); }
    public string? Isbn13 { get => _isbn13.Text; set => _isbn13.Text = value; }
    /// <summary>
    /// The float is stored first, and the price line then shows the text that ToUsdOrNull makes
    /// from it.
    /// </summary>
    public float Price { get => _priceValue; set { _priceValue = value; _price.Text = _priceValue.ToUsdOrNull(); } }
    public string? Vendor { set => _price.VendorSlug = value; }
}
