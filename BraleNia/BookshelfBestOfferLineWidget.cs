/*
 * One row of a bookshelf offer list: a fixed "Best Offer:" label, plus either a vendor icon with
 * the offer value in bold, or a "Not currently buying" note. The Text setter switches between
 * these two states. VendorSlug only passes the slug to the icon. The icon, value and note all
 * start hidden, so until Text is first set the row shows just the label.
 */
using Widgets.Core;
using Widgets.Ext;

namespace BraleNia
{
    public class BookshelfBestOfferLineWidget : OverflowWidget
    {
        readonly TextWidget _title;
        readonly VendorImageWidget _icon;
        readonly TextWidget _text;
        readonly TextWidget _notCurrentlyBuying;

        public BookshelfBestOfferLineWidget(FontRepository font, ImageRepository image)
        {
            _title = new TextWidget()
            {
                Text = "Best Offer:",
                Font = font.Normal,
                TextSize = 14,
                TextColor = ImageRepository.ColorBlack2,
                HorizontalTextAlignment = TextAlignment.Begin,
                VerticalTextAlignment = TextAlignment.Center
            };

            _notCurrentlyBuying = new TextWidget()
            {
                Visible = false,
                Text = "Not currently buying",
                Font = font.Normal,
                TextSize = 14,
                TextColor = ImageRepository.ColorBlack1,
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Center,
                Ellipsize = true
            };

            _icon = new VendorImageWidget(image)
            {
                Visible = false,
                Constraints =
                {
                    Size = (24, 24),
                    Right = 8
                }
            };

            _text = new TextWidget()
            {
                Visible = false,
                Text = "-",
                Font = font.Bold,
                TextSize = 20,
                Constraints =
                {
                    UseActualWidth = true,
                    UseActualHeight = true
                }
            };
            _text.AutoHug();

            // The icon and the value share a horizontal stack, pinned to the right edge by Right =
            // 0 and sized by its actual width, so longer values grow leftward.
            var stackItem = new HorizontalStackWidget()
            {
                Widgets = (_icon, _text),
                Constraints =
                {
                    UseActualWidth = true,
                    Right = 0
                }
            };

            Widgets = (_title, _notCurrentlyBuying, stackItem);
        }

        public string VendorSlug
        {
            // This setter does not change visibility; whether the icon is visible depends only on
            // the last Text value.
            set => _icon.VendorSlug = value;
        }

        public string Text
        {
            set
            {
                // Null, empty and the literal "N/A" all count as no offer. For example, "N/A"
                // shows the note and hides the icon and value, while "$12.50" hides the note and
                // shows both. In the no-offer case the old value text is left in place, just
                // hidden.
                if (string.IsNullOrEmpty(value) || value == "N/A")
                {
                    _notCurrentlyBuying.Visible = true;
                    _text.Visible = false;
                    _icon.Visible = false;
                }
                else
                {
                    _notCurrentlyBuying.Visible = false;
                    _text.Visible = true;
                    _icon.Visible = true;
                    _text.Text = value;
                }
            }
        }
    }
}
