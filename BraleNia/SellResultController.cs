/*
 * Drives a sell-results page for one ISBN. RunAsync stores the state, the vendor-opening callback
 * and the ISBN, activates and clears the page, then, under a loading indicator, checks bookshelf
 * membership and polls the API for vendor prices. Afterwards it starts a rate-app prompt when a
 * paying offer exists, or the page countdown when none does, and waits for the state's result. The
 * page calls back into the interface methods, which complete that state to navigate away, open a
 * vendor link, copy text or toggle bookshelf membership; they use the fields RunAsync sets first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Services;
using Utils;

namespace BraleNia;

internal class SellResultController : IOnSellResultPage, IOnClosePage, IOnNewScan, IOnCopyText
{
	private static readonly Logger Log = BraleNiaLoggerBuilder.Get();

	private readonly IPageActivator _pageActivator;

	private readonly IBookshelfModelController _bookshelfModelController;

	private readonly ICopyPasteService _copyPasteService;

	private readonly IToastService _toastService;

	private readonly BraleNiaApiService _braleNiaApiService;

	private readonly BraleniaAnalytics _braleniaAnalytics;

	private readonly RateAppController _rateAppController;

	private MainStoryboardTemplate.SellResultsPageState _state;

	private Action<VendorPageParams> _openVendor;

	private ISBN13 _isbn;

	private SellResultPage? _page;

	public SellResultController(
		IPageActivator pageActivator,
		IBookshelfModelController bookshelfModelController,
		ICopyPasteService copyPasteService,
		IToastService toastService,
		BraleNiaApiService braleNiaApiService,
		BraleniaAnalytics braleniaAnalytics,
		RateAppController rateAppController)
	{
		_pageActivator = pageActivator;
		_bookshelfModelController = bookshelfModelController;
		_copyPasteService = copyPasteService;
		_toastService = toastService;
		_braleNiaApiService = braleNiaApiService;
		_braleniaAnalytics = braleniaAnalytics;
		_rateAppController = rateAppController;
	}

	public async Task RunAsync(ISBN13 isbn, MainStoryboardTemplate.SellResultsPageState state, Action<VendorPageParams> openVendor)
	{
		_state = state;
		_openVendor = openVendor;
		_isbn = isbn;
		SellResultPage page = _pageActivator.ActivateSellResultsPage();
		_page = page;
		// Registers this controller as the page's handler and routes each footer button to a
		// completion of the state, so any of them ends the wait on state.GetResult below.
		page.Interaction.Reset(this, new OnFooterHandler(_state.CompleteWithOpenBookshelf, _state.CompleteWithOpenContact, _state.CompleteWithOpenFaq, _state.CompleteWithOpenUser));
		// Clears values left from an earlier book so placeholders show while prices load; only the
		// ISBN fields are filled, from the scanned value.
		ResetPage(page, isbn);
		page.Popup.ResetPopup();
		_braleniaAnalytics.OffersOpen();
		bool hasOffers;
		using (page.LoadingUsing("Fetching prices from 30+ vendors…", 1, 30))
		{
			await UpdateAddToBookshelfAsync(page, isbn);
			hasOffers = await LoadDataAsync(isbn, page);
		}
		// Ties the token given to the rate-app prompt to this scope, which is left once the
		// state's result arrives.
		using (TaskUtils.ScopedToken(out var ct))
		{
			if (hasOffers)
			{
				// Not awaited, so the method goes straight on to wait for the user's choice while
				// the prompt runs.
				_rateAppController.StartTryShowAsync(page.Popup, state.CompleteWithOpenEmail, ct);
			}
			else
			{
				page.StartCountdown();
			}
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

	void IOnSellResultPage.Sell(SellPriceDto sellPrice)
	{
		_braleniaAnalytics.OffersSell();
		// Prefers the vendor's own click URL; when it is null or empty, a fallback exit link is
		// built from the vendor id and the current ISBN.
		string link = sellPrice.clickUrl;
		if (string.IsNullOrEmpty(link))
		{
			link = "https://api.bralenia.com/exits/sell/" + sellPrice.vendor.id + "/" + _isbn.Value;
		}
		_openVendor(new VendorPageParams
		{
			Link = link
		});
	}

	/// <summary>
	/// Fired by the page without being awaited; the button refresh runs after success or failure,
	/// so the button follows what the bookshelf reports.
	/// </summary>
	async void IOnSellResultPage.AddToBookshelf()
	{
		using (_page.LoadingUsing((string?)null))
		{
			try
			{
				_braleniaAnalytics.OffersAddBookshelf();
				await _bookshelfModelController.AddAsync(_isbn);
			}
			catch (BookshelfLimitReachedException)
			{
				_page.ShowBookshelfLimitReachedPopup();
			}
			catch (Exception exception)
			{
				ShowError(exception);
			}
			await UpdateAddToBookshelfAsync(_page, _isbn);
		}
	}

	async void IOnSellResultPage.RemoveFromBookshelf()
	{
		using (_page.LoadingUsing((string?)null))
		{
			try
			{
				await _bookshelfModelController.RemoveAsync(_isbn);
			}
			catch (Exception exception)
			{
				ShowError(exception);
			}
			await UpdateAddToBookshelfAsync(_page, _isbn);
		}
	}

	void IOnCopyText.CopyText(string text)
	{
		_copyPasteService.Text = text;
		_toastService.Show("Copied");
	}

	private static void ResetPage(SellResultPage page, ISBN13 isbn)
	{
		page.BookTitle = "";
		// Passes empty and zero values through the same formatters used for a loaded book.
		page.Authors = StringExtensions.OrNA(string.Empty);
		page.ISBN10 = isbn.ToIsbn10()?.Value;
		page.ISBN13 = isbn.Value;
		page.AmazonSaleRank = StringExtensions.ToRankOrNA(0f);
		page.AmazonLowPrice = StringExtensions.ToUsdOrNA(0f);
		page.SetImageUrl(null);
		page.ClearItems();
	}

	private static void SetupPageByBook(SellResultPage page, BookDto book)
	{
		page.BookTitle = book.title;
		page.Authors = StringExtensions.OrNA(book.author.FirstOrDefault());
		page.ISBN10 = book.isbn10;
		page.ISBN13 = book.isbn13;
		page.AmazonSaleRank = StringExtensions.ToRankOrNA(book.amazonsalesrank);
		page.AmazonLowPrice = StringExtensions.ToUsdOrNA(book.amazonlowestprice);
		page.SetImageUrl(book.image);
	}

	private void ShowError(Exception e)
	{
		Log.Error(e);
	}

	private async Task<bool> LoadDataAsync(ISBN13 isbn, SellResultPage page)
	{
		SellDto sell = null;
		// Polls up to 10 times, 3 seconds apart, keeping the response with the most vendors
		// fetched and stopping once fetched equals expected. Example: fetched 12, 25, then 20 of
		// 30 keeps the 25 response. Failed calls are logged and the loop goes on, so sell stays
		// null only if every call failed.
		for (int i = 0; i < 10; i++)
		{
			if (i > 0)
			{
				await Task.Delay(3000);
			}
			try
			{
				SellDto response = await _braleNiaApiService.GetSellPricesAsync(isbn, true);
				// Progress follows each response, even one with fewer vendors fetched than the
				// best kept so far.
				page.Progress.Report((response.fetched, response.expected));
				if (sell == null)
				{
					sell = response;
				}
				if (sell.fetched < response.fetched)
				{
					sell = response;
				}
				if (sell.fetched == sell.expected)
				{
					break;
				}
			}
			catch (Exception e)
			{
				Log.Error(e);
			}
		}
		// Runs even when sell is null, so the page's list is emptied.
		SetBooksForSell(page, sell);
		bool result = false;
		if (sell != null)
		{
			SetupPageByBook(_page, sell.book);
			// Matches the rule used in SetBooksForSell: the page has offers only if some listed
			// price (with a price text and no dash) is above zero.
			result = sell.prices.Any((SellPriceDto it) => it.price != null && !it.price.Contains("-") && it.priceValue > 0f);
		}
		if (result)
		{
			_braleniaAnalytics.OffersHasOffers();
		}
		else
		{
			_braleniaAnalytics.OffersNoOffers();
		}
		return result;
	}

	private static void SetBooksForSell(SellResultPage page, SellDto? sell)
	{
		List<(VendorDto, string, SellPriceDto)> list = new List<(VendorDto, string, SellPriceDto)>();
		if (sell == null)
		{
			page.SetSellItems(list);
			return;
		}
		// Lists entries whose price text has no dash, labelling only values above zero. If none is
		// above zero the list is cleared. Example: "0", "-", "12.5" lists the first with a null
		// label and the third with a USD label.
		bool hasPayingOffer = false;
		foreach (SellPriceDto item in sell.prices)
		{
			if (item.price != null && !item.price.Contains("-"))
			{
				float priceValue = item.priceValue;
				bool isPaying = priceValue > 0f;
				string priceLabel = ((priceValue > 0f) ? priceValue.ToUsd() : null);
				list.Add((item.vendor, priceLabel, item));
				if (isPaying)
				{
					hasPayingOffer = true;
				}
			}
		}
		if (!hasPayingOffer)
		{
			list.Clear();
		}
		page.SetSellItems(list);
	}

	/// <summary>
	/// Errors are logged and leave the button as it was.
	/// </summary>
	private async Task UpdateAddToBookshelfAsync(SellResultPage page, ISBN13 isbn13)
	{
		try
		{
			if (await _bookshelfModelController.ContainsAsync(isbn13))
			{
				page.ShowRemoveFromBookshelf();
			}
			else
			{
				page.ShowAddToBookshelf();
			}
		}
		catch (Exception exception)
		{
			ShowError(exception);
		}
	}
}
