#pragma warning disable CS1591
namespace BraleNia;

/// <summary>
/// Raised when a book cannot be added because the bookshelf is full; the Home and Sell result
/// pages answer it with the "Bookshelf limit reached" popup.
/// </summary>
public class BookshelfLimitReachedException : Exception
{
	public BookshelfLimitReachedException ()
		: base ("Bookshelf limit reached")
	{
	}
}
