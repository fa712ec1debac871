/*
 * Declares the bookshelf contracts: sort callbacks, a sort-order enum, an async ISBN13 store and
 * its local variant, a model controller, and page actions. IBookshelfBackend offers only list, add
 * and remove. The controller interface repeats those and adds a bindable book count, a membership
 * check and a remove-all.
 */
using Utils;
using Widgets.Core;

namespace BraleNia;

interface IOnSortingChanged
{
	void DateNewBookFirst();
	void PriceHighValueFirst();
	void VendorMaxBuybackFirst();
}

enum BookshelfSortOrder
{
	/// <summary>
	/// Price is 0, so a default-initialized BookshelfSortOrder is Price.
	/// </summary>
	Price = 0,// the default
	Vendor,
	Date, // latest added first
}

public interface IBookshelfBackend
{
	Task<IReadOnlyList<ISBN13>> GetAllAsync();
	Task AddAsync(ISBN13 isbn);
	Task RemoveAsync(ISBN13 isbn);
}

/// <summary>
/// The bookshelf kept on the device while no user is logged in.
/// </summary>
public interface ILocalBookshelfBackend : IBookshelfBackend
{
}

public interface IBookshelfModelController
{
	BindableValue<int> BookCountValue { get; }
	Task<IReadOnlyList<ISBN13>> GetAllAsync();
	Task<bool> ContainsAsync(ISBN13 isbn);
	Task AddAsync(ISBN13 isbn);
	Task RemoveAsync(ISBN13 isbn);
	Task RemoveAllAsync();
}

public interface IOnBookshelfPage
{
	void ClearList();
	void OpenEmailList();
	void OpenYoutube();
	void EmailList(string email);
	void RemoveBook(ISBN13 isbn13);
	void SellBook(ISBN13 isbn13);
	void CopyText(string text);
}
