/*
 * IsbnPair holds a book's two ISBN forms. BookshelfPageAction is a message from the bookshelf
 * page: a Code tells the receiver which action it is, and the other fields carry that action's
 * data. Instances are made only through the static factories.
 */
namespace BraleNia
{
	public struct IsbnPair(string isbn13, string isbn10)
	{
		public readonly string Isbn13 = isbn13;
		public readonly string Isbn10 = isbn10;
	}


	public class BookshelfPageAction
	{
		public readonly Codes Code;
		public readonly string ISBN13;
		public readonly string Email;
		public readonly FooterAction.Codes FooterCode;

		/// <summary>
		/// Private, so every instance comes from a factory below. Any field an action does not use
		/// stays null, or FooterAction.Codes.None for FooterCode.
		/// </summary>
		private BookshelfPageAction(Codes code, string isbn13 = null, string email = null, FooterAction.Codes footerCode = FooterAction.Codes.None)
		{
			Code = code;
			ISBN13 = isbn13;
			Email = email;
			FooterCode = footerCode;
		}

		public static BookshelfPageAction Close()
		{
			return new(Codes.Close);
		}

		public static BookshelfPageAction HardwareBack()
		{
			return new BookshelfPageAction(Codes.HardwareBack);
		}

		public static BookshelfPageAction Footer(FooterAction.Codes footerCode)
		{
			return new BookshelfPageAction(Codes.Footer, null, null, footerCode);	
		}

		public static BookshelfPageAction SellBook(string isbn13)
		{
			return new BookshelfPageAction(Codes.SellBook, isbn13);
		}

		public static BookshelfPageAction RemoveBook(string isbn13)
		{
			return new BookshelfPageAction(Codes.RemoveBook, isbn13);
		}

		public static BookshelfPageAction OpenEmailList()
		{
			return new(Codes.OpenEmailList);
		}

		public static BookshelfPageAction EmailList(string email)
		{
			return new(Codes.EmailList, null, email);
		}

		public static BookshelfPageAction ClearList()
		{
			return new(Codes.ClearList);
		}

		/// <summary>
		/// The text is stored in ISBN13, so code that handles CopyText reads it from there.
		/// </summary>
		public static BookshelfPageAction CopyText(string text)
		{
			return new(Codes.CopyText, text);
		}

		public enum Codes
		{
			Close,
			HardwareBack,
			OpenHome,
			Footer,
			SellBook,
			RemoveBook,
			OpenEmailList,
			EmailList,
			ClearList,
			CopyText,
		}
	}
}
