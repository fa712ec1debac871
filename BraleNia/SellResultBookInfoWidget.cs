/*
 * Builds a fixed-height card for one book: a title row across the top, a cover image in a left
 * column, and a vertical grid to its right with five labelled info lines and a bookshelf button.
 * Callers push data in through write-only properties and respond through two action fields, which
 * the ISBN copy buttons and the bookshelf button call when clicked. BookSaved is read back from
 * the button's style rather than stored.
 */
using System;
using Widgets.Core;
using Widgets.Ext;

namespace BraleNia
{
    class SellResultBookInfoWidget : OverflowWidget
    {
        readonly TextWidget _title;
        readonly ButtonWidget _button;
        readonly ImageWidget _image;
        readonly BookInfoLineWidget _authors;
        readonly BookInfoLineWidget _isbn10;
        readonly BookInfoLineWidget _isbn13;
        readonly BookInfoLineWidget _rank;
        readonly BookInfoLineWidget _amazon;

        /// <summary>
        /// Called with the copied text when either ISBN line's copy button is pressed. The child
        /// lambdas read this field at click time, so it may be assigned after construction, and
        /// nothing happens while it is null.
        /// </summary>
        public Action<string>? CopyTextAction;

        /// <summary>
        /// Invoked by the bookshelf button, read at click time and skipped when null. The click
        /// does not change BookSaved itself, so the caller must set it.
        /// </summary>
        public Action? SaveBookAction;

        public string Title
        {
            set
            {
                // Null, empty or whitespace-only titles show a fixed fallback instead of a blank
                // row.
                _title.Text = string.IsNullOrWhiteSpace(value) ? "Book title unavailable" : value;
            }
        }

        public string Authors
        {
            set{ _authors.Text = value;}
        }

        public string ISBN10
        {
            set{  _isbn10.SetTextOrNA(value); }
        }

        public string ISBN13
        {
            set{ _isbn13.Text = value; }
        }

        public string SaleRank
        {
            set{ _rank.Text = value; }
        }

        public string AmazonLowPrice
        {
            set{ _amazon.Text = value; }
        }

        public IImage Image
        {
            set
            {
                _image.Image = value;
            }
        }

        /// <summary>
        /// No separate flag is kept: the getter is true only while the button carries the
        /// SecondaryGrey1 style, so any other code that changes the button's StyleId also changes
        /// this value.
        /// </summary>
        public bool BookSaved
        {
            get
            {
                return _button.StyleId == "SecondaryGrey1";
            }
            set 
            {
                if (value)
                {
                    _button.Text = "Added to Bookshelf";
                    _button.StyleId = "SecondaryGrey1";
                }
                else
                {
                    _button.Text = "Add to Bookshelf";
                    _button.StyleId = "Secondary1";
                }
            }
        }

        public SellResultBookInfoWidget(FontRepository fontRepository,ImageRepository imageRepository)
        {
            const float buttonsize = 28f;
            const float spacing = 16f;
            const float imagewidth = 74f;
            const float imageheight = 105f;
            const float titlelineheight = 29;
            const float titletopmargin = 16f;
            const float titlebottommargin = 5f;
            const float bordertitlemargin = 1f;
            const float bottompadding = spacing - bordertitlemargin;
            // Top edge of the image and the info grid, just below the title row: 16 + 29 + 5 = 50.
            const float topstatictop = titletopmargin + titlelineheight + titlebottommargin;


            // Total height is the title row, image, gap, button and bottom padding: 16 + 29 + 5 +
            // 105 + 16 + 28 + 15 = 214. It counts the button at buttonsize, so the literal 28 in
            // the button's own height has to change together with it.
            Constraints.Height = titletopmargin + titlelineheight + titlebottommargin + imageheight + spacing + buttonsize + bottompadding;            
            var border = new BorderWidget
            {
                FillColor = RgbaColors.White
            };

            _title = new TextWidget
            {
                StyleId = "BookTitle",
                TextSize = 20,
                Text = "Wertyuiop Lkjhgfds Dfghjk",
                Constraints = { Height = titlelineheight, Top = titletopmargin, LeftRight = spacing }
            };

            // Starts in the unsaved style, which matches BookSaved reading false.
            _button = new ButtonWidget
            {
                TextSize = 14f,
                StyleId = "Secondary1",
                ClickAction = () => SaveBookAction?.Invoke(),
                Constraints = { Height = 28f }
            };

            _image = new ImageWidget()
            {
                ImageAlignment = ImageAlignment.Center,
                Constraints = { Size = (imagewidth, imageheight), Left = spacing, Top = topstatictop }
            };

            // Has exactly the cover's size and position with its own fill colour, and is listed
            // before _image in the card's children.
            var imageBorder = new BorderWidget()
            {
                FillColor = ImageRepository.ColorWhite1, Constraints = { Size = (imagewidth, imageheight),Left = spacing, Top = topstatictop}
            };

            _authors = new BookInfoLineWidget(fontRepository,imageRepository)
            {
                Title = "Authors: "
            };

            _isbn10 = new BookInfoLineWidget(fontRepository,imageRepository)
            {
                Title = "ISBN 10: ",
                ShowCopyButton = true,
                CopyAction = (t) => CopyTextAction?.Invoke(t)
            };

            _isbn13 = new BookInfoLineWidget(fontRepository,imageRepository)
            {
                Title = "ISBN 13: ",
                ShowCopyButton = true,
                CopyAction = (t) => CopyTextAction?.Invoke(t)
            };

            _rank = new BookInfoLineWidget(fontRepository,imageRepository)
            {
                Title = "Rank: "
            };

            _amazon = new BookInfoLineWidget(fontRepository,imageRepository)
            {
                Title = "Amazon low price: "
            };

            // The emax margin of 16 + 74 + 16 = 106 keeps the grid clear of the image column, and
            // the top margin of 50 lines it up with the image. Items stack in the listed order, so
            // the button comes after the five info lines.
            var vertgrid = new VerticalGridWidget
            {
                Constraints = { Margin = (emax:spacing + imagewidth + spacing,top:topstatictop, bottom:spacing, emin: spacing) },
                Padding = (0,0,0,1),//cut for shadow
                Widgets = new AWidget[]
                {
                    _authors,
                    _isbn10,
                    _isbn13,
                    _rank,
                    _amazon,
                    _button
                }
            };

            // Only these five are direct children; the info lines and the button sit inside
            // vertgrid.
            Widgets = new AWidget[] { border, _title, imageBorder, _image, vertgrid};
        }
    }
}
