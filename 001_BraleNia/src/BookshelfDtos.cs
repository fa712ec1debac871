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
		/// Only the fields relevant to a Code are set; the rest stay null or
		/// FooterAction.Codes.None.
		/// </summary>
		private BookshelfPageAction(Codes a, string b = null, string c = null, FooterAction.Codes d = FooterAction.Codes.None)
		{
			Code = a;
			ISBN13 = b;
			Email = c;
			FooterCode = d;
		}

		public static BookshelfPageAction Close()
		{
			return new(Codes.Close);
		}

		public static BookshelfPageAction HardwareBack()
		{
			var a = new BookshelfPageAction(Codes.HardwareBack);
			return a;
		}

		public static BookshelfPageAction Footer(FooterAction.Codes a)
		{
			var b = new BookshelfPageAction(Codes.Footer, null, null, a);	
			return b;
		}

		public static BookshelfPageAction SellBook(string isbn13)
		{
			var a = new BookshelfPageAction(Codes.SellBook, isbn13);
			return a;
		}

		public static BookshelfPageAction RemoveBook(string isbn13)
		{
			var a = new BookshelfPageAction(Codes.RemoveBook, isbn13);
			return a;
		}

		public static BookshelfPageAction OpenEmailList()
		{
			return new(Codes.OpenEmailList);
		}

		public static BookshelfPageAction EmailList(string a)
		{
			return new(Codes.EmailList, null, a);
		}

		public static BookshelfPageAction ClearList()
		{
			return new(Codes.ClearList);
		}

		/// <summary>
		/// The text is stored in ISBN13, since there is no separate text field.
		/// </summary>
		public static BookshelfPageAction CopyText(string a)
		{
			return new(Codes.CopyText, a);
		}

		public enum Codes
		{
			Close,
			HardwareBack,
			/// <summary>
			/// No factory creates OpenHome, so it is never produced through this class.
			/// </summary>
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
