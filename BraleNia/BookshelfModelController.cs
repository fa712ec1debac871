/*
 * Wraps a bookshelf backend and keeps BookCountValue equal to the number of ISBNs the backend last
 * returned through GetAllAsync. AddAsync and RemoveAsync call GetAllAsync again after their
 * backend change, so bindings see the new count. ContainsAsync reads the backend directly and
 * leaves the count alone.
 */
using Utils;
using Widgets.Core;

namespace BraleNia;

public class BookshelfModelController : IBookshelfModelController
{
    public BindableValue<int> BookCountValue => _bookCountValue;
    private readonly BindableValue<int> _bookCountValue = new(0);

    public BookshelfModelController(IBookshelfBackend backend)
    {
        _backend = backend;
        InitAsync();
    }

    private readonly IBookshelfBackend _backend;

    /// <summary>
    /// async void so the constructor can start the first load and publish the count without
    /// awaiting it; a backend failure is passed to Catch, as in AddAsync.
    /// </summary>
    private async void InitAsync()
    {
        try
        {
            await GetAllAsync();
        }
        catch (Exception ex)
        {
            ex.Catch();
        }
    }

    public async Task<IReadOnlyList<ISBN13>> GetAllAsync()
    {
        var isbns = await _backend.GetAllAsync();

        _bookCountValue.Value = isbns.Count;
        return isbns;
    }

    public async Task<bool> ContainsAsync(ISBN13 isbn13)
    {
        var allShelfBooks = await _backend.GetAllAsync();
        return allShelfBooks.Contains(isbn13);
    }

    public async Task AddAsync(ISBN13 isbn13)
    {
        // A backend failure is handed to Catch instead of being thrown, and the refresh below
        // still runs, so the count follows the backend whether or not the add worked.
        try
        {
            await _backend.AddAsync(isbn13);
        }
        catch (Exception ex)
        {
            ex.Catch();
        }

        await GetAllAsync();

    }

    public async Task RemoveAsync(ISBN13 isbn13)
    {
        try
        {
            await _backend.RemoveAsync(isbn13);
        }
        catch (Exception ex)
        {
            ex.Catch();
        }

        await GetAllAsync();
    }

    public async Task RemoveAllAsync()
    {
        // ToList copies the ISBNs before the loop starts removing them. Each RemoveAsync also
        // refreshes, so three books cause five GetAllAsync calls in all.
        var all = (await GetAllAsync()).ToList();

        foreach (var item in all)
        {
            await RemoveAsync(item);
        }

        await GetAllAsync();
    }
}
