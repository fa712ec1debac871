using System.Linq;
using System.Collections.Generic;


namespace BraleNia
{
	static class BookDtoUtils
	{
		public static bsBook PrepareBook(SellDto a)
		{
			return PrepareBook(a.book, a.prices);
		}

		/// <summary>
		/// Best price is the offer with the highest priceValue; with no offers, or no authors, the
		/// field falls back to "N/A".
		/// </summary>
		public static bsBook PrepareBook(BookDto a, IReadOnlyCollection<SellPriceDto> b)
		{
			return new()
			{
				imageUrl = a.image,
				title = a.title,
				author = a.author.FirstOrDefault() ?? "N/A",
				isbn10 = a.isbn10,
				isbn13 = a.isbn13,
				price = b.OrderByDescending(it => it.priceValue).FirstOrDefault()?.price ?? "N/A",
			};
		}
	}
}
