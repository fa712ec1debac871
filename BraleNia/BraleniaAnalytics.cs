/*
 * Turns app interactions into named events sent to an analytics service, and most methods send one
 * fixed event name. TrackBooksCount sends Fibonacci milestone events under a lock and remembers
 * the highest count handled, so each milestone goes out once. TrackUrl builds an event name from a
 * URL's host, path and sorted query keys. Sanitize cleans each of those parts into letters and
 * digits joined by underscores.
 */
using System.Text;
using Services;

namespace BraleNia;

public class BraleniaAnalytics
{
    private readonly IAnalyticsService _analyticsService;
    /// <summary>
    /// The list starts without the second 1, so the sums that follow are 3, 5, 8 and so on; it
    /// grows only as larger counts arrive.
    /// </summary>
    private readonly List<int> _fibonacci = [0, 1, 2];
    /// <summary>
    /// Starts at -1 so that a first call with count 0 still sends milestone 0.
    /// </summary>
    private int _maxTrackedCount = -1;

    public BraleniaAnalytics(IAnalyticsService analyticsService) => _analyticsService = analyticsService;

    public void Track(string eventName) => _analyticsService.Track(eventName);
    public void AppOpen() => _analyticsService.Track("app_open");

    internal void HomeToggleSell() => _analyticsService.Track("sell_tab_main_screen");

    internal void HomeToggleBuy() => _analyticsService.Track("buy_rent_tab_main_screen");

    internal void HomeSearchByText() => _analyticsService.Track("search_by_isbn_manual_entry");

    internal void HomeSearchByScan() => _analyticsService.Track("search_with_scanner");

    internal void OffersOpen() => _analyticsService.Track("bookpage_view");

    internal void OffersHasOffers() => _analyticsService.Track("bookpage_view_has_offers");

    internal void OffersNoOffers() => _analyticsService.Track("bookpage_view_no_offers");

    internal void OffersAddBookshelf() => _analyticsService.Track("add_to_bookshelf");

    internal void OffersSell() => _analyticsService.Track("sell_conversion_button");

    internal void OffersBuy() => _analyticsService.Track("buy_conversion_button");

    internal void OffersRent() => _analyticsService.Track("rent_conversion_button");

    internal void OffersToggleBuy() => _analyticsService.Track("buy_tab_on_buy_rent_bookpage");

    internal void OffersToggleRent() => _analyticsService.Track("rent_tab_on_buy_rent_bookpage");

    internal void OffersNewScan() => _analyticsService.Track("scan_barcode_link_on_bookpage");

    internal void BookshelfOpen() => _analyticsService.Track("my_bookshelf_burger_link");

    internal void BookshelfEnterEmail() => _analyticsService.Track("bookshelf_email_list");

    internal void BookshelfSendEmail() => _analyticsService.Track("bookshelf_email_list_send");

    internal void BookshelfClearList() => _analyticsService.Track("bookshelf_clear_list");

    internal void BookshelfRemoveBook() => _analyticsService.Track("bookshelf_delete_book");

    internal void ProAccountOpen() => _analyticsService.Track("pro_account_burger_link_click");

    /// <summary>
    /// Sends one milestone event per Fibonacci number reached, each at most once. count=4 first tracks
    /// 0,1,2,3. A later count=6 tracks only 5, and counts at or below the highest seen send nothing.
    /// </summary>
    public void TrackBooksCount(int count)
    {
        // Fast path without the lock; it is checked again inside the lock because another thread
        // may have raised the value meanwhile.
        if (_maxTrackedCount >= count) return;

        lock (_fibonacci)
        {
            if (_maxTrackedCount >= count) return;

            while (_fibonacci[^1] <= count) _fibonacci.Add(_fibonacci[^1] + _fibonacci[^2]);

            // The while loop leaves a last entry greater than count, so every milestone up to
            // count is present. For count=6 the list is 0,1,2,3,5,8 and this loop stops at 8.
            for (int i = 0; i < _fibonacci.Count && _fibonacci[i] <= count; ++i)
            {
                int milestone = _fibonacci[i];
                // Skips milestones that earlier calls already sent.
                if (milestone <= _maxTrackedCount) continue;

                _maxTrackedCount = milestone;
                _analyticsService.Track($"ak_book_count_{milestone}");
            }

            // Records count itself rather than the last milestone, so lower or equal counts return
            // early.
            _maxTrackedCount = count;
        }
    }

    internal void TrackUrl(string url)
    {
        if (string.IsNullOrEmpty(url)) return;

        // Only an absolute URL has a host to track.
        if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri)) return;

        StringBuilder stringBuilder = new("ak_url");
        Appender(uri.Host);
        Appender(uri.AbsolutePath);

        // Only keys are kept and values are dropped. Sorting makes the name independent of
        // parameter order. An empty query yields one empty key, which Appender ignores.
        foreach (string key in (uri.Query ?? "").TrimStart('?').Split('&').Select(it => it.Split('=')[0])
                     .Order()) Appender(key);

        _analyticsService.Track($"{stringBuilder}");
        return;

        void Appender(string s)
        {
            string part = Sanitize(s);
            // Skips parts with no letters or digits, such as a bare "/" path, so no doubled
            // underscores appear.
            if (string.IsNullOrEmpty(part)) return;
            stringBuilder.Append('_');
            stringBuilder.Append(part);
        }
    }
    
    /// <summary>
    /// Keeps letters and digits and turns each run of other characters between them into one
    /// underscore. Runs at the start or end are dropped, so "/a--b/" becomes "a_b".
    /// </summary>
    private static string Sanitize(string text)
    {
        StringBuilder stringBuilder = new();
        bool acceptUnderscore = false;
        
        foreach (char ch in text)
        {
            if (char.IsLetterOrDigit(ch))
            {
                if (acceptUnderscore)
                {
                    acceptUnderscore = false;
                    stringBuilder.Append('_');
                }
                stringBuilder.Append(ch);
                continue;
            }
            
            // An underscore is owed only once something has been written, so leading separators
            // vanish; a trailing one is never flushed.
            acceptUnderscore = stringBuilder.Length > 0;
        }

        return $"{stringBuilder}";
    }
}
