/*
 * Drives the buy/rent price page for one ISBN-13 and sits between the page, the stored settings,
 * analytics and the caller's page state. RunAsync stores the ISBN, state and vendor callback in
 * fields and registers this object as the page's handler. It then blanks the page, polls the price
 * provider and fills the buy or rent list. Last, it waits for the state to be completed. The
 * page's callbacks (close, new scan, buy, buy/rent switch, copy) read those fields, so RunAsync
 * must run before any of them is called.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Services;
using Utils;
using Logger = Services.Logger;

namespace BraleNia
{
    internal class BuyResultController : IOnClosePage, IOnNewScan, IOnBuyResultPage, IOnCopyText
    {
        private static readonly Logger Log = BraleNiaLoggerBuilder.Get();

        private readonly IPageActivator _pageActivator;
        private readonly SettingsController _settingsController;
        private readonly ICopyPasteService _copyPasteService;
        private readonly IToastService _toastService;
        private readonly BookPriceProvider _bookPriceProvider;
        private readonly BraleniaAnalytics _braleniaAnalytics;
        private readonly RateAppController _rateAppController;
        /// <summary>
        /// Set only in RunAsync; the interface methods below rely on these having been assigned
        /// first.
        /// </summary>
        private MainStoryboardTemplate.BuyResultsPageState _state = null!;
        private Action<VendorPageParams> _onOpenVendor = null!;
        private ISBN13 _isbn;
        private BuyResultPage _page = null!;
        
        public BuyResultController(IPageActivator pageActivator, SettingsController settingsController, ICopyPasteService copyPasteService, IToastService toastService, BookPriceProvider bookPriceProvider, BraleniaAnalytics braleniaAnalytics, RateAppController rateAppController)
        {
            _pageActivator = pageActivator;
            _settingsController = settingsController;
            _copyPasteService = copyPasteService;
            _toastService = toastService;
            _bookPriceProvider = bookPriceProvider;
            _braleniaAnalytics = braleniaAnalytics;
            _rateAppController = rateAppController;
        }

        public async Task RunAsync(ISBN13 isbn, MainStoryboardTemplate.BuyResultsPageState state, Action<VendorPageParams> onOpenVendor)
        {
            _isbn = isbn;
            _state = state;
            _onOpenVendor = onOpenVendor;
            var page = _pageActivator.ActivateBuyRentResultsPage();
            _page = page;
            // Footer links each complete the page state, which ends the wait at the bottom of
            // RunAsync.
            page.Interaction.Reset(this, new OnFooterHandler(
                _state.CompleteWithOpenBookshelf, 
                _state.CompleteWithOpenContact,
                _state.CompleteWithOpenFaq,
                _state.CompleteWithOpenUser
                ));

            // Shows placeholders while prices load, so only the ISBN fields have real values until
            // LoadDataAsync fills the page.
            ResetPage(page, isbn);
            
            page.Popup.ResetPopup();
            using (page.LoadingUsing($"Fetching prices from 25+ bookstores…"))
            {
                // The default token is never cancelled, so loading ends only on a complete fetch
                // or after the last attempt.
                await LoadDataAsync(isbn, page, default);
                // The mode comes from the stored setting that SwitchBuy/SwitchRent write, so the
                // page opens in the mode last chosen.
                if (_settingsController.BuyPageBuyMode)
                {
                    page.ShowBuyResults();
                }
                else
                {
                    page.ShowRentResults();
                }
                _braleniaAnalytics.OffersOpen();
            }

            using (TaskUtils.ScopedToken(out var token))
            {
                // The rate-app attempt is started without being awaited and runs while this method
                // waits for the page result; its token comes from the surrounding scope.
                _rateAppController.StartTryShowAsync(page.Popup, _state.CompleteWithOpenEmail, token);
                // RunAsync returns only after one of the callbacks or footer handlers completes
                // the state.
                await state.GetResult();    
            }
        }

        void IOnClosePage.Close()
        {
            _state.CompleteWithClose();
        }

        void IOnNewScan.NewScan()
        {
            _braleniaAnalytics.OffersNewScan();
            _state.CompleteWithOpenHome();
        }

        void IOnBuyResultPage.Buy(BuyPriceDto buyPrice)
        {
            // The analytics event depends on which list is shown when the offer is picked.
            if (_settingsController.BuyPageBuyMode)
            {
                _braleniaAnalytics.OffersBuy();
            }
            else
            {
                _braleniaAnalytics.OffersRent();
            }
            
            var vendorUrl = buyPrice.clickUrl;
            if (string.IsNullOrEmpty(vendorUrl))
            {
                // Fallback used when the offer has no clickUrl: the link is made from the vendor
                // id, the ISBN-13 and the offer's URL, encoded as one query value.
                vendorUrl = $"https://api.pricelookup.example/exits/buy/{buyPrice.vendor.id}/{_isbn.Value}?url={Uri.EscapeDataString(buyPrice.url ?? "")}";
            }
            _onOpenVendor(new VendorPageParams
            {
                Link = vendorUrl
            });
        }

        void IOnBuyResultPage.SwitchBuy()
        {
            _braleniaAnalytics.OffersToggleBuy();
            // Persisting the mode makes the next RunAsync open on the same list.
            _settingsController.BuyPageBuyMode = true;
            _page.ShowBuyResults();
        }

        void IOnBuyResultPage.SwitchRent()
        {
            _braleniaAnalytics.OffersToggleRent();
            _settingsController.BuyPageBuyMode = false;
            _page.ShowRentResults();
        }
        
        void IOnCopyText.CopyText(string text)
        {
            _copyPasteService.Text = text;
            _toastService.Show("Copied");
        }

        private static void ResetPage(BuyResultPage page, ISBN13 isbn)
        {
            page.BookTitle = "";
            page.Authors = string.Empty.OrNA();
            // An ISBN-13 without an ISBN-10 form gives null here.
            page.ISBN10 = isbn.ToIsbn10()?.Value;
            page.ISBN13 = isbn.Value;
            page.AmazonSaleRank = 0f.ToRankOrNA();
            page.AmazonLowPrice = 0f.ToUsdOrNA();
            page.SetImageUrl(null);
            page.ClearItems();
        }

        private static void SetupPageByBook(BuyResultPage page, BookDto book)
        {
            page.BookTitle = book.title;
            // Only the first listed author is shown.
            page.Authors = book.author.FirstOrDefault().OrNA();
            page.ISBN10 = book.isbn10;
            page.ISBN13 = book.isbn13;
            page.AmazonSaleRank = book.amazonsalesrank.ToRankOrNA();
            page.AmazonLowPrice = book.amazonlowestprice.ToUsdOrNA();
            page.SetImageUrl(book.image);
            page.ClearItems();
        }

        /// <summary>
        /// Polls the provider up to 10 times, 3 seconds apart, and keeps the response with the most
        /// stores fetched. For example, responses of 5/25, 12/25 and 25/25 stop the loop after the
        /// third. A thrown call is logged and still uses up an attempt. If every attempt fails, the
        /// page keeps its placeholders and the no-offers event is sent.
        /// </summary>
        private async Task LoadDataAsync(ISBN13 isbn, BuyResultPage page, CancellationToken token)
        {
            BuyDto? result = null;

            const int maxAttempts = 10;
            for (var attempt = 0; attempt < maxAttempts; ++attempt)
            {
                if (attempt > 0)
                {
                    await Task.Delay(3000);
                }

                try
                {
                    var found = await _bookPriceProvider.GetBuyPricesAsync(isbn);
                    if (token.IsCancellationRequested)
                    {
                        break;
                    }

                    // Progress is reported for every response, even one with fewer stores than the
                    // one kept.
                    page.Progress.Report((found.fetched, found.expected));
                    
                    if (result == null)
                    {
                        result = found;
                    }
                    
                    // On equal counts the earlier response is kept.
                    if (result.fetched < found.fetched)
                    {
                        result = found;
                    }

                    // The check is on the kept response, not the latest one.
                    if (result.fetched == result.expected)
                    {
                        break;
                    }
                }
                catch (Exception e)
                {
                    Log.Error(e);
                }
            }

            var hasOffers = false;
            if (result != null)
            {
                // _page and page are the same object here, because RunAsync assigns both before
                // calling this.
                SetupPageByBook(_page, result.book);
                SetBooksForBuyRent(page, result);
                // An offer counts only if its price is above zero, which is the same filter
                // SetBooksForBuyRent uses.
                hasOffers = result.prices.Any(it => it.priceValue > 0);
            }
            
            if (hasOffers)
            {
                _braleniaAnalytics.OffersHasOffers();  
            }
            else
            {
                _braleniaAnalytics.OffersNoOffers();  
            }
        }

        private static void SetBooksForBuyRent(BuyResultPage page, BuyDto buyDto)
        {
            // Layout is paused while the whole list is rebuilt and resumed once at the end.
            page.PauseLayout();
            page.ClearItems();
            foreach (var price in buyDto.prices)
            {
                if (price.priceValue <= 0)
                {
                    continue;
                }

                // The shown price includes shipping: 10.50 plus 3.99 shipping shows as 14.49 in
                // USD.
                var priceValueStr = (price.priceValue + price.shipping).ToUsd();
                
                // Offers whose type is neither "Buy" nor "Rent" are skipped.
                switch (price.type)
                {
                    case "Buy":
                        page.AddBuyItem(price.vendor, price.condition, priceValueStr, price);
                        break;
                    case "Rent":
                        // The label uses rentalTerm but is shown only when rentalTermValue is
                        // positive; otherwise it is empty.
                        var days = price.rentalTermValue > 0 ? $"{price.rentalTerm}-day rental" : "";
                        page.AddRentItem(price.vendor, days, priceValueStr, price);
                        break;
                }
            }
            page.ResumeLayout();
        }
    }
}
