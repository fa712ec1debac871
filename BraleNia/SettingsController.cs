/*
 * Exposes app settings as properties that read and write IStorage on each access, with no caching.
 * Booleans are stored as "yes" or "no", and any other stored text reads as false; most keys are
 * the property names, so renaming such a property loses its stored value.
 */
using System;
using Services;

namespace BraleNia;

public class SettingsController
{
	readonly IStorage _storage;

	/// <summary>
	/// Defaults to "yes", so sell mode is on until turned off, unlike the other flags.
	/// </summary>
	public bool HomePageIsSellMode { get => _storage.LoadString(nameof(HomePageIsSellMode), "yes") == "yes"; set => _storage.SaveString(nameof(HomePageIsSellMode), value ? "yes" : "no"); }
	public bool HomePageAutoAdding { get => _storage.LoadString(nameof(HomePageAutoAdding), "no") == "yes"; set => _storage.SaveString(nameof(HomePageAutoAdding), value ? "yes" : "no"); }
	public string? RateAppState { get => _storage.LoadString(nameof(RateAppState), null); set => _storage.SaveString(nameof(RateAppState), value); }
	public int RateAppScanCount { get => _storage.LoadInt(nameof(RateAppScanCount), 0); set => _storage.SaveInt(nameof(RateAppScanCount), value); }
	public DateTimeOffset RateAppSleepUntil { get => _storage.LoadDateTime(nameof(RateAppSleepUntil), DateTimeOffset.MinValue); set => _storage.SaveDateTime(nameof(RateAppSleepUntil), value); }
	/// <summary>
	/// Backed only by the static field below, not by storage, so all instances share it and it
	/// starts as true in each process.
	/// </summary>
	public bool BuyPageBuyMode { get => _buyPageBuyMode; set => _buyPageBuyMode = value; }
	public string? EmailPageUserName { get => _storage.LoadString(nameof(EmailPageUserName), null); set => _storage.SaveString(nameof(EmailPageUserName), value); }
	public string? EmailPageUserEmail { get => _storage.LoadString(nameof(EmailPageUserEmail), null); set => _storage.SaveString(nameof(EmailPageUserEmail), value); }
	public string? BookshelfEmail { get => _storage.LoadString(nameof(BookshelfEmail), null); set => _storage.SaveString(nameof(BookshelfEmail), value); }
	public bool IsTutorialComplete { get => _storage.LoadString(nameof(IsTutorialComplete), "no") == "yes"; set => _storage.SaveString(nameof(IsTutorialComplete), value ? "yes" : "no"); }
	public string? UserEmail { get => _storage.LoadString("User.Email", null); set => _storage.SaveString("User.Email", value); }
	public string? UserToken { get => _storage.LoadString("User.Token", null); set => _storage.SaveString("User.Token", value); }
	static bool _buyPageBuyMode = true;
	internal BookshelfSortOrder SortOrder
	{
		get
		{
			// Parsing ignores case; a missing or unrecognized value gives Price. The value is
			// saved by its enum name.
			if (Enum.TryParse(_storage.LoadString("Bookshelf.SortOrder", null), true, out BookshelfSortOrder value)) return value;
			return BookshelfSortOrder.Price;
		}
		set
		{
			_storage.SaveString("Bookshelf.SortOrder", value.ToString());
		}
	}
	public SettingsController(IStorage storage)
	{
		_storage = storage;
	}
}
