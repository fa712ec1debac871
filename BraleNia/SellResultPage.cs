/*
 * Shows the result of a sell lookup for one book: a book info card on top and, below it, either a
 * list of vendor offers or a not-buying notice with a countdown. User actions are not handled
 * here; they are dispatched through Interaction to the handler registered for each interface
 * (close, new scan, copy, sell, bookshelf add or remove, footer user). Callers fill the page
 * through the setters, SetImageUrl and SetSellItems, set the saved state with ShowAddToBookshelf
 * or ShowRemoveFromBookshelf, and can start StartCountdown, which closes the page when it ends.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Widgets.Core;
using Widgets.Ext;
using static Widgets.Core.ContainerWidgetUtils;
using static Widgets.Core.WidgetUtils;


namespace BraleNia
{
    public class SellResultPage : DefaultPage
    {
        private readonly ImageRepository _imageRepository;
        private readonly FontRepository _fontRepository;
        private readonly UniversalPopupWidget _bookshelfLimitReachedPopup;
        private readonly SellResultBookInfoWidget _sellBookInfo;
        private readonly NoRecycledListWidget _sellRecycled;
        private readonly AWidget _nothingToSell;
        private readonly TextWidget _countdownSec;
        private readonly BorderWidget _countdownBg;
        private readonly BorderWidget _countdownFg;
        internal readonly AsyncPopup2ListWidget Popup;
        /// <summary>
        /// Most recent image URL requested, used to drop image loads that finish after a newer
        /// request.
        /// </summary>
        private string _url;

        public SellResultPage(
            ImageRepository imageRepository,
            FontRepository fontRepository) : base(null)
        {
            _imageRepository = imageRepository;
            _fontRepository = fontRepository;
            Popup = new(fontRepository);
            Header = new HeaderWidget(imageRepository)
            {
                LeftButton = (null, () => Interaction.Dispatch<IOnClosePage>(h => h.Close())),
            };
            Footer = new FooterWidget(imageRepository, FooterAction.Codes.None, null, Interaction);
            NewSearchFloatingButton newSearchFloatingButton = new(imageRepository)
            {
                ClickAction = () => Interaction.Dispatch<IOnNewScan>(h => h.NewScan()),
            };
            // Hidden until ShowBookshelfLimitReachedPopup makes it visible, and its main button
            // dispatches the footer User action.
            _bookshelfLimitReachedPopup = new UniversalPopupBuilder(fontRepository)
                .WithTitle("Bookshelf limit reached")
                .WithMessage("Log in or sign up to save more books and sync your list across devices!")
                .WithSecondaryButton("Do not add a book")
                .WithButton("Log in / Sign up", () => Interaction.Dispatch<IOnFooterHandler>(h => h.User()))
                .Build();
            _sellBookInfo = new SellResultBookInfoWidget(fontRepository, imageRepository)
            {
                CopyTextAction = text => Interaction.Dispatch<IOnCopyText>(h => h.CopyText(text)),
                SaveBookAction = ToggleSaveBook,
            };
            _sellRecycled = new();
            // Shown instead of the offer list when SetSellItems gets no offers, and its red
            // seconds text and red bar are driven by StartCountdown.
            _nothingToSell = new VerticalStackWidget
            {
                Constraints = { LeftRight = 16, Top = 88 },
                Widgets = new AWidget[]
                {
                    new TextWidget
                    {
                        Height = 32,
                        Text = "Not currently buying",
                        Font = fontRepository.Shrink,
                        TextSize = 24,
                        TextColor = ImageRepository.ColorBlue2,
                    },
                    new TextWidget
                    {
                        Height = 24,
                        Constraints = { Top = 24 },
                        Text = "Scan another book",
                        Font = fontRepository.Shrink,
                        TextSize = 18,
                        TextColor = ImageRepository.ColorBlue2,
                    },
                    new HorizontalStackWidget
                    {
                        Spacing = 8,
                        Widgets = new AWidget[]
                        {
                            new TextWidget
                            {
                                Text = "in",
                                Font = fontRepository.Shrink,
                                TextSize = 18,
                                TextColor = ImageRepository.ColorBlue2,
                                Constraints = { Bottom = 0 },
                            }.ResizeByText(),
                            (_countdownSec = new TextWidget
                            {
                                Text = "3",
                                Font = fontRepository.Shrink,
                                TextSize = 24,
                                TextColor = ImageRepository.ColorRed1,
                                Constraints = { Bottom = 0 },
                            }).ResizeByText(),
                            new TextWidget
                            {
                                Text = "seconds",
                                Font = fontRepository.Shrink,
                                TextSize = 18,
                                TextColor = ImageRepository.ColorBlue2,
                                Constraints = { Bottom = 0 },
                            }.ResizeByText(),
                        },
                    }.HugVertical(),
                    new OverflowWidget
                    {
                        Constraints = { Height = 2, Top = 8 },
                        Widgets = new AWidget[]
                        {
                            _countdownBg = new BorderWidget
                            {
                                FillColor = ImageRepository.ColorBlue2,
                            },
                            _countdownFg = new BorderWidget
                            {
                                Constraints = { Left = 0 },
                                FillColor = ImageRepository.ColorRed1,
                            },
                        },
                    },
                },
            };
            // The offer list and the notice share one overlapping slot, and SetSellItems leaves
            // exactly one of them visible.
            var overflowWidget = new OverflowWidget
            {
                Widgets = (_sellRecycled, _nothingToSell),
            };
            Content = new OverflowWidget
            {
                Widgets = new AWidget[]
                {
                    new BorderWidget
                    {
                        FillColor = ImageRepository.ColorBG,
                    },
                    new VerticalGridWidget
                    {
                        Spacing = 8,
                        Widgets = (_sellBookInfo, overflowWidget),
                    },
                    newSearchFloatingButton,
                    Popup,
                    _bookshelfLimitReachedPopup,
                },
            };
            CompleteInitialization();
        }

        public string BookTitle { set => _sellBookInfo.Title = value; }
        public string Authors { set => _sellBookInfo.Authors = value; }
        public string ISBN10 { set => _sellBookInfo.ISBN10 = value; }
        public string ISBN13 { set => _sellBookInfo.ISBN13 = value; }
        public string AmazonSaleRank { set => _sellBookInfo.SaleRank = value; }
        public string AmazonLowPrice { set => _sellBookInfo.AmazonLowPrice = value; }

        /// <summary>
        /// The dispatch is chosen from the card's current saved flag, and the flag changes here
        /// only when ShowAddToBookshelf or ShowRemoveFromBookshelf is called afterwards.
        /// </summary>
        void ToggleSaveBook()
        {
            if (_sellBookInfo.BookSaved)
            {
                Interaction.Dispatch<IOnSellResultPage>(h => h.RemoveFromBookshelf());
            }
            else
            {
                Interaction.Dispatch<IOnSellResultPage>(h => h.AddToBookshelf());
            }
        }

        public async void SetImageUrl(string url)
        {
            _url = url;
            // Clears the old cover at once so the previous book's image is not shown while the new
            // one loads.
            _sellBookInfo.Image = null;
            IImage image = await _imageRepository.LoadImageOrUnavailableAsync(url);
            // If SetImageUrl was called again during the await, _url no longer matches and this
            // result is dropped, so the latest call wins even when loads finish out of order.
            if (_url == url) _sellBookInfo.Image = image;
        }

        public void SetSellItems(IReadOnlyList<(VendorDto Vendor, string PriceString, SellPriceDto sellPrice)> sellItems)
        {
            var widgets = new List<AWidget>();

            foreach ((var vendor, var priceString, var sellPrice) in sellItems)
            {
                // IsFirst is true only for the first offer, because the list is still empty when
                // that widget is built, and each ClickAction captures its own sellPrice from that
                // iteration's variables.
                widgets.Add(new SellInfoLineWidget(_fontRepository,_imageRepository)
                {
                    IsFirst = widgets.Count == 0,
                    HasSellButton = true,
                    Vendor = vendor.name,
                    VendorSlug = vendor.slug,
                    Price = priceString,
                    ClickAction = () => Interaction.Dispatch<IOnSellResultPage>(h => h.Sell(sellPrice)),
                });
            }

            // An empty offer list shows the notice, and any offer hides it and shows the list
            // instead.
            var nothingToSellVisible = widgets.Count == 0;

            _nothingToSell.Visible = nothingToSellVisible;
            _sellRecycled.RecycledWidgets = widgets.ToImmutableList();
            _sellRecycled.Visible = !nothingToSellVisible;
        }

        /// <summary>
        /// Runs a six-second countdown while the page is active, then dispatches Close, both when
        /// the time runs out and when the page stops being active before that.
        /// </summary>
        public async void StartCountdown()
        {
            var startTime = DateTime.Now;
            while (IsActive)
            {
                // Elapsed time comes from the clock rather than from counting delays, so slow
                // iterations do not stretch the countdown.
                float deltaSec = (float)(DateTime.Now - startTime).TotalSeconds;
                float leftSec = 6 - deltaSec;
                if (leftSec < 0) break;
                // Example: 1.5 seconds elapsed leaves 4.5, a ratio of 0.75, so the red bar is
                // three quarters of the background bar's width.
                float ratio = leftSec / 6;
                _countdownFg.Constraints.Width = _countdownBg.Width * ratio;
                // The 0 format rounds to a whole number, so 5.7 seconds left shows 6 and values
                // below 0.5 show 0.
                _countdownSec.Text = $"{leftSec:0}";
                // Yields between updates so the UI keeps running, and the real pause is at least
                // one millisecond and can be longer.
                await Task.Delay(1);
            }
            Interaction.Dispatch<IOnClosePage>(h => h.Close());
        }

        /// <summary>
        /// Only empties the list, and the visibility of the list and the notice set by SetSellItems
        /// stays as it was.
        /// </summary>
        public void ClearItems()
        {
            _sellRecycled.RecycledWidgets = Array.Empty<AWidget>();
        }

        /// <summary>
        /// False makes the card offer adding the book, and it also decides which dispatch
        /// ToggleSaveBook makes next.
        /// </summary>
        public void ShowAddToBookshelf()
        {
            _sellBookInfo.BookSaved = false;
        }

        public void ShowRemoveFromBookshelf()
        {
            _sellBookInfo.BookSaved = true;
        }

        internal void ShowBookshelfLimitReachedPopup()
        {
            _bookshelfLimitReachedPopup.Visible = true;
        }
    }
}
