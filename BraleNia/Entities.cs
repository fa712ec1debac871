/*
 * Plain data records for books, prices, vendors, users, tokens, errors and watchlists, each filled
 * by a primary constructor into readonly fields. Incoming sequences are copied into arrays or
 * lists, so a record keeps its own collection. A few fields are derived at construction: a larger
 * cover image name, a parsed ISBN-13 and a sell price held at zero or above.
 */
using System.Collections.Generic;
using System.Linq;
using Utils;

namespace BraleNia;
public class BestOfferDto(float price, VendorDto vendor)
{
	public readonly float Price = price;
	public readonly VendorDto Vendor = vendor;

}
public class BookDto(string? isbn10, string? isbn13, string title, IEnumerable<string> author, string? image, float amazonsalesrank, float amazonlowestprice)
{
	public readonly string? isbn10 = isbn10;
	public readonly string? isbn13 = isbn13;
	public readonly string title = title;
	public readonly IReadOnlyList<string> author = author.ToArray();
	/// <summary>
	/// Replaces the size token in the name, so "a._SL75_.jpg" becomes "a._SL200_.jpg"; names
	/// without the token stay as they are, and null stays null.
	/// </summary>
	public readonly string? image = image?.Replace("._SL75_.", "._SL200_.");
	public readonly float amazonsalesrank = amazonsalesrank;
	public readonly float amazonlowestprice = amazonlowestprice;
	/// <summary>
	/// Parsed once from the isbn13 argument; null when ISBN13.TryParse rejects it.
	/// </summary>
	public readonly ISBN13? ParsedISBN = ParseIsbn13(isbn13);
	/// <summary>
	/// Field-by-field equality that also needs the same runtime type; ParsedISBN is not compared
	/// since it follows from isbn13. The float fields use float.Equals, so two NaN values count as
	/// equal.
	/// </summary>
	public bool Equals2(BookDto other)
	{
		if (other is null || GetType() != other.GetType()) return false;
		return
			string.Equals(isbn10, other.isbn10) &&
			string.Equals(isbn13, other.isbn13) &&
			string.Equals(title, other.title) &&
			AreAuthorListsEqual(author, other.author) &&
			string.Equals(image, other.image) &&
			amazonsalesrank.Equals(other.amazonsalesrank) &&
			amazonlowestprice.Equals(other.amazonlowestprice);
	}
	/// <summary>
	/// Authors must match in the same order; the count check ends early before the
	/// element-by-element comparison.
	/// </summary>
	private static bool AreAuthorListsEqual(IReadOnlyList<string> list1, IReadOnlyList<string> list2)
	{
		if (ReferenceEquals(list1, list2)) return true;
		if (list1 is null || list2 is null) return false;
		if (list1.Count != list2.Count) return false;
		return list1.SequenceEqual(list2);
	}
	static ISBN13? ParseIsbn13(string? isbn13)
	{
		if (!ISBN13.TryParse(isbn13, out var isbn)) return null;
		return isbn;
	}

}
public class bShelf
{
	public List<bsBook>? bsBook;
}
public class bsBook
{
	public string? isbn13 { get; set; }
}
public class BuyDto(int fetched, int expected, BookDto book, IEnumerable<BuyPriceDto> prices)
{
	public readonly int fetched = fetched;
	public readonly int expected = expected;
	public readonly BookDto book = book;
	/// <summary>
	/// prices is copied into an array at construction; fetched and expected are stored as passed,
	/// without checks.
	/// </summary>
	public readonly IReadOnlyCollection<BuyPriceDto> prices = prices.ToArray();
}
/// <summary>
/// The numeric price goes into priceValue; priceText is the display text stored as price.
/// </summary>
public class BuyPriceDto(float price, string priceText, float shipping, string sellerName, VendorDto vendor, string type, float rentalTermValue, string rentalTerm, string condition, string marketplaceName, string url, string clickUrl)
{
	public readonly float priceValue = price;
	public readonly string price = priceText;
	public readonly float shipping = shipping;
	public readonly VendorDto vendor = vendor;
	public readonly string sellerName = sellerName;
	public readonly string type = type;
	public readonly float rentalTermValue = rentalTermValue;
	public readonly string rentalTerm = rentalTerm;
	public readonly string condition = condition;
	public readonly string marketplaceName = marketplaceName;
	public readonly string url = url;
	public readonly string clickUrl = clickUrl;
}
public class ErrorWrapperApiDto(string? title, string? description, IReadOnlyList<ViolationApiDto>? violations = null)
{
	public readonly string? Title = title;
	public readonly string? Description = description;
	/// <summary>
	/// A missing violations list becomes empty, so callers can loop over Violations without a null
	/// check.
	/// </summary>
	public readonly IReadOnlyList<ViolationApiDto> Violations = violations ?? [];
}
public class SellDto(int fetched, int expected, BookDto book, IEnumerable<SellPriceDto> prices)
{
	public readonly int fetched = fetched;
	public readonly int expected = expected;
	public readonly BookDto book = book;
	public readonly IReadOnlyCollection<SellPriceDto> prices = prices.ToArray();
}

public class SellPriceDto(float price, string priceText, string clickUrl, VendorDto vendor)
{
	/// <summary>
	/// Negative prices become zero, so -5 gives 0 and 12.5 stays 12.5, while the price text is kept
	/// as given. RateAppController counts a scan only when some priceValue is above zero, so such a
	/// clamped offer never counts.
	/// </summary>
	public readonly float priceValue = System.Math.Max(0, price);
	public readonly string price = priceText;
	public readonly string clickUrl = clickUrl;
	public readonly VendorDto vendor = vendor;
}
public class TokenApiDto(string token)
{
	public readonly string Token = token;
}
public class UserApiDto(string id, string? email, string? status, string? proStatus)
{
	public readonly string Id = id;
	public readonly string? Email = email;
	public readonly string? Status = status;
	public readonly string? ProStatus = proStatus;
}
public class VendorDto(string id, string name, string slug)
{
	public readonly string id = id;
	public readonly string name = name;
	public readonly string slug = slug;
}
public class ViolationApiDto(string propertyPath, string message, string code)
{
	public readonly string PropertyPath = propertyPath;
	public readonly string Message = message;
	public readonly string Code = code;
}
public class WatchlistListApiDto(List<WatchlistListApiDto.ItemDto> list, int total)
{
	/// <summary>
	/// The caller's list is copied, so later changes to it do not reach List; Total is stored as
	/// given and need not equal List.Count.
	/// </summary>
	public readonly IReadOnlyList<ItemDto> List = list.ToList();
	public readonly int Total = total;

	public class ItemDto(string id, string? isbn13, string type, BookDto book, BestOfferDto? bestOffer)
	{
		public readonly string Id = id;
		public readonly string? Isbn13 = isbn13;
		public readonly string Type = type;
		public readonly BookDto Book = book;
		public readonly BestOfferDto? BestOffer = bestOffer;
	}
}
