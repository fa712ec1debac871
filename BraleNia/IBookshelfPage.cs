/*
 * Declares a page contract, typed by BookshelfPageAction, for replacing, updating and removing
 * books and setting an email.
 */
namespace BraleNia
{
    public interface IBookshelfPage : IPage2<BookshelfPageAction>
    {
        void SetBooks(System.Collections.Generic.IReadOnlyList<bsBook> books);
        void UpdateBook(bsBook book);
        void RemoveBook(string uuid);
        void AddProAccount();
        void SetEmail(string email);
    }
}
