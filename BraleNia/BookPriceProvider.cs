/*
 * Keeps per-ISBN caches of sell prices, buy prices, book descriptions and best sell offers on top
 * of the API service. Price lookups answer from memory while an entry is under five minutes old
 * and complete (fetched equals expected). Otherwise they refetch through a retry loop and store
 * the result. Descriptions are also saved as JSON in storage under "BookDesc.{isbn}" and reloaded
 * from there on a memory miss. Because the constructor subscribes to the service's DataReceived
 * event, sell, buy and watchlist answers reported there also refresh descriptions and best offers.
 */
using System.Net;
using System.Text.Json.Nodes;

namespace BraleNia;

public class BookPriceProvider
{
    private static readonly Services.Logger Log = BraleNiaLoggerBuilder.Get();
    private static readonly TimeSpan TimeLimit = TimeSpan.FromMinutes(5);

    private readonly BraleNiaApiService _braleNiaApiService;
    private readonly Services.IStorage _storage;

    /// <summary>
    /// Asks the provider for a mapper on every access instead of holding one.
    /// </summary>
    private Services.IDataMapper _mapper => this._braleNiaApiService.DataMapperProvider.GetMapper();

    /// <summary>
    /// Sell and buy entries carry their own expiry time; description and best-offer entries have
    /// none.
    /// </summary>
    private readonly Dictionary<Utils.ISBN13, BookSellPriceInfo> _sellCache = new();
    private readonly Dictionary<Utils.ISBN13, BookBuyPriceInfo> _buyCache = new();
    private readonly Dictionary<Utils.ISBN13, BookDto> _descriptionCache = new();
    private readonly Dictionary<Utils.ISBN13, BestSellOfferInfo> _bestSellOfferCache = new();

    public BookPriceProvider(BraleNiaApiService apiService, Services.IStorage storage)
    {
        this._braleNiaApiService = apiService;
        this._storage = storage;

        // OnDataReceived can then refresh descriptions and best offers from any answer the service
        // raises the event for, not only from this class's own fetches.
        this._braleNiaApiService.DataReceived += this.OnDataReceived;
    }

    private void OnDataReceived(string endpoint, object data)
    {
        Console.WriteLine($"=== OnDataReceived(): {data}");

        using var _ = ErrorUtils.LogTime($"{data}");

        // Dispatches on the payload's runtime type; the endpoint argument is not used.
        switch (data)
        {
            case SellDto dto:
            {
                // Answers whose book has no parsed ISBN are skipped, since every cache is keyed by
                // it.
                if (dto.book?.ParsedISBN != null)
                {
                    this.UpdateBookDesc(dto.book);

                    // The best offer is the highest positive price. Prices 0, 3.5 and 7.2 give
                    // 7.2. If no price is above zero, nothing is recorded and any earlier offer
                    // stays.
                    var best = dto.prices
                        .Where(it => it.priceValue > 0)
                        .OrderByDescending(it => it.priceValue)
                        .FirstOrDefault();

                    if (best != null)
                    {
                        this.UpdateBestOffer(dto.book, best.vendor.slug, best.priceValue);
                    }
                }

                break;
            }

            case BuyDto dto:
            {
                if (dto.book?.ParsedISBN != null)
                {
                    this.UpdateBookDesc(dto.book);
                }

                break;
            }

            case WatchlistListApiDto dto:
            {
                foreach (WatchlistListApiDto.ItemDto item in dto.List)
                {
                    if (item.Book != null)
                    {
                        this.UpdateBookDesc(item.Book);

                        if (item.BestOffer != null)
                        {
                            this.UpdateBestOffer(item.Book, item.BestOffer.Vendor.slug, item.BestOffer.Price);
                        }
                    }
                }

                break;
            }

            // These payloads carry no book data and are ignored without the unexpected-type
            // message.
            case TokenApiDto:
            case UserApiDto:
                break;

            default:
                Console.WriteLine($"=== OnDataReceived(): {data} - unexpected");
                break;
        }
    }

    /// <summary>
    /// Reads a JSON string from storage and maps it to T. A missing or empty string, a parse or
    /// mapping exception, or a failed map all return false with value set to default.
    /// </summary>
    private bool TryLoadValueByKey<T>(string key, out T value)
    {
        var json = this._storage.LoadString(key, null);
        if (!string.IsNullOrEmpty(json))
        {
            try
            {
                var node = JsonNode.Parse(json);
                if (this._mapper.TryMap(node, out value))
                {
                    return true;
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception);
            }
        }

        value = default(T);
        return false;
    }

    public bool TryGetBookDescription(Utils.ISBN13 isbn13, out BookDto description)
    {
        if (this._descriptionCache.TryGetValue(isbn13, out var dto))
        {
            description = dto;
            return true;
        }

        // A successful load from storage is copied into memory, so later lookups skip storage.
        if (this.TryLoadValueByKey($"BookDesc.{isbn13.Value}", out BookDto savedDto))
        {
            this._descriptionCache[isbn13] = savedDto;
            description = savedDto;
            return true;
        }

        description = null;
        return false;
    }

    public async Task<BookDto> GetBookDescriptionAsync(Utils.ISBN13 isbn13)
    {
        using var _ = ErrorUtils.LogTime($"{isbn13.Value}");

        if (this.TryGetBookDescription(isbn13, out var dto))
        {
            return dto;
        }

        // Goes straight to the service, bypassing the sell cache and UpdateBookDesc; the answer's
        // book is returned as is.
        var response = await this._braleNiaApiService.GetSellPricesAsync(isbn13, false);
        return response.book;
    }

    public async Task<SellDto> GetCachedSellPricesAsync(Utils.ISBN13 isbn13)
    {
        // Returns a cached answer whatever its age or completeness; only a miss goes through the
        // freshness-checked path.
        if (this._sellCache.TryGetValue(isbn13, out var sellInfo))
        {
            return sellInfo.Dto;
        }

        return await this.GetSellPricesAsync(isbn13);
    }

    private async Task<SellDto> TouchSellPricesAsync(Utils.ISBN13 isbn13)
    {
        var response = await this._braleNiaApiService.GetSellPricesAsync(isbn13, false);

        this.UpdateSellDto(isbn13, response);
        this.UpdateBookDesc(response.book);

        return response;
    }

    public async Task<SellDto> GetSellPricesAsync(Utils.ISBN13 isbn13)
    {
        // A partial answer forces a refetch even within the five-minute window.
        if (this._sellCache.TryGetValue(isbn13, out var sellInfo)
            && sellInfo.Expired > DateTimeOffset.UtcNow
            && sellInfo.Dto.fetched == sellInfo.Dto.expected)
        {
            return sellInfo.Dto;
        }

        // Each try overwrites the sell cache through TouchSellPricesAsync, so a partial final
        // answer is still stored.
        return await LoadingStrategy(
            () => this.TouchSellPricesAsync(isbn13),
            completeFunc: (it) => it.fetched == it.expected);
    }

    public async Task<BuyDto> GetBuyPricesAsync(Utils.ISBN13 isbn13)
    {
        if (this._buyCache.TryGetValue(isbn13, out var buyPriceInfo)
            && buyPriceInfo.Expired > DateTimeOffset.UtcNow
            && buyPriceInfo.Dto.fetched == buyPriceInfo.Dto.expected)
        {
            return buyPriceInfo.Dto;
        }

        return await LoadingStrategy(async () =>
        {
            var response = await this._braleNiaApiService.GetBuyPricesAsync(isbn13);
            this.UpdateBuyDto(isbn13, response);
            this.UpdateBookDesc(response.book);

            return response;
        }, completeFunc: (dto) => dto.fetched == dto.expected);
    }

    /// <summary>
    /// Calls loadFunc until completeFunc accepts the result or attempts run out. It returns the
    /// last successful result, which may be partial, or null if every call threw. Three attempts
    /// are allowed, and a TooManyRequests error refunds its attempt up to three times, so at most
    /// six calls are made. For example, three 429 errors followed by three incomplete answers give
    /// six calls.
    /// </summary>
    private static async Task<TDto> LoadingStrategy<TDto>(Func<Task<TDto>> loadFunc, Func<TDto, bool> completeFunc)
        where TDto : class
    {
        TDto dto = default;

        int errorsLimit = 3;
        int attemptsLeft = errorsLimit;

        while (attemptsLeft > 0)
        {
            attemptsLeft--;
            try
            {
                dto = await loadFunc();
                if (completeFunc(dto))
                {
                    break;
                }

                // Short pause before retrying a partial answer.
                await Task.Delay(500);
            }
            catch (BraleNiaApiException e)
            {
                // Other API errors skip this block, pause nothing and just use up an attempt.
                if (e.Response is { StatusCode: HttpStatusCode.TooManyRequests })
                {
                    Log.Debug("!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
                    Log.Debug("!!!!!!! TooManyRequests !!!!!!");
                    Log.Debug("!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");

                    if (errorsLimit > 0)
                    {
                        // do not decrement loop counter
                        attemptsLeft++;
                        errorsLimit--;
                    }

                    // No wait once no attempt is left, since the loop is about to end.
                    if (attemptsLeft > 0)
                    {
                        await Task.Delay(2000);
                    }
                }
            }
            catch (Exception)
            {
                // Any non-API exception also uses up an attempt, after a 500 ms pause, even on the
                // last try.
                await Task.Delay(500);
            }
        }

        return dto;
    }

    private void UpdateSellDto(Utils.ISBN13 isbn13, SellDto dto)
    {
        // Each store restarts the five-minute window, partial answers included. The completeness
        // check on read keeps partial entries from being served as fresh.
        this._sellCache[isbn13] = new BookSellPriceInfo(DateTimeOffset.UtcNow.Add(TimeLimit), dto);
    }

    private void UpdateBuyDto(Utils.ISBN13 isbn13, BuyDto dto)
    {
        this._buyCache[isbn13] = new BookBuyPriceInfo(DateTimeOffset.UtcNow.Add(TimeLimit), dto);
    }

    private void UpdateBestOffer(BookDto book, string vendor, float price)
    {
        // Replaces any earlier best offer for this ISBN; callers have already checked ParsedISBN.
        this._bestSellOfferCache[book.ParsedISBN] = new BestSellOfferInfo(book, vendor, price);
    }

    private BookDto UpdateBookDesc(BookDto book)
    {
        // An answer without a book has no description to keep.
        var isbn13 = book?.ParsedISBN;
        if (isbn13 == null)
            return book;

        // If the known description, from memory or storage, equals the new one by Equals2, the
        // known instance is returned and storage is not rewritten.
        if (this.TryGetBookDescription(isbn13, out var dtoFromCache) && dtoFromCache.Equals2(book))
        {
            return dtoFromCache;
        }

        this._descriptionCache[isbn13] = book;

        // Memory is updated first. The description is saved to storage only when the mapper can
        // turn it into JSON.
        if (this._mapper.TryMap(book, out System.Text.Json.Nodes.JsonNode node))
        {
            var json = node.ToJsonString();
            this._storage.SaveString($"BookDesc.{isbn13.Value}", json);
        }

        return book;
    }

    public bool TryGetBestSellOffer(Utils.ISBN13 isbn13, out BestSellOfferInfo offer)
    {
        return this._bestSellOfferCache.TryGetValue(isbn13, out offer);
    }

    /// <summary>
    /// Fetches sell prices only for ISBNs without a known best offer, relying on OnDataReceived to
    /// fill that cache, and reports (done, total) after each item.
    /// </summary>
    internal async Task TouchBestSellOffersAsync(IReadOnlyList<Utils.ISBN13> items, IProgress<(int, int)> progress)
    {
        int counter = 0;
        int total;

        async Task LoadItem(Utils.ISBN13 isbn)
        {
            if (!this.TryGetBestSellOffer(isbn, out _))
            {
                await this._braleNiaApiService.GetSellPricesAsync(isbn, false);
                // should be update in OnDataReceived
            }

            // Items finish concurrently, so the counter is incremented atomically. With 10 items,
            // the first to finish reports (1, 10). A fetch that throws never reaches this
            // increment.
            var done = Interlocked.Increment(ref counter);
            progress?.Report((done, total));

            await Task.Yield();
        }

        // Assigned before LoadItem is handed over, so every report carries the full count.
        total = items.Count;
        // Items go from last to first, with 20 passed to ForEachInParallel, and each failure is
        // logged with its ISBN.
        await TaskUtils.ForEachInParallel(items.Reverse(), 20, LoadItem,
            (it, ex) => Log.Debug($"{it.Value} | {ex}"));
    }

    internal async Task TouchBookDescriptionsAsync(IReadOnlyList<Utils.ISBN13> items)
    {
        // Fills descriptions from last ISBN to first; memory or storage hits make no request.
        await TaskUtils.ForEachInParallel(items.Reverse(), 20, this.GetBookDescriptionAsync,
            (it, ex) => Log.Debug($"{it.Value} | {ex}"));
    }
}
