/*
 * Keeps a cached list of watchlist ISBNs fetched from the remote API, loaded by one shared
 * initialization task that starts in the constructor. GetAllAsync awaits that task and hands out
 * copies of the list. AddAsync and RemoveAsync change the server first and then drop the task, so
 * the next GetAllAsync reloads everything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Utils;
using Widgets.Core;
using Widgets.Ext;

namespace BraleNia;

internal class RemoteBookshelfBackend : IBookshelfBackend {
    private readonly BraleNiaApiService _braleNiaApiService;
    private readonly BraleniaApiToken _token;
    /// <summary>
    /// Null means the cache must be rebuilt, and GetAllAsync then starts a fresh InitializeAsync
    /// while holding _lock.
    /// </summary>
    private Task? _initializationTask;
    public BraleniaApiToken Token => _token;

    private readonly object _lock = new();
    private readonly List<ISBN13> _list = new();

    public RemoteBookshelfBackend(BraleNiaApiService braleNiaApiService, BraleniaApiToken token) {
        _braleNiaApiService = braleNiaApiService;
        _token = token;
        _initializationTask = InitializeAsync();
    }

    private async Task InitializeAsync() {
        try {
            var all = new List<WatchlistListApiDto.ItemDto>();

            var page = 1;
            // Fetches pages from 1 until a page is empty or the gathered count equals the reported
            // total. If the server returned 45 entries in pages of 20, it would stop after the
            // third page, once the count reaches 45.
            while (true) {
                var res = await _braleNiaApiService.WatchlistGetAllFull(page, _token);
                if (res.List == null || res.List.Count == 0) {
                    break;
                }
                all.AddRange(res.List);
                if (res.Total == all.Count) {
                    break;
                }
                page++;
            }

            // Invert order to show the book you recently added first
            all.Reverse();

            // Entries keep the reversed order. Only "sell" entries with a parsable ISBN enter the
            // list, and a repeated ISBN keeps its first position after the reversal.
            lock (_list) {
                _list.Clear();
                var uniqueness = new HashSet<ISBN13>();
                foreach (var x in all) {
                    if (x.Type != "sell" || !ISBN13.TryParseAny(x.Isbn13, out var isbn13) || !uniqueness.Add(isbn13)) {
                        continue;
                    }

                    _list.Add(isbn13);
                }
            }
        }
        catch (Exception) {
            lock (_list) {
                _initializationTask = null;
            }
        }
    }

    public async Task<IReadOnlyList<ISBN13>> GetAllAsync() {
        Task initializationTask;
        lock (_lock) {
            if (_initializationTask == null) {
                _initializationTask = InitializeAsync();
            }
            initializationTask = _initializationTask;
        }

        await initializationTask;

        lock (_list) {
            // Returns a copy, so callers are not affected when a later reload clears and refills
            // _list.
            return _list.ToList();
        }
    }
    
    public async Task AddAsync(ISBN13 isbn13) {
        await _braleNiaApiService.WatchlistAdd(isbn13, _token);

        lock (_lock) {
            // Enforce reload, once the server has the new entry
            _initializationTask = null;
        }
    }

    /// <summary>
    /// Walks the server pages from 1 and deletes, by id, only the first entry whose parsed ISBN
    /// equals the argument, whatever its type. If no page holds a match, the loop ends at the first
    /// empty page, nothing is deleted and the cache is left as it was.
    /// </summary>
    public async Task RemoveAsync(ISBN13 isbn13) {
        var page = 1;
        while (true) {
            var res = await _braleNiaApiService.WatchlistGetAllFull(page, _token);
            if (res.List == null || res.List.Count == 0) {
                break;
            }
            
            foreach (var x in res.List) {
                // Parses the API string as the list does, so an entry stored in another ISBN form
                // is matched too.
                if (!ISBN13.TryParseAny(x.Isbn13, out var entryIsbn13) || entryIsbn13 != isbn13) {
                    continue;
                }
                
                await _braleNiaApiService.WatchlistRemoveById(x.Id, _token);

                lock (_lock) {
                    // Enforce reload, once the server has dropped the entry
                    _initializationTask = null;
                }
                return;
            }
            
            page++;
        }
    }
}
