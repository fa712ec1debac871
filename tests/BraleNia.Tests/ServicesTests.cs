/*
 * Unit tests for the ISBN helpers, the USD and rank formatting, and two JSON mappers, each checked
 * with fixed inputs against fixed expected outputs. No test shares state with another, and each
 * DataMapper is built and registered inside its own test before any Get call.
 */
#pragma warning disable CS1591

using System.Text.Json.Nodes;
using Services;
using Utils;

namespace BraleNia.Tests
{
	public class IsbnRulesTests
	{
		[Fact]
		public void Isbn10BecomesIsbn13WithNewCheckDigit ()
		{
			// Worked check digit for 978030640615 with weights 1,3,1,3…: the sum is 93, and 10 −
			// 93 mod 10 gives 7. The ISBN-13 therefore ends in 7, while the ISBN-10 ends in 2.
			Assert.True (ISBN13.TryParseAny ("0306406152", out var isbn));
			Assert.Equal ("9780306406157", isbn.Value);
			Assert.Equal ("0306406152", isbn.ToIsbn10 ().Value);
			Assert.Equal (ISBN13.Parse ("9780804429573"), ISBN13.ParseAny ("080442957X"));
		}

		[Fact]
		public void CheckDigitsDecideValidity ()
		{
			Assert.True ("9780306406157".IsISBN ());
			Assert.True ("080442957X".IsISBN ());
			// Only the last digit differs from the valid ISBN above, so the check digit alone
			// decides the outcome.
			Assert.False ("9780306406158".IsISBN ());
			Assert.False ("0306406153".IsISBN ());
			Assert.False ("1230306406157".IsISBN ());
			Assert.True ("ISBN 978-0-306-40615-7 x".TryExtractIsbn13 (out var isbn13));
			Assert.Equal ("9780306406157", isbn13!.Value);
			Assert.True ("no. 0-8044-2957-x".TryExtractIsbn10 (out var isbn10));
			Assert.Equal ("080442957X", isbn10!.Value);
			// The embedded digits fail their check digit, so extraction reports false rather than
			// returning a near match.
			Assert.False ("978 0306 406158".TryExtractIsbn13 (out _));
		}

		[Fact]
		public void TypedTextIsSanitised ()
		{
			Assert.Equal ("9780306406157", " 978-0-306 40615-7\n".SanitizeIsbn ());
			Assert.Equal ("080442957X", "0-8044-2957-x".SanitizeIsbn ());
			Assert.Equal ("", ((string?) null).SanitizeIsbn ());
			Assert.True ("9780306406".IsCanBeIsbn13 ());
			Assert.False ("0306406152".IsCanBeIsbn13 ());
			// One entry per typed digit, with a hyphen appended to the third, the one that
			// completes the 978 prefix.
			Assert.Equal (["9", "7", "8-", "0"], "9780".BeautifyISBNArray ());
		}
	}

	public class FormattingTests
	{
		[Fact]
		public void PricesAreDollarsOrNA ()
		{
			Assert.Equal ("$1,234.50", 1234.5f.ToUsd ());
			Assert.Equal ("$0.99", 0.99f.ToUsdOrNA ());
			Assert.Equal ("N/A", 0f.ToUsdOrNA ());
			// A negative price gives null, while zero through ToUsdOrNA gives "N/A" instead.
			Assert.Null ((-1f).ToUsdOrNull ());
			// Whitespace-only text counts as empty.
			Assert.Equal ("N/A", StringExtensions.OrNA (" "));
		}

		[Fact]
		public void RanksAreGroupedOrNA ()
		{
			Assert.Equal ("#1,234,567", 1234567f.ToRankOrNA ());
			Assert.Equal ("N/A", 0f.ToRankOrNA ());
		}
	}

	public class JsonMapperTests
	{
		record Book (string Title, float Price, List<string> Authors);

		[Fact]
		public void RegisteredObjectIsWrittenAndReadBack ()
		{
			var mapper = new DataMapper ();
			mapper.RegisterBuiltin ();
			mapper.RegisterJsonList<string> ();
			// The authors list is written through the mapper itself, so the string list
			// registration above must come first.
			mapper.RegisterJsonObject<Book> (
				deserialize: r => new (r.GetField<string> ("title"), r.GetField<float> ("price"), r.GetField<List<string>> ("authors")),
				serialize: (m, v) => new () { ["title"] = v.Title, ["price"] = v.Price, ["authors"] = m.Get<JsonNode> (v.Authors) });

			var json = mapper.Get<JsonNode> (new Book ("Dune", 9.5f, ["F. Herbert"]))!.ToJsonString ();
			var back = mapper.Get<Book> (JsonNode.Parse (json));

			Assert.Equal ("Dune", back.Title);
			Assert.Equal (9.5f, back.Price);
			Assert.Equal (["F. Herbert"], back.Authors);
			// A missing "price" field reads as 0 rather than failing.
			Assert.Equal (0f, mapper.Get<Book> (JsonNode.Parse ("{\"title\":\"x\"}")).Price);
			// Uri was never registered, so Get returns null instead of throwing.
			Assert.Null (mapper.Get<Uri> (JsonNode.Parse (json)));
		}

		[Fact]
		public void NotificationRoundTripAndUnregisteredDefault ()
		{
			var request = new LocalNotificationRequest ("1", "Title", "Body", new DateTimeOffset (2024, 5, 1, 8, 0, 0, TimeSpan.Zero), ("k", "v"));

			var json = NotificationDataMapper.Encode (request);

			// Record equality also compares the key/value tuple; the next line changes only that
			// value and gets a different request.
			Assert.Equal (request, NotificationDataMapper.Decode<LocalNotificationRequest> (json));
			Assert.NotEqual (request, new LocalNotificationRequest ("1", "Title", "Body", request.Time, ("k", "w")));
			// Unregistered types give null both when decoding and when encoding.
			Assert.Null (NotificationDataMapper.Decode<Uri> (json));
			Assert.Null (NotificationDataMapper.Encode (new Uri ("http://127.0.0.1/")));
		}
	}
}
