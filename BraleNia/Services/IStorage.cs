#pragma warning disable CS1591

using System;
using System.Globalization;

namespace Services
{
	/// <summary>
	/// Persistent key/value strings; saving null removes the key.
	/// </summary>
	public interface IStorage
	{
		string? LoadString (string key, string? defaultValue);
		void SaveString (string key, string? value);
	}

	/// <summary>
	/// Numbers and times kept as invariant strings over LoadString/SaveString; a missing or
	/// unreadable value gives the default.
	/// </summary>
	public static class IStorageUtils
	{
		public static int LoadInt (this IStorage self, string key, int defaultValue) =>
			int.TryParse (self.LoadString (key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : defaultValue;

		public static void SaveInt (this IStorage self, string key, int value) =>
			self.SaveString (key, value.ToString (CultureInfo.InvariantCulture));

		public static DateTimeOffset LoadDateTime (this IStorage self, string key, DateTimeOffset defaultValue) =>
			DateTimeOffset.TryParse (self.LoadString (key, null), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var value) ? value : defaultValue;

		/// <summary>
		/// Round-trip format ("O"), so the offset is kept.
		/// </summary>
		public static void SaveDateTime (this IStorage self, string key, DateTimeOffset value) =>
			self.SaveString (key, value.ToString ("O", CultureInfo.InvariantCulture));
	}
}
