/*
 * Drives the home page: it activates the page, restores mode, auto-add and input focus, then loops
 * awaiting actions until the page is inactive or an action navigates away. Text and scan actions
 * start a lookup that either auto-adds the book to the bookshelf or opens the sell or buy page
 * through the callbacks given to RunAsync. Mode and checkbox toggles are saved to settings, and
 * mode toggles are also sent to analytics. The camera permission subscription lives only as long
 * as the loop. Lookups run as async void, so the loop keeps taking actions while one is in flight.
 */
using System;
using System.Threading.Tasks;
using Utils;

namespace BraleNia;

class HomePageController
{
    /// <summary>
    /// Static so the focus state outlives this controller; it is saved on each text or scan action
    /// and restored by the next RunAsync.
    /// </summary>
    public static bool IsInputFocusedSaved { get; private set; }
    
    private readonly CameraPermissionController  _cameraPermissionController;
    private readonly BookPriceProvider _bookPriceProvider;
    private readonly BraleniaAnalytics _braleniaAnalytics;
    private readonly SettingsController _settingsController;
    private readonly RateAppController _rateAppController;
    private readonly IPageActivator _pageActivator;
    private readonly AutoAddBookToBookshelfFeature _autoAddFeature;

    private HomePage _page;

    public HomePageController(
        IPageActivator pageActivator,
        CameraPermissionController cameraPermissionController,
        BookPriceProvider bookPriceProvider,
        BraleniaAnalytics braleniaAnalytics,
        IBookshelfModelController bookshelfModelController,
        SettingsController settingsController,
        RateAppController rateAppController
    )
    {
        _pageActivator = pageActivator;
        _cameraPermissionController = cameraPermissionController;
        _bookPriceProvider = bookPriceProvider;
        _braleniaAnalytics = braleniaAnalytics;
        _settingsController = settingsController;
        _rateAppController = rateAppController;
        _autoAddFeature = new AutoAddBookToBookshelfFeature(
            bookPriceProvider,
            bookshelfModelController,
            _settingsController,
            _braleniaAnalytics,
            _rateAppController
        );
    }
    
    internal async  Task RunAsync(Action close, Action openBookshelf, Action openFaq, Action openContact, Action openLogin, Action<ISBN13> openSell, Action<ISBN13> openBuy)
    {
        _page = _pageActivator.ActivateHomePage2();
        // The auto-add feature gets the newly activated page before any lookup can run.
        _autoAddFeature.Reset(_page);
        _page.ISBN = "";
        _page.IsSell = _settingsController.HomePageIsSellMode;
        _page.AutoAddToBookshelf = _settingsController.HomePageAutoAdding;
        
        _page.IsInputFocused = false;
        _page.IsInputFocused = IsInputFocusedSaved;
        // The camera starts whenever permission is reported allowed; the finally block disposes
        // this subscription on every exit from the loop.
        var permissionSubscription = _cameraPermissionController.SubscribeForAllowed(() => _page.ActivateCamera());

        try
        {
            _page.LockUI();

            while (_page.IsActive)
            {
                var action = await _page.GetActionAsync2();

                // A null action matches no case, so the loop just checks IsActive and waits again.
                switch (action?.Code)
                {
                    case HomePageAction.Codes.TextISBN:
                        IsInputFocusedSaved = _page.IsInputFocused;
                        OnTextChanged(openSell, openBuy);
                        break;
                    case HomePageAction.Codes.ScanISBN:
                        IsInputFocusedSaved = _page.IsInputFocused;
                        OnScanIsbn(action.Isbn!, openSell, openBuy);
                        break;
                    case HomePageAction.Codes.HardwareBack:
                        // Returning leaves the loop; the finally block still disposes the
                        // permission subscription.
                        close();
                        return;
                    case HomePageAction.Codes.Footer:
                        // Only a footer code that TryMatch handles ends the loop; any other code
                        // leaves the page running.
                        if (FooterActionUtils.TryMatch(action.FooterCode, openBookshelf, openFaq, openContact, openLogin)) return;
                        break;
                    case HomePageAction.Codes.ToggleAutoAdding:
                        _settingsController.HomePageAutoAdding = _page.AutoAddToBookshelf;
                        break;
                    case HomePageAction.Codes.ToggleBuy:
                        _page.IsSell = false;
                        _settingsController.HomePageIsSellMode = false;
                        _braleniaAnalytics.HomeToggleBuy();
                        break;
                    case HomePageAction.Codes.ToggleSell:
                        _page.IsSell = true;
                        _settingsController.HomePageIsSellMode = true;
                        _braleniaAnalytics.HomeToggleSell();
                        break;
                    case HomePageAction.Codes.RequestCamera:
                        // Runs the permission check; if it reports allowed, the subscription above
                        // activates the camera.
                        _cameraPermissionController.CheckCameraPermission(true);
                        break;
                }
            }
        }
        finally
        {
            permissionSubscription.Dispose();
        }
    }

    private void OnScanIsbn(ISBN13 isbn, Action<ISBN13> openSell, Action<ISBN13> openBuy)
    {
        _braleniaAnalytics.HomeSearchByScan();
        _page.IsIsbnValid = true;
        LoadISBN(isbn, openSell, openBuy);
    }

    /// <summary>
    /// Async void: runs on its own after each TextISBN, so calls for quickly typed characters can
    /// overlap.
    /// </summary>
    async void OnTextChanged(Action<ISBN13> openSell, Action<ISBN13> openBuy)
    {
        // When sanitizing changes the text, it is written back after a 1 ms delay; that write
        // raises TextISBN again, so OnTextChanged runs once more on the new text.
        var isbnText = _page.ISBN.SanitizeIsbn();
        if (isbnText != _page.ISBN)
        {
            await Task.Delay(1);
            _page.ISBN = isbnText;
        }
        _page.IsIsbnValid = isbnText.IsISBN();

        // A 10-character entry waits 2000 ms if IsCanBeIsbn13 accepts it, else 1000 ms, and is
        // looked up only if the field still holds the same text, so typing on toward 13 characters
        // drops the 10-character lookup.
        if (isbnText.Length == 10)
        {
            await Task.Delay(isbnText.IsCanBeIsbn13() ? 2000 : 1000);
            if (isbnText == _page.ISBN)
            {
                if (ISBN13.TryParseAny(isbnText, out var isbn))
                {
                    _braleniaAnalytics.HomeSearchByText();
                    LoadISBN(isbn, openSell, openBuy);
                }
                else
                {
                    _page.ShowMessage("Invalid ISBN.");
                }
            }
        } 
        else if (isbnText.Length == 13)
        {
            if (ISBN13.TryParseAny(isbnText, out var isbn))
            {
                _braleniaAnalytics.HomeSearchByText();
                LoadISBN(isbn, openSell, openBuy);
            }
            else
            {
                _page.ShowMessage("Invalid ISBN.");
            }
        }
        else if (isbnText.Length > 13)
        {
            _page.ShowMessage("Invalid ISBN.");
        }
    }
    
    /// <summary>
    /// Async void: first lets the auto-add feature take the ISBN; only when it does not is the sell
    /// or buy page opened inside a loading scope. Errors never reach the loop: a bookshelf limit
    /// shows the popup, and any other exception shows its extracted description.
    /// </summary>
    async void LoadISBN(ISBN13 isbn, Action<ISBN13> openSell, Action<ISBN13> openBuy)
    {
        try
        {
            var handled = await _autoAddFeature.TryAdd(isbn);
            if (handled)
            {
                _braleniaAnalytics.Track("ak_auto_adding_true");
            }
            else
            {
                _braleniaAnalytics.Track("ak_auto_adding_false");
                using (_page.LoadingUsing())
                {
                    await Task.Delay(50);
                    // The mode is read when the lookup runs, so a toggle made after the scan still
                    // decides which page opens.
                    if (_page.IsSell)
                    {
                        _rateAppController.TryIncrementSellScan(isbn);
                        openSell(isbn);
                    }
                    else
                    {
                        _rateAppController.TryIncrementBuyScan(isbn);
                        openBuy(isbn);
                    }
                }
            }
        }
        catch (BookshelfLimitReachedException)
        {
            _page.ShowBookshelfLimitReachedPopup();
        }
        catch (Exception e)
        {
            var message = ErrorUtils.ExtractMessage(e);
            _page.ShowMultilineMessage(message.Description);
        }
    }
}
