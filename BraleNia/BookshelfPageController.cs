/*
 * Shows the user's bookshelf page: it opens the page, fills it with one entry per stored ISBN-13
 * and handles the page's commands. RunAsync must run first, because it stores the storyboard state
 * and sell callback that the handlers use and creates the page every handler uses. Each rebuild
 * reads the ISBNs from the bookshelf model, refreshes data through the price provider, builds view
 * models, sorts them by the saved sort order and hands the list to the page. Sorting, removal and
 * clearing each persist or apply their change and then rebuild from cached prices.
 */
using System.Reactive.Linq;

namespace BraleNia;

class BookshelfPageController(
	IPageActivator pageActivator,
	Services.IExternalAppService externalAppService,
	SettingsController settingsController,
	Services.IToastService toastService,
	BraleNiaApiService apiService,
	BookPriceProvider bookPriceProvider,
	IBookshelfModelController bookshelfModel,
	BraleniaAnalytics braleniaAnalytics,
	ActiveUserController activeUserController,
	Services.ICopyPasteService copyPasteService) :
	IOnSortingChanged,
	IOnClosePage,
	IOnBookshelfPage
{
	static readonly Logger Log = BraleNiaLoggerBuilder.Get();

	readonly IPageActivator _pageActivator = pageActivator;
	readonly Services.IExternalAppService _externalAppService = externalAppService;
	readonly SettingsController _settingsController = settingsController;
	readonly Services.IToastService _toastService = toastService;
	readonly BraleNiaApiService _apiService = apiService;
	readonly BookPriceProvider _bookPriceProvider = bookPriceProvider;
	readonly IBookshelfModelController _bookshelfModel = bookshelfModel;
	readonly BraleniaAnalytics _braleniaAnalytics = braleniaAnalytics;
	readonly ActiveUserController _activeUserController = activeUserController;
	readonly Services.ICopyPasteService _copyPasteService = copyPasteService;

	BookshelfPage? _page;

	MainStoryboardTemplate.BookshelfPageState _state = null!;
	Action<ISBN13>? _openSell;

	public async Task RunAsync(MainStoryboardTemplate.BookshelfPageState state, Action<ISBN13> openSell)
	{
		_state = state;
		_openSell = openSell;

		_braleniaAnalytics.BookshelfOpen();

		// The page is kept in a field so that the interface handlers below can use it after this
		// method returns.
		var page = _page = _pageActivator.ActivateBookshelfPage();

		page.SetEmail(_settingsController.BookshelfEmail);
		page.ShowNoLoginAlert = !_activeUserController.HasToken;
		page.SortOrder = _settingsController.SortOrder;
		// This controller receives the page's commands; the bookshelf footer entry gets no
		// callback, while the other footer entries end the storyboard state.
		page.Interaction.Reset(this, new OnFooterHandler(
			bookshelf: null,
			contact: _state.CompleteWithOpenContact,
			faq: _state.CompleteWithOpenFaq,
			user: _state.CompleteWithOpenUser
		));

		using (page.LoadingUsing("Updating your Bookshelf…"))
		{
			// Pauses 20 ms after the loading indicator appears and before the price update starts.
			await Task.Delay(20);

			await UpdateBooksAsync(UpdateStrategy.ActualPrice);
		}
	}

	async Task UpdateBooksAsync(UpdateStrategy strategy) => await UpdateBooksAsync(strategy, CancellationToken.None);

	/// <summary>
	/// Any failure not caught per book, including in fetching or sorting, ends up as a toast with
	/// the second part of the extracted message, and the page keeps its previous list.
	/// </summary>
	async Task UpdateBooksAsync(UpdateStrategy strategy, CancellationToken token)
	{
		try
		{
			List<BookshelfItemViewModel> items = new();

			var isbn13s = await _bookshelfModel.GetAllAsync();

			isbn13s.EnsureNoDuplicates();

			// Only ActualPrice refreshes best sell offers, reporting progress to the page; the
			// other strategies refresh descriptions only, so CachedPrice reads whatever offers the
			// provider already holds.
			if (strategy == UpdateStrategy.ActualPrice)
			{
				await _bookPriceProvider.TouchBestSellOffersAsync(isbn13s, _page!.Progress);
			}
			else
			{
				await _bookPriceProvider.TouchBookDescriptionsAsync(isbn13s);
			}

			if (token.IsCancellationRequested) return;

			foreach (var isbn13 in isbn13s)
			{
				BookshelfItemViewModel? item = null;

				// An exception while reading one book is logged and leaves that book with the bare
				// ISBN entry, so one bad book does not stop the rest.
				try
				{
					if (_bookPriceProvider.TryGetBestSellOffer(isbn13, out var sellOfferInfo))
					{
						item = new(sellOfferInfo);
					}

					if (item == null && _bookPriceProvider.TryGetBookDescription(isbn13, out var bookDto))
					{
						item = new(bookDto);
					}
				}
				catch (Exception error)
				{
					Log.Error(error);
				}

				if (token.IsCancellationRequested) return;

				// A book with neither an offer nor a description still appears, built from its
				// ISBN alone.
				if (item == null)
				{
					item = new(isbn13);
				}

				items.Add(item);
			}

			if (token.IsCancellationRequested) return;

			// Sort orders without a case here keep the model's order.
			switch (_settingsController.SortOrder)
			{
				case BookshelfSortOrder.Date:
					{
						// Date reverses the order returned by the model.
						items.Reverse();
						break;
					}
				case BookshelfSortOrder.Price:
					{
						items = items.OrderByDescending(it => it.Price).ToList();
						break;
					}
				case BookshelfSortOrder.Vendor:
					{
						// Groups by top vendor, orders groups by total price, then prices within
						// each group, both descending; with A at 10 and 5 (sum 15) and B at 12,
						// the result is A 10, A 5, B 12.
						items = items.GroupBy(it => it.TopVendor)
							.OrderByDescending(g => g.Sum(it => it.Price))
							.SelectMany(g => g.OrderByDescending(it => it.Price))
							.ToList();
						break;
					}
			}

			_page!.SetBooks(items);
		}
		catch (Exception error)
		{
			var errorMessage = error.ExtractMessage().Item2;
			_toastService.Show(errorMessage);
		}
	}

	/// <summary>
	/// ActualPrice fetches offers; OnlyDesc and CachedPrice take the same path and fetch only
	/// descriptions.
	/// </summary>
	enum UpdateStrategy
	{
		OnlyDesc,
		CachedPrice,
		ActualPrice,
	}

	#region IOnBookshelfPage

	async void IOnBookshelfPage.EmailList(string email)
	{
		_braleniaAnalytics.BookshelfSendEmail();

		// The checks run in order: empty shelf, then empty email, then malformed email; the email
		// is saved only after a successful send.
		var isbn13s = await _bookshelfModel.GetAllAsync();

		if (isbn13s.Count == 0)
		{
			_toastService.Show("Your shelf is empty");
		}
		else if (email.IsEmpty())
		{
			_toastService.Show("Your email is empty");
		}
		else if (!email.IsEmail())
		{
			_toastService.Show("Your email is incorrect");
		}
		else
		{
			try
			{
				await _apiService.EmailBookshelf(email, isbn13s.Select(it => it.Value));
				_toastService.Show("Message Sent");
				_settingsController.BookshelfEmail = email;
			}
			catch (Exception error)
			{
				var errorMessage = error.ExtractMessage().Item2;
				_toastService.Show(errorMessage);
			}
		}
	}

	async void IOnSortingChanged.PriceHighValueFirst()
	{
		// Each sort handler updates the page and the saved setting before rebuilding, and shows no
		// loading indicator.
		_page!.SortOrder = BookshelfSortOrder.Price;
		_settingsController.SortOrder = BookshelfSortOrder.Price;
		await UpdateBooksAsync(UpdateStrategy.CachedPrice);
	}

	async void IOnSortingChanged.VendorMaxBuybackFirst()
	{
		_page!.SortOrder = BookshelfSortOrder.Vendor;
		_settingsController.SortOrder = BookshelfSortOrder.Vendor;
		await UpdateBooksAsync(UpdateStrategy.CachedPrice);
	}

	async void IOnSortingChanged.DateNewBookFirst()
	{
		_page!.SortOrder = BookshelfSortOrder.Date;
		_settingsController.SortOrder = BookshelfSortOrder.Date;
		await UpdateBooksAsync(UpdateStrategy.CachedPrice);
	}

	void IOnClosePage.Close()
	{
		_state.CompleteWithClose();
	}

	async void IOnBookshelfPage.RemoveBook(ISBN13 isbn13)
	{
		// The loading indicator covers both the removal and the rebuild that follows.
		using (_page!.LoadingUsing())
		{
			_braleniaAnalytics.BookshelfRemoveBook();
			await _bookshelfModel.RemoveAsync(isbn13);
			await UpdateBooksAsync(UpdateStrategy.CachedPrice);
		}
	}

	async void IOnBookshelfPage.ClearList()
	{
		using (_page!.LoadingUsing())
		{
			_braleniaAnalytics.BookshelfClearList();
			await _bookshelfModel.RemoveAllAsync();
			await UpdateBooksAsync(UpdateStrategy.CachedPrice);
		}
	}

	void IOnBookshelfPage.CopyText(string text)
	{
		_copyPasteService.Text = text;
		_toastService.Show("Copied");
	}

	void IOnBookshelfPage.OpenEmailList()
	{
		_braleniaAnalytics.BookshelfEnterEmail();
	}

	void IOnBookshelfPage.OpenYoutube()
	{
		_externalAppService.OpenBrowser("https://youtu.be/qR2kdsUY1R4?si=1kkVec-_-TvjWWZG&t=22");
	}

	/// <summary>
	/// Calls the callback stored by RunAsync.
	/// </summary>
	void IOnBookshelfPage.SellBook(ISBN13 isbn13) => _openSell!(isbn13);

	#endregion
}
