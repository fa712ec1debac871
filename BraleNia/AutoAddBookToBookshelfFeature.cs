/*
 * Handles one scanned ISBN on the home page: when auto-add and sell mode are both on, it checks
 * the book's sell prices and adds the book to the bookshelf if any offer is above zero. Reset must
 * be called first, because TryAdd reads the page it stores. TryAdd returns false only when the
 * page has either mode switched off; any other outcome returns true and reports it with a page
 * message. A per-ISBN history of the last outcome ("new" or "skip") and its time mutes repeat
 * scans for four seconds. A history entry also lets a later "skip" be shown again without fetching
 * prices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Widgets.Core;
using Utils;

namespace BraleNia;

internal class AutoAddBookToBookshelfFeature(
  BookPriceProvider bookPriceProvider,
  IBookshelfModelController bookshelfModelController,
  SettingsController settingsController,
  BraleniaAnalytics braleniaAnalytics,
  RateAppController rateAppController)
{
  private readonly BookPriceProvider _bookPriceProvider = bookPriceProvider;
  private readonly IBookshelfModelController _bookshelfModelController = bookshelfModelController;
  private readonly BraleniaAnalytics _braleniaAnalytics = braleniaAnalytics;
  private readonly RateAppController _rateAppController = rateAppController;
  private readonly SettingsController _settingsController = settingsController;
  private HomePage _page;
  /// <summary>
  /// Keyed by ISBN, holding the UTC time of the last add or skip and which it was. Entries are
  /// overwritten but never removed.
  /// </summary>
  private readonly Dictionary<ISBN13, (DateTimeOffset, string)> _history = new();

  internal void Reset(HomePage page) { _page = page; }

  public async Task<bool> TryAdd(ISBN13 isbn)
  {
    if (!_page.AutoAddToBookshelf)
      return false;
    if (!_page.IsSell)
      return false;
    if (_history.TryGetValue(isbn, out var lastScan))
    {
      DateTimeOffset lastTime = lastScan.Item1;
      string lastResult = lastScan.Item2;
      // Example: an outcome recorded at 10:00:00 makes every scan of that ISBN until 10:00:04
      // return true silently. A failed price lookup records nothing, so it is not muted.
      if (lastTime.AddSeconds(4.0) > DateTimeOffset.UtcNow)
        return true;
      // An older "skip" repeats its message without a new price lookup. An older "new" falls
      // through, and ContainsAsync then normally reports it as already added.
      if (lastResult == "skip")
      {
        _page.ShowMessage("Not currently buying", false);
        return true;
      }
    }
    if ((await _bookshelfModelController.ContainsAsync(isbn)))
    {
      _page.ShowMessage("Already added to Bookshelf", true);
      return true;
    }
    using (_page.LoadingUsing())
    {
      SellDto sellPrices;
      try
      {
        sellPrices = await _bookPriceProvider.GetCachedSellPricesAsync(isbn);
        // A null result is sent to the same catch as a thrown failure, so both show the connection
        // message.
        if (sellPrices == null)
          throw new WebException();
      }
      catch (Exception)
      {
        _page.ShowMessage("No internet connection", false);
        return true;
      }
      // A single price above zero counts as an offer. An empty price list or all-zero prices lead
      // to "skip".
      if ((sellPrices.prices.Any(it => it.priceValue > 0.0f)))
      {
        _braleniaAnalytics.OffersAddBookshelf();
        await _bookshelfModelController.AddAsync(isbn);
        _page.ShowMessage("Added to Bookshelf", true);
        _history[isbn] = (DateTimeOffset.UtcNow, "new");
        _rateAppController.IncrementSuccessScan();
      }
      else
      {
        _page.ShowMessage("Not currently buying", false);
        _history[isbn] = (DateTimeOffset.UtcNow, "skip");
      }
    }
    return true;
  }
}
