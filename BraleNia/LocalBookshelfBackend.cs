#pragma warning disable CS1591
using System.Text.Json;

namespace BraleNia;

/// <summary>
/// The logged-out bookshelf, kept in IStorage under one key as the JSON of a bShelf
/// (<c>{"bsBook":[{"isbn13":"978…"}]}</c>), in the order the books were added (oldest first; the
/// Date sort of the Bookshelf page reverses it). Adding a book already on the shelf changes
/// nothing; entries that no longer parse as an ISBN-13 are skipped.
/// </summary>
public class LocalBookshelfBackend : ILocalBookshelfBackend
{
	public const string StorageKey = "Bookshelf.Local";

	static readonly JsonSerializerOptions JsonOptions = new () { IncludeFields = true };

	readonly IStorage _storage;
	readonly object _lock = new ();

	public LocalBookshelfBackend (IStorage storage)
	{
		_storage = storage;
	}

	public Task<IReadOnlyList<ISBN13>> GetAllAsync ()
	{
		lock (_lock)
			return Task.FromResult<IReadOnlyList<ISBN13>> (Load ());
	}

	public Task AddAsync (ISBN13 isbn)
	{
		lock (_lock)
		{
			var list = Load ();
			if (!list.Contains (isbn))
			{
				list.Add (isbn);
				Save (list);
			}
		}
		return Task.CompletedTask;
	}

	public Task RemoveAsync (ISBN13 isbn)
	{
		lock (_lock)
		{
			var list = Load ();
			if (list.Remove (isbn))
				Save (list);
		}
		return Task.CompletedTask;
	}

	List<ISBN13> Load ()
	{
		var json = _storage.LoadString (StorageKey, null);
		var list = new List<ISBN13> ();
		if (string.IsNullOrEmpty (json))
			return list;

		bShelf? shelf;
		try
		{
			shelf = JsonSerializer.Deserialize<bShelf> (json, JsonOptions);
		}
		catch (JsonException)
		{
			return list;
		}

		foreach (var book in shelf?.bsBook ?? new List<bsBook> ())
			if (ISBN13.TryParse (book?.isbn13, out var isbn) && !list.Contains (isbn))
				list.Add (isbn);
		return list;
	}

	void Save (List<ISBN13> list)
	{
		var shelf = new bShelf { bsBook = list.Select (it => new bsBook { isbn13 = it.Value }).ToList () };
		_storage.SaveString (StorageKey, JsonSerializer.Serialize (shelf, JsonOptions));
	}
}
