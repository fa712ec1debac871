#pragma warning disable CS1591
using System.Text.Json.Nodes;
using Services;
using Utils;

namespace BraleNia.Tests;

public class LocalBookshelfBackendTests
{
	/// <summary>
	/// Dictionary-backed storage, so two backends given the same instance share what was saved. A
	/// key not in the dictionary returns the caller's default.
	/// </summary>
	class MemoryStorage : IStorage
	{
		public readonly Dictionary<string, string?> Values = new ();

		public string? LoadString (string key, string? defaultValue) => Values.TryGetValue (key, out var value) ? value : defaultValue;

		public void SaveString (string key, string? value) => Values [key] = value;
	}

	static readonly ISBN13 A = ISBN13.Parse ("9780306406157");
	static readonly ISBN13 B = ISBN13.Parse ("9781861972712");
	/// <summary>
	/// C is not on the shelf when ContainsAsync checks it, so it gives the negative case.
	/// </summary>
	static readonly ISBN13 C = ISBN13.Parse ("9780131103627");

	[Fact]
	public async Task AddContainsRemoveAndRemoveAll ()
	{
		var model = new BookshelfModelController (new LocalBookshelfBackend (new MemoryStorage ()));

		await model.AddAsync (A);
		await model.AddAsync (B);
		// Adding A a second time must not make a duplicate: after A, B, A the count below is 2,
		// not 3.
		await model.AddAsync (A);
		Assert.True (await model.ContainsAsync (A));
		Assert.False (await model.ContainsAsync (C));
		Assert.Equal (2, model.BookCountValue.Value);

		await model.RemoveAsync (A);
		Assert.False (await model.ContainsAsync (A));
		// Removing A leaves only B, so GetAllAsync returns exactly [B].
		Assert.Equal (new [] { B }, await model.GetAllAsync ());

		await model.AddAsync (C);
		await model.RemoveAllAsync ();
		Assert.Empty (await model.GetAllAsync ());
		Assert.Equal (0, model.BookCountValue.Value);
	}

	[Fact]
	public async Task OrderIsKeptThroughStorage ()
	{
		var storage = new MemoryStorage ();
		var backend = new LocalBookshelfBackend (storage);
		await backend.AddAsync (B);
		await backend.AddAsync (C);
		await backend.AddAsync (A);
		// B, C, A minus C must come back as B, A from a fresh backend, so the stored form keeps
		// the order of adding.
		await backend.RemoveAsync (C);

		var reopened = new LocalBookshelfBackend (storage);
		Assert.Equal (new [] { B, A }, await reopened.GetAllAsync ());
	}
}

public class ApiDataMapperProviderTests
{
	[Fact]
	public void ReadsASellAnswer ()
	{
		var json = JsonNode.Parse ("""
			{ "fetched": 2, "expected": 3,
			  "book": { "isbn10": "0306406152", "isbn13": "9780306406157", "title": "Signals", "author": ["Ann Lee", "Bo Chan"],
			            "image": "https://img.example/a._SL75_.jpg", "amazonsalesrank": 12345, "amazonlowestprice": 9.99 },
			  "prices": [ { "price": 12.5, "clickUrl": "https://v1.example/sell", "vendor": { "id": "v1", "name": "Vendor One", "slug": "vendorone" } },
			              { "price": -1, "clickUrl": "", "vendor": { "id": "v2", "name": "Vendor Two", "slug": "ebay" } } ] }
			""");

		Assert.True (new ApiDataMapperProvider ().GetMapper ().TryMap<SellDto> (json!, out var sell));
		Assert.Equal ((2, 3), (sell.fetched, sell.expected));
		Assert.Equal (("9780306406157", "0306406152", "Signals", "Ann Lee"), (sell.book.isbn13, sell.book.isbn10, sell.book.title, sell.book.author [0]));
		Assert.Equal ((12345f, 9.99f), (sell.book.amazonsalesrank, sell.book.amazonlowestprice));
		var prices = sell.prices.ToArray ();
		Assert.Equal (2, prices.Length);
		Assert.Equal ((12.5f, "12.5", "https://v1.example/sell"), (prices [0].priceValue, prices [0].price, prices [0].clickUrl));
		Assert.Equal (("v1", "Vendor One", "vendorone"), (prices [0].vendor.id, prices [0].vendor.name, prices [0].vendor.slug));
		// The second offer's price of -1 comes out as priceValue 0. The first offer exposes both
		// the float 12.5 and its text "12.5".
		Assert.Equal ((0f, "ebay"), (prices [1].priceValue, prices [1].vendor.slug));
	}

	[Fact]
	public void ReadsAnErrorAnswerWithViolations ()
	{
		var json = JsonNode.Parse ("""
			{ "title": "Validation failed", "description": "Check the fields.",
			  "violations": [ { "propertyPath": "email", "message": "This email is already used.", "code": "e1" },
			                  { "propertyPath": "password", "message": "Too short.", "code": "p1" } ] }
			""");

		// Error bodies go through GetLoginDataMapper rather than GetMapper, and the lower-case
		// JSON keys fill the PascalCase properties.
		Assert.True (new ApiDataMapperProvider ().GetLoginDataMapper ().TryMap<ErrorWrapperApiDto> (json!, out var error));
		Assert.Equal (("Validation failed", "Check the fields."), (error.Title, error.Description));
		Assert.Equal (new [] { ("email", "This email is already used."), ("password", "Too short.") },
			error.Violations.Select (it => (it.PropertyPath, it.Message)));
	}
}

public class ScanAndSignTests
{
	/// <summary>A non-ISBN value and then an ISBN within the second: the ISBN is taken once the window closes.</summary>
	[Fact]
	public void ScannerPrefersAnIsbnSeenWithinItsWindow ()
	{
		var filter = new ScannerResultFilter ();
		Assert.False (filter.OnNext ("SALE 50", out _));
		Assert.False (filter.OnNext ("9780306406157", out _));
		// 1100 ms passes the one-second window, so the next value releases the held ISBN even
		// though that value is not an ISBN.
		Thread.Sleep (1100);
		Assert.True (filter.OnNext ("SALE 60", out var result));
		Assert.Equal ("9780306406157", result);
	}

	/// <summary>Requests signed at the same time on several threads get the same signatures as one at a time.</summary>
	[Fact]
	public void SignaturesMadeAtOnceMatchThoseMadeOneByOne ()
	{
		// 2000 consecutive long values from 1,700,000,000, each signed first one at a time to give
		// the reference array.
		var times = Enumerable.Range (1_700_000_000, 2000).Select (it => (long) it).ToArray ();
		var oneByOne = times.Select (it => MobileAuthProvider.GetSign (it, "secret")).ToArray ();
		var atOnce = new string[times.Length];
		// Eight threads each write their own slot of atOnce, so the arrays match only if
		// concurrent GetSign calls do not disturb one another.
		Parallel.For (0, times.Length, new ParallelOptions { MaxDegreeOfParallelism = 8 }, i => atOnce [i] = MobileAuthProvider.GetSign (times [i], "secret"));
		Assert.Equal (oneByOne, atOnce);
	}
}
