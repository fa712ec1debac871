/*
 * Builds a bsBook from a sell record, or from a book and its price list.
 */
using System.Linq;
using System.Collections.Generic;


namespace BraleNia
{
	static class BookDtoUtils
	{
		public static bsBook PrepareBook(SellDto sellDto)
		{
			return PrepareBook(sellDto.book, sellDto.prices);
		}

		public static bsBook PrepareBook(BookDto book, IReadOnlyCollection<SellPriceDto> prices)
		{
			return new()
			{
				imageUrl = book.image,
				title = book.title,
				author = book.author.FirstOrDefault() ?? "N/A",
				isbn10 = book.isbn10,
				isbn13 = book.isbn13,
				price = prices.OrderByDescending(it => it.priceValue).FirstOrDefault()?.price ?? "N/A",
			};
		}
	}
}
