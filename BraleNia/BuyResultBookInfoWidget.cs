/*
 * A 171-unit-high book card. It shows the cover on the left, the title across the top, and a
 * column with authors, ISBN 10, ISBN 13 and a Buy/Rent segment switch. The setters write straight
 * into the child widgets. The ISBN copy buttons report through CopyTextAction, and segment changes
 * call SegmentChangedAction with the new index. Both callbacks are public fields that are read
 * only when an event fires, so they can be set after construction.
 */
using System;
using Widgets.Core;
using Widgets.Ext;

namespace BraleNia
{
    internal class BuyResultBookInfoWidget : OverflowWidget
    {
        readonly TextWidget _title;
        readonly ImageWidget _image;
        readonly BookInfoLineWidget _authors;
        readonly BookInfoLineWidget _isbn10;
        readonly BookInfoLineWidget _isbn13;
        readonly SegmentWidget _segment;

        public Action<string> CopyTextAction;
        public Action<int> SegmentChangedAction;

        public string Title
        {
            set
            {
                // A null, empty or whitespace-only title is replaced by the fallback text.
                _title.Text = (string.IsNullOrWhiteSpace(value) ? "Book title unavailable" : value);
            }
        }

        public string Authors
        {
            set
            {
                _authors.Text = value;
            }
        }

        public string ISBN10
        {
            set
            {
                // Only ISBN 10 goes through SetTextOrNA; authors and ISBN 13 are given the raw
                // value.
                _isbn10.SetTextOrNA(value);
            }
        }

        public string ISBN13
        {
            set
            {
                _isbn13.Text = value;
            }
        }

        public IImage Image
        {
            set
            {
                _image.Image = value;
            }
        }

        public int SegmentIndex
        {
            set
            {
                _segment.SegmentIndex = value;
            }
        }

        public BuyResultBookInfoWidget(FontRepository font, ImageRepository image)
        {
            Constraints.Height = 171;
            var bgWidget = new BorderWidget()
            {
                FillColor = RgbaColors.White
            };
            var titleWidget = new TextWidget()
            {
                StyleId = "BookTitle",
                TextSize = 20,
                Constraints =
                {
                    Height = 29,
                    Top = 10,
                    LeftRight = 10
                }
            };
            _title = titleWidget;
            var imageWidget = new ImageWidget()
            {
                ImageAlignment = ImageAlignment.Center,
                Constraints =
                {
                    Size = (74, 105),
                    Left = 16,
                    Top = 50
                }
            };
            _image = imageWidget;
            // This white fill has the same 74 by 105 box at (16, 50) as the cover image and comes
            // before it in Widgets.
            var imageBorderWidget = new BorderWidget()
            {
                FillColor = ImageRepository.ColorWhite1,
                Constraints =
                {
                    Size = (74, 105),
                    Left = 16,
                    Top = 50
                }
            };
            _authors = new BookInfoLineWidget(font, image)
            {
                Title = "Authors: "
            };
            _isbn10 = new BookInfoLineWidget(font, image)
            {
                Title = "ISBN 10: ",
                ShowCopyButton = true,
                CopyAction = t =>
                {
                    CopyTextAction?.Invoke(t);
                }
            };
            _isbn13 = new BookInfoLineWidget(font, image)
            {
                Title = "ISBN 13: ",
                ShowCopyButton = true,
                CopyAction = t =>
                {
                    CopyTextAction?.Invoke(t);
                }
            };
            var segmentWidget = new SegmentWidget()
            {
                Constraints =
                {
                    Height = 32
                },
                SegmentItems = new SegmentWidgetItemInfo[] {
                    "Buy",
                    "Rent",
                }
            };
            _segment = segmentWidget;
            segmentWidget.SegmentIndexValue.Subscribe(() =>
            {
                // Passes the segment's current index, 0 for "Buy" and 1 for "Rent" in item order.
                SegmentChangedAction?.Invoke(_segment.SegmentIndex);
            });
            var grid = new VerticalGridWidget()
            {
                Constraints =
                {
                    Margin = (106, 50, 16, 16)
                },
                Widgets = new AWidget[]
                {
                    _authors,
                    _isbn10,
                    _isbn13,
                    _segment
                }
            };
            Widgets = new AWidget[]
            {
                bgWidget,
                _title,
                imageBorderWidget,
                _image,
                grid
            };
        }
    }
}
