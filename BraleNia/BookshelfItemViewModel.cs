/*
 * Holds the display fields for one bookshelf entry. It can be built from a bare ISBN with
 * placeholder text, from a book record, or from a best-offer record that adds price and vendor to
 * the book fields.
 */
using Utils;

namespace BraleNia;

class BookshelfItemViewModel
{
    public readonly ISBN13 Isbn13;
    public readonly string Title;
    public readonly string Author;
    public readonly string? ImageUrl;
    public readonly float Price;
    public readonly string TopVendor;

    /// <summary>
    /// Price stays 0 and TopVendor stays null with this constructor.
    /// </summary>
    public BookshelfItemViewModel(ISBN13 isbn)
    {
        this.Isbn13 = isbn;
        Title = "-";
        Author = "N/A";
        ImageUrl = null;
    }

    public BookshelfItemViewModel(BookDto book)
    {
        this.Isbn13 = ISBN13.Parse(book.isbn13);
        Title = book.title;
        // Only the first listed author is kept.
        Author = book.author.FirstOrDefault() ?? "N/A";
        ImageUrl = book.image;
    }

    public BookshelfItemViewModel(BestSellOfferInfo it)
        : this(it.Book)
    {
        Price = it.Price;
        TopVendor = it.VendorSlug;
    }
}
