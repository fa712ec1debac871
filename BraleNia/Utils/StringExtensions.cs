#pragma warning disable CS1591

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Utils
{
	/// <summary>
	/// Text rules of the app: "N/A" fallbacks, dollar prices and sales ranks, e-mail check and the
	/// ISBN rules for typed and scanned text.
	/// </summary>
	public static class StringExtensions
	{
		public const string NA = "N/A";

		/// <summary>
		/// Null, empty and blank count as empty.
		/// </summary>
		public static bool IsEmpty (this string? self) => string.IsNullOrWhiteSpace (self);

		static readonly Regex EmailRegex = new (@"^[^@\s]+@[^@\s.]+(\.[^@\s.]+)+$", RegexOptions.CultureInvariant);

		/// <summary>
		/// One @ with a name before it and a dotted domain after it; surrounding blanks are
		/// ignored.
		/// </summary>
		public static bool IsEmail (this string? self) => self != null && EmailRegex.IsMatch (self.Trim ());

		/// <summary>
		/// Case-insensitive; a null text contains nothing.
		/// </summary>
		public static bool InvariantContains (this string? self, string value) =>
			self != null && value != null && self.Contains (value, StringComparison.InvariantCultureIgnoreCase);

		public static string F (this string format, params object?[] args) => string.Format (CultureInfo.InvariantCulture, format, args);

		public static string OrNA (this string? self) => self.IsEmpty () ? NA : self!;

		/// <summary>
		/// Dollars with two decimals and thousands separators: 1234.5 gives "$1,234.50".
		/// </summary>
		public static string ToUsd (this float self) =>
			(self < 0 ? "-$" : "$") + Math.Abs (self).ToString ("#,0.00", CultureInfo.InvariantCulture);

		/// <summary>
		/// Zero, negative or NaN means no price: "N/A".
		/// </summary>
		public static string ToUsdOrNA (this float self) => self > 0 ? self.ToUsd () : NA;

		/// <summary>
		/// Zero, negative or NaN means no price: null.
		/// </summary>
		public static string? ToUsdOrNull (this float self) => self > 0 ? self.ToUsd () : null;

		/// <summary>
		/// A rank of 1 or more as "#1,234"; anything else "N/A".
		/// </summary>
		public static string ToRankOrNA (this float self) =>
			self >= 1 ? "#" + ((long) Math.Round (self)).ToString ("#,0", CultureInfo.InvariantCulture) : NA;

		/// <summary>
		/// What an ISBN field keeps of typed or pasted text: digits and X (upper-cased); hyphens,
		/// blanks and everything else are dropped.
		/// </summary>
		public static string SanitizeIsbn (this string? self)
		{
			var result = new StringBuilder ();
			foreach (var ch in self ?? "")
			{
				if (ch is >= '0' and <= '9')
					result.Append (ch);
				else if (ch is 'x' or 'X')
					result.Append ('X');
			}
			return result.ToString ();
		}

		/// <summary>
		/// A whole valid ISBN-10 or ISBN-13 (check digit included).
		/// </summary>
		public static bool IsISBN (this string? self) => ISBN10.TryParse (self, out _) || ISBN13.TryParse (self, out _);

		static readonly string[] Isbn13Prefixes = ["978", "979", "290"];

		/// <summary>
		/// Digits that an ISBN-13 could start with: at most 13, with a known prefix (or the start
		/// of one).
		/// </summary>
		public static bool IsCanBeIsbn13 (this string? self) =>
			!string.IsNullOrEmpty (self) && self.Length <= 13 && self.All (char.IsAsciiDigit)
			&& Isbn13Prefixes.Any (it => self.Length >= it.Length ? self.StartsWith (it, StringComparison.Ordinal) : it.StartsWith (self, StringComparison.Ordinal));

		/// <summary>
		/// The first valid ISBN-13 in the text's digits; separators between digits are skipped.
		/// </summary>
		public static bool TryExtractIsbn13 (this string? self, out ISBN13? isbn)
		{
			var digits = new string ((self ?? "").Where (char.IsAsciiDigit).ToArray ());
			for (var i = 0; i + 13 <= digits.Length; i++)
			{
				if (ISBN13.TryParse (digits.Substring (i, 13), out isbn))
					return true;
			}
			isbn = null;
			return false;
		}

		/// <summary>
		/// The first valid ISBN-10 in the text's digits and X; separators are skipped.
		/// </summary>
		public static bool TryExtractIsbn10 (this string? self, out ISBN10? isbn)
		{
			var chars = new string ((self ?? "").Where (it => char.IsAsciiDigit (it) || it is 'x' or 'X').ToArray ());
			for (var i = 0; i + 10 <= chars.Length; i++)
			{
				if (ISBN10.TryParse (chars.Substring (i, 10), out isbn))
					return true;
			}
			isbn = null;
			return false;
		}

		/// <summary>
		/// The display slots of an ISBN field, one character each (at most 13); the slot that ends
		/// a 978/979/290 prefix followed by more text carries a "-" after it.
		/// </summary>
		public static IReadOnlyList<string> BeautifyISBNArray (this string? self)
		{
			var text = self ?? "";
			var slots = text.Take (13).Select (it => it.ToString ()).ToList ();
			if (slots.Count > 3 && Isbn13Prefixes.Any (it => text.StartsWith (it, StringComparison.Ordinal)))
				slots[2] += "-";
			return slots;
		}
	}
}
