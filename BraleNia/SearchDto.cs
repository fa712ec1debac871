/*
 * Search result records. SearchDto reads its source into an array once, so later changes to that
 * sequence do not change books.
 */
using System.Linq;
using System.Collections.Generic;


namespace BraleNia
{
	public class SearchBookDto(string isbn13, string title)
	{
		public readonly string isbn13 = isbn13;
		public readonly string title = title;
	}

	public class SearchDto
	{
		public readonly IReadOnlyList<SearchBookDto> books;

		public SearchDto(IEnumerable<SearchBookDto> source)
		{
			books = source.ToArray();
		}
	}
}
