// Stand-in for the app's backend API (https://api.bralenia.example/v4), for local runs and tests only.
// Listens on 127.0.0.1, prices books from catalog.json per request, keeps accounts, tokens and
// bookshelves (watches) in memory (in BRALENIA_SERVER_DATA/state.json when that is set), prints the
// contact, e-mail and reset requests, and checks the Mobile-Auth2 signature with MOBILE_AUTH_SECRET.
#pragma warning disable CS1591

using System.IO.Compression;
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;

var builder = WebApplication.CreateBuilder (args);
var urls = builder.Configuration["urls"] is { Length: > 0 } u ? u : "http://127.0.0.1:5080";
foreach (var url in urls.Split (';', StringSplitOptions.RemoveEmptyEntries))
{
	if (!Uri.TryCreate (url, UriKind.Absolute, out var uri) || uri.Host != "127.0.0.1")
	{
		Console.Error.WriteLine ($"Refused to listen on {url}: this stand-in listens on 127.0.0.1 only.");
		return 2;
	}
}
builder.WebHost.UseUrls (urls);
builder.Logging.SetMinimumLevel (LogLevel.Warning);

var secret = Environment.GetEnvironmentVariable ("MOBILE_AUTH_SECRET") is { Length: > 0 } s ? s : "YOUR_MOBILE_AUTH_SECRET";
var relaxedJson = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
var jsonOptions = new JsonSerializerOptions (JsonSerializerDefaults.Web) { IncludeFields = true, WriteIndented = true };
var catalogPath = Environment.GetEnvironmentVariable ("BRALENIA_CATALOG") is { Length: > 0 } c ? c : Path.Combine (AppContext.BaseDirectory, "catalog.json");
var catalog = JsonSerializer.Deserialize<Catalog> (File.ReadAllText (catalogPath), jsonOptions)!;
var dataDir = Environment.GetEnvironmentVariable ("BRALENIA_SERVER_DATA");
var statePath = string.IsNullOrEmpty (dataDir) ? null : Path.Combine (dataDir, "state.json");
var state = statePath != null && File.Exists (statePath) ? JsonSerializer.Deserialize<State> (File.ReadAllText (statePath), jsonOptions)! : new State ();
// When each ISBN's current lookup started: vendors answer delayMs after it (fetched/expected).
var lookups = new ConcurrentDictionary<string, DateTimeOffset> ();
const int WatchPageSize = 10;

var app = builder.Build ();

// One line per request, with the status it got.
app.Use (async (ctx, next) =>
{
	await next (ctx);
	Console.WriteLine ($"{ctx.Request.Method} {ctx.Request.Path}{ctx.Request.QueryString} -> {ctx.Response.StatusCode}");
});

// Every API call carries Mobile-Auth2; the pages a browser opens (connect) do not.
app.Use (async (ctx, next) =>
{
	var path = ctx.Request.Path.Value ?? "";
	if (path.StartsWith ("/v4/") && !path.StartsWith ("/v4/connect/") && !SignatureOk (ctx.Request.Headers["Mobile-Auth2"].ToString ()))
	{
		await Error (401, "Unauthorized", "Missing or bad Mobile-Auth2 signature.").ExecuteAsync (ctx);
		return;
	}
	await next (ctx);
});

// The app reads the server's clock from the Date header (Kestrel adds it to every response).
app.MapMethods ("/", ["HEAD", "GET"], () => Results.Text ("BraleNia API stand-in\n"));

app.MapGet ("/v4/prices/sell/{isbn}", (HttpContext ctx, string isbn) =>
{
	if (ToIsbn13 (isbn) is not { } isbn13)
		return Error (400, "Invalid ISBN", $"\"{isbn}\" is not an ISBN.", ("isbn", "This value is not a valid ISBN."));
	var book = FindBook (isbn13);
	var all = ctx.Request.Query["vendors"] == "all";
	var vendors = catalog.Vendors.Where (v => v.Sells).ToList ();
	var answered = Answered (vendors, "sell:" + isbn13);
	// Best quote first; without vendors=all only the vendors that pay something.
	var prices = answered
		.Select (v => (Vendor: v, Price: book?.Sell.GetValueOrDefault (v.Id) ?? 0))
		.Where (it => all || it.Price > 0)
		.OrderByDescending (it => it.Price)
		.Select (it => (JsonNode) new JsonObject
		{
			["price"] = it.Price,
			["clickUrl"] = $"{Origin (ctx)}/exits/sell/{it.Vendor.Id}/{isbn13}",
			["vendor"] = VendorJson (it.Vendor),
		});
	return Json (new JsonObject
	{
		["fetched"] = answered.Count,
		["expected"] = vendors.Count,
		["book"] = BookJson (ctx, isbn13),
		["prices"] = new JsonArray (prices.ToArray ()),
	});
});

app.MapGet ("/v4/prices/buy/{isbn}", (HttpContext ctx, string isbn) =>
{
	if (ToIsbn13 (isbn) is not { } isbn13)
		return Error (400, "Invalid ISBN", $"\"{isbn}\" is not an ISBN.", ("isbn", "This value is not a valid ISBN."));
	var book = FindBook (isbn13);
	var vendors = catalog.Vendors.Where (v => v.Stores).ToList ();
	var answered = Answered (vendors, "buy:" + isbn13);
	// Cheapest first, price plus shipping, as the rows show it.
	var prices = (book?.Offers ?? [])
		.Select ((offer, index) => (Offer: offer, Index: index, Vendor: answered.FirstOrDefault (v => v.Id == offer.Vendor)))
		.Where (it => it.Vendor != null)
		.OrderBy (it => it.Offer.Price + it.Offer.Shipping)
		.Select (it => (JsonNode) new JsonObject
		{
			["price"] = it.Offer.Price,
			["shipping"] = it.Offer.Shipping,
			["sellerName"] = it.Offer.Seller,
			["vendor"] = VendorJson (it.Vendor!),
			["type"] = it.Offer.Type,
			["rentalTerm"] = it.Offer.RentalTerm,
			["condition"] = it.Offer.Condition,
			["marketplaceName"] = it.Offer.Marketplace,
			["url"] = $"{Origin (ctx)}/shop/{it.Vendor!.Id}/{isbn13}?offer={it.Index}",
			["clickUrl"] = $"{Origin (ctx)}/exits/buy/{it.Vendor!.Id}/{isbn13}?offer={it.Index}",
		});
	return Json (new JsonObject
	{
		["fetched"] = answered.Count,
		["expected"] = vendors.Count,
		["book"] = BookJson (ctx, isbn13),
		["prices"] = new JsonArray (prices.ToArray ()),
	});
});

app.MapPost ("/v4/users", async (HttpContext ctx) =>
{
	var body = await Body (ctx);
	var email = Str (body, "email");
	var password = Str (body, "password");
	var violations = CheckCredentials (email, password);
	lock (state)
	{
		if (violations.Length == 0 && FindAccount (email) != null)
			violations = [("email", "This email is already registered.")];
		if (violations.Length > 0)
			return Error (400, "Sign up failed", violations[0].Message, violations);
		var account = new Account ($"{state.NextId++}", email, HashPassword (password), null);
		state.Accounts.Add (account);
		Save ();
		Console.WriteLine ($"Signed up {email} (id {account.Id})");
		return Json (UserJson (account), 201);
	}
});

app.MapPost ("/v4/auth", async (HttpContext ctx) =>
{
	var body = await Body (ctx);
	var email = Str (body, "username");
	var password = Str (body, "password");
	lock (state)
	{
		var account = FindAccount (email);
		if (account?.PasswordHash == null || !PasswordOk (account.PasswordHash, password))
			return Error (401, "Log in failed", "Invalid email or password.", ("password", "Invalid email or password."));
		return Json (new JsonObject { ["token"] = NewToken (account) });
	}
});

app.MapGet ("/v4/auth", (HttpContext ctx) =>
	Caller (ctx) is { } account ? Json (UserJson (account)) : Unauthorized ());

// Google: the id token as the app sends it; its e-mail is read from the JWT payload (the
// signature is not checked: no Google keys here), or the token is the e-mail itself.
app.MapPost ("/v4/oauth/mobile/google", async (HttpContext ctx) =>
{
	var token = Str (await Body (ctx), "token");
	var email = token.Split ('.') is { Length: 3 } parts ? JwtEmail (parts[1]) : token;
	if (email == null || !IsEmail (email))
		return Error (401, "Google Sign In", "The Google id token was not accepted.");
	return Json (new JsonObject { ["token"] = SocialLogin (email, null, "google") });
});

app.MapPost ("/v4/oauth/mobile/apple", async (HttpContext ctx) =>
{
	var body = await Body (ctx);
	var userId = Str (body, "userId");
	if (userId.Length == 0 || Str (body, "token").Length == 0)
		return Error (401, "Apple Sign In", "The Apple credentials were not accepted.");
	return Json (new JsonObject { ["token"] = SocialLogin (null, "apple:" + userId, "apple") });
});

app.MapDelete ("/v4/users/{id}", (HttpContext ctx, string id) =>
{
	if (Caller (ctx) is not { } account)
		return Unauthorized ();
	if (account.Id != id)
		return Error (403, "Forbidden", "You can delete only your own account.");
	lock (state)
	{
		state.Accounts.Remove (account);
		foreach (var key in state.Tokens.Where (it => it.Value == id).Select (it => it.Key).ToList ())
			state.Tokens.Remove (key);
		state.Watches.RemoveAll (it => it.AccountId == id);
		Save ();
	}
	Console.WriteLine ($"Deleted account {account.Email ?? account.External} (id {id})");
	return Results.NoContent ();
});

app.MapPost ("/v4/reset_password", async (HttpContext ctx) =>
{
	var email = Str (await Body (ctx), "email");
	if (!IsEmail (email))
		return Error (400, "Reset password failed", "Enter a valid email.", ("email", "This value is not a valid email address."));
	bool known;
	lock (state)
		known = FindAccount (email) != null;
	Record ("reset_password", new JsonObject { ["email"] = email, ["known"] = known },
		known ? $"Password reset e-mail sent to {email}" : $"Password reset asked for {email}: no such account, nothing sent");
	return Json (new JsonObject ());
});

app.MapPost ("/v4/contacts", async (HttpContext ctx) =>
{
	var body = await Body (ctx);
	var (name, email, comments) = (Str (body, "fullName"), Str (body, "email"), Str (body, "comments"));
	var violations = new List<(string, string)> ();
	if (name.Length == 0)
		violations.Add (("fullName", "This value should not be blank."));
	if (!IsEmail (email))
		violations.Add (("email", "This value is not a valid email address."));
	if (comments.Length == 0)
		violations.Add (("comments", "This value should not be blank."));
	if (violations.Count > 0)
		return Error (400, "Message not sent", violations[0].Item2, violations.ToArray ());
	Record ("contact", body, $"Contact message from {name} <{email}>:\n{comments}");
	return Json (new JsonObject (), 201);
});

app.MapPost ("/v4/bookshelf", async (HttpContext ctx) =>
{
	var body = await Body (ctx);
	var email = Str (body, "email");
	var isbns = (body["isbns"] as JsonArray ?? []).Select (it => ToIsbn13 (it?.ToString () ?? "")).ToList ();
	if (!IsEmail (email))
		return Error (400, "Bookshelf not sent", "Your email is incorrect", ("email", "This value is not a valid email address."));
	if (isbns.Count == 0 || isbns.Any (it => it == null))
		return Error (400, "Bookshelf not sent", "The list of ISBNs is empty or not valid.", ("isbns", "This value is not valid."));
	var lines = isbns.Select (it => $"  {it}  {FindBook (it!)?.Title ?? "(unknown book)"}  best offer: {BestOffer (it!)?.Price.ToString ("0.00") ?? "none"}");
	// The bookshelf is only printed and kept in state.Requests; no e-mail is sent to the address
	// given.
	Record ("bookshelf", body, $"Bookshelf e-mailed to {email}:\n{string.Join ("\n", lines)}");
	return Json (new JsonObject ());
});

app.MapPost ("/v4/watches", async (HttpContext ctx) =>
{
	if (Caller (ctx) is not { } account)
		return Unauthorized ();
	var isbn = Str (await Body (ctx), "isbn13");
	if (ToIsbn13 (isbn) is not { } isbn13)
		return Error (400, "Invalid ISBN", $"\"{isbn}\" is not an ISBN.", ("isbn13", "This value is not a valid ISBN."));
	lock (state)
	{
		if (state.Watches.FirstOrDefault (it => it.AccountId == account.Id && it.Isbn13 == isbn13) is { } existing)
			return Json (WatchJson (ctx, existing));
		var watch = new Watch ($"{state.NextId++}", account.Id, isbn13, DateTimeOffset.UtcNow);
		state.Watches.Add (watch);
		Save ();
		return Json (WatchJson (ctx, watch), 201);
	}
});

// The account's sell watches, newest first, WatchPageSize a page (pages from 1).
app.MapGet ("/v4/watches", (HttpContext ctx) =>
{
	if (Caller (ctx) is not { } account)
		return Unauthorized ();
	var page = int.TryParse (ctx.Request.Query["page"], out var p) && p > 0 ? p : 1;
	var type = ctx.Request.Query["type"].ToString () is { Length: > 0 } t ? t : "sell";
	List<Watch> watches;
	lock (state)
		watches = type == "sell" ? state.Watches.Where (it => it.AccountId == account.Id).OrderByDescending (it => it.Added).ThenByDescending (it => int.Parse (it.Id)).ToList () : [];
	var list = watches.Skip ((page - 1) * WatchPageSize).Take (WatchPageSize).Select (it => (JsonNode) WatchJson (ctx, it));
	return Json (new JsonObject { ["list"] = new JsonArray (list.ToArray ()), ["total"] = watches.Count });
});

app.MapDelete ("/v4/watches/{id}", (HttpContext ctx, string id) =>
{
	if (Caller (ctx) is not { } account)
		return Unauthorized ();
	lock (state)
	{
		if (state.Watches.RemoveAll (it => it.Id == id && it.AccountId == account.Id) == 0)
			return Error (404, "Not found", "No such book on your bookshelf.");
		Save ();
	}
	return Results.NoContent ();
});

// The web logins: the provider's page is skipped; the server signs in (or up) the provider's
// account and sends the browser to the return URL with "~token~" filled in.
app.MapGet ("/v4/connect/{provider}", (HttpContext ctx, string provider) =>
{
	if (provider is not ("amazon" or "twitter" or "facebook"))
		return Error (404, "Not found", $"No connect page for {provider}.");
	var returnTo = ctx.Request.Query["_return_to"].ToString () is { Length: > 0 } r ? r : ctx.Request.Query["return_url"].ToString ();
	if (returnTo.Length == 0)
		return Html ($"Sign in with {provider}", $"<p>Continue the {provider} sign-in from the BraleNia app.</p>");
	if (!Uri.TryCreate (returnTo, UriKind.Absolute, out _) || !returnTo.Contains ("~token~"))
		return Error (400, "Bad return URL", "The return URL must be absolute and hold ~token~.");
	var token = SocialLogin ($"user@{provider}.example", null, provider);
	return Results.Redirect (returnTo.Replace ("~token~", Uri.EscapeDataString (token)));
});

// Vendor links: the exit counts nothing here and sends the browser on to the vendor's page.
app.MapGet ("/exits/{kind}/{vendor}/{isbn}", (HttpContext ctx, string kind, string vendor, string isbn) =>
	Results.Redirect ($"{Origin (ctx)}/shop/{vendor}/{isbn}{(kind == "sell" ? "?sell=1" : ctx.Request.QueryString.Value)}"));

app.MapGet ("/shop/{vendorId}/{isbn}", (HttpContext ctx, string vendorId, string isbn) =>
{
	var vendor = catalog.Vendors.FirstOrDefault (v => v.Id == vendorId);
	var isbn13 = ToIsbn13 (isbn);
	if (vendor == null || isbn13 == null)
		return Error (404, "Not found", "No such vendor or book.");
	var title = FindBook (isbn13)?.Title ?? $"ISBN {isbn13}";
	if (ctx.Request.Query["sell"] == "1")
	{
		var quote = FindBook (isbn13)?.Sell.GetValueOrDefault (vendor.Id) ?? 0;
		return Html ($"{vendor.Name}: sell {title}", quote > 0 ? $"<p>{vendor.Name} buys <b>{title}</b> (ISBN {isbn13}) for ${quote:0.00}.</p>" : $"<p>{vendor.Name} is not buying {title}.</p>");
	}
	var offer = int.TryParse (ctx.Request.Query["offer"], out var i) && FindBook (isbn13) is { } b && i >= 0 && i < b.Offers.Length && b.Offers[i].Vendor == vendor.Id ? b.Offers[i] : null;
	if (offer == null)
		return Html ($"{vendor.Name}: {title}", $"<p>{vendor.Name} has no offer for {title}.</p>");
	var rent = offer.Type == "Rent" ? $", {offer.RentalTerm}-day rental" : "";
	return Html ($"{vendor.Name}: {title}", $"<p><b>{title}</b> (ISBN {isbn13}), {offer.Condition}{rent}: ${offer.Price:0.00} + ${offer.Shipping:0.00} shipping, sold by {offer.Seller}.</p>");
});

// Covers: a plain PNG in the book's colour, as tall as the "_SL{n}_" size asks.
app.MapGet ("/covers/{file}", (string file) =>
{
	var height = Regex.Match (file, @"_SL(\d+)_") is { Success: true } m ? Math.Clamp (int.Parse (m.Groups[1].Value), 16, 500) : 200;
	var hash = SHA256.HashData (Encoding.UTF8.GetBytes (file.Split ('.')[0]));
	return Results.Bytes (Png (height * 2 / 3, height, hash[0], hash[1], hash[2]), "image/png");
});

app.Start ();
foreach (var address in app.Services.GetRequiredService<IServer> ().Features.Get<IServerAddressesFeature> ()!.Addresses)
	Console.WriteLine ($"BraleNia API stand-in listening on {address} (set BRALENIA_API_ORIGIN={address} for the app)");
app.WaitForShutdown ();
return 0;

bool SignatureOk (string sign)
{
	// base64 of: 8 bytes of Unix time (little-endian), ':', hex of the first 5 bytes of its HMACSHA256.
	try
	{
		var bytes = Convert.FromBase64String (sign.PadRight ((sign.Length + 3) / 4 * 4, '='));
		if (bytes.Length != 19 || bytes[8] != ':')
			return false;
		var mac = HMACSHA256.HashData (Encoding.UTF8.GetBytes (secret), bytes[..8]);
		if (Encoding.ASCII.GetString (bytes, 9, 10) != Convert.ToHexStringLower (mac[..5]))
			return false;
		return Math.Abs (DateTimeOffset.UtcNow.ToUnixTimeSeconds () - BitConverter.ToInt64 (bytes, 0)) <= 60;
	}
	catch (FormatException)
	{
		return false;
	}
}

// The vendors that have answered the current lookup of this ISBN; a lookup lasts 5 minutes.
List<Vendor> Answered (List<Vendor> vendors, string key)
{
	var now = DateTimeOffset.UtcNow;
	var started = lookups.AddOrUpdate (key, now, (_, old) => now - old > TimeSpan.FromMinutes (5) ? now : old);
	return vendors.Where (v => (now - started).TotalMilliseconds >= v.DelayMs).ToList ();
}

Book? FindBook (string isbn13) => catalog.Books.FirstOrDefault (b => b.Isbn13 == isbn13);

(decimal Price, Vendor Vendor)? BestOffer (string isbn13) =>
	FindBook (isbn13)?.Sell.Where (it => it.Value > 0).OrderByDescending (it => it.Value)
		.Select (it => ((decimal, Vendor)?) (it.Value, catalog.Vendors.First (v => v.Id == it.Key))).FirstOrDefault ();

string Origin (HttpContext ctx) => $"{ctx.Request.Scheme}://{ctx.Request.Host}";

// A book the catalog does not know comes back with its ISBNs only, and no vendor pays for it.
JsonObject BookJson (HttpContext ctx, string isbn13)
{
	var book = FindBook (isbn13);
	var cover = book?.Cover is { } path && path.StartsWith ('/') ? Origin (ctx) + path : book?.Cover;
	var amazon = book?.Offers.Where (o => o.Type == "Buy" && catalog.Vendors.Any (v => v.Id == o.Vendor && v.Slug == "amazon")).Select (o => o.Price).DefaultIfEmpty (0).Min () ?? 0;
	return new JsonObject
	{
		["isbn10"] = book != null ? book.Isbn10 : Isbn10 (isbn13),
		["isbn13"] = isbn13,
		["title"] = book?.Title ?? "",
		["author"] = new JsonArray ((book?.Authors ?? []).Select (a => (JsonNode) a).ToArray ()),
		["image"] = cover,
		["amazonsalesrank"] = book?.SalesRank ?? 0,
		["amazonlowestprice"] = amazon,
	};
}

JsonObject VendorJson (Vendor v) => new () { ["id"] = v.Id, ["name"] = v.Name, ["slug"] = v.Slug };

JsonObject UserJson (Account a) => new () { ["id"] = a.Id, ["email"] = a.Email, ["status"] = "active", ["proStatus"] = "none" };

JsonObject WatchJson (HttpContext ctx, Watch w)
{
	var best = BestOffer (w.Isbn13);
	return new JsonObject
	{
		["id"] = w.Id,
		["isbn13"] = w.Isbn13,
		["type"] = "sell",
		["book"] = BookJson (ctx, w.Isbn13),
		["bestOffer"] = best is { } b ? new JsonObject { ["price"] = b.Price, ["vendor"] = VendorJson (b.Vendor) } : null,
	};
}

Account? FindAccount (string? email) =>
	state.Accounts.FirstOrDefault (a => a.Email != null && string.Equals (a.Email, email, StringComparison.OrdinalIgnoreCase));

// The account behind the Bearer token, or null.
Account? Caller (HttpContext ctx)
{
	var auth = ctx.Request.Headers.Authorization.ToString ();
	if (!auth.StartsWith ("Bearer "))
		return null;
	lock (state)
		return state.Tokens.TryGetValue (auth[7..].Trim (), out var id) ? state.Accounts.FirstOrDefault (a => a.Id == id) : null;
}

string NewToken (Account account)
{
	var token = Convert.ToHexStringLower (RandomNumberGenerator.GetBytes (24));
	lock (state)
	{
		state.Tokens[token] = account.Id;
		Save ();
	}
	return token;
}

// Signs in the account with this e-mail (or external id), creating it on first use.
string SocialLogin (string? email, string? external, string provider)
{
	Account account;
	lock (state)
	{
		account = email != null ? FindAccount (email) : state.Accounts.FirstOrDefault (a => a.External == external);
		if (account == null)
		{
			account = new Account ($"{state.NextId++}", email, null, external);
			state.Accounts.Add (account);
		}
	}
	Console.WriteLine ($"Signed in with {provider}: {email ?? external} (id {account.Id})");
	return NewToken (account);
}

(string Path, string Message)[] CheckCredentials (string email, string password)
{
	var violations = new List<(string, string)> ();
	if (!IsEmail (email))
		violations.Add (("email", "This value is not a valid email address."));
	if (password.Length < 6)
		violations.Add (("password", "The password must be at least 6 characters long."));
	return violations.ToArray ();
}

void Record (string kind, JsonObject body, string text)
{
	lock (state)
	{
		state.Requests.Add (new JsonObject { ["kind"] = kind, ["time"] = DateTimeOffset.UtcNow, ["body"] = body.DeepClone () });
		Save ();
	}
	Console.WriteLine ($"[{kind}] {text}");
}

void Save ()
{
	if (statePath == null)
		return;
	Directory.CreateDirectory (dataDir!);
	File.WriteAllText (statePath, JsonSerializer.Serialize (state, jsonOptions));
}

static bool IsEmail (string email) => Regex.IsMatch (email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");

static string HashPassword (string password)
{
	var salt = RandomNumberGenerator.GetBytes (16);
	return Convert.ToHexString (salt) + ":" + Convert.ToHexString (Rfc2898DeriveBytes.Pbkdf2 (password, salt, 10000, HashAlgorithmName.SHA256, 32));
}

static bool PasswordOk (string hash, string password)
{
	var parts = hash.Split (':');
	var expected = Rfc2898DeriveBytes.Pbkdf2 (password, Convert.FromHexString (parts[0]), 10000, HashAlgorithmName.SHA256, 32);
	return CryptographicOperations.FixedTimeEquals (expected, Convert.FromHexString (parts[1]));
}

static string? JwtEmail (string payload)
{
	try
	{
		var text = payload.Replace ('-', '+').Replace ('_', '/');
		var json = JsonNode.Parse (Convert.FromBase64String (text.PadRight ((text.Length + 3) / 4 * 4, '=')));
		return json?["email"]?.GetValue<string> ();
	}
	catch (Exception e) when (e is FormatException or JsonException or InvalidOperationException)
	{
		return null;
	}
}

// ISBN-13 (978/979) or ISBN-10 with a valid check digit, as 13 digits; else null.
static string? ToIsbn13 (string text)
{
	var s = text.Replace ("-", "").Replace (" ", "").ToUpperInvariant ();
	if (Regex.IsMatch (s, @"^\d{9}[\dX]$"))
	{
		var sum = s.Select ((ch, i) => (ch == 'X' ? 10 : ch - '0') * (10 - i)).Sum ();
		return sum % 11 == 0 ? Isbn13Of ("978" + s[..9]) : null;
	}
	return Regex.IsMatch (s, @"^97[89]\d{10}$") && Isbn13Of (s[..12]) == s ? s : null;
}

static string Isbn13Of (string first12) =>
	first12 + (10 - first12.Select ((ch, i) => (ch - '0') * (i % 2 == 0 ? 1 : 3)).Sum () % 10) % 10;

static string? Isbn10 (string isbn13)
{
	if (!isbn13.StartsWith ("978"))
		return null;
	var check = (11 - isbn13[3..12].Select ((ch, i) => (ch - '0') * (10 - i)).Sum () % 11) % 11;
	return isbn13[3..12] + (check == 10 ? "X" : check.ToString ());
}

IResult Json (JsonNode node, int status = 200) =>
	Results.Text (node.ToJsonString (relaxedJson), "application/json; charset=utf-8", Encoding.UTF8, status);

// The error body the app shows: title, description and the fields' violations.
IResult Error (int status, string title, string description, params (string Path, string Message)[] violations) =>
	Json (new JsonObject
	{
		["title"] = title,
		["description"] = description,
		["violations"] = new JsonArray (violations.Select (v => (JsonNode) new JsonObject
		{
			["propertyPath"] = v.Path,
			["message"] = v.Message,
			["code"] = "invalid",
		}).ToArray ()),
	}, status);

IResult Unauthorized () => Error (401, "Unauthorized", "Log in again: the session token is missing or not valid.");

static IResult Html (string title, string body) =>
	Results.Content ($"<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>{title}</title></head><body><h1>{title}</h1>{body}</body></html>", "text/html; charset=utf-8");

static async Task<JsonObject> Body (HttpContext ctx)
{
	try
	{
		return JsonNode.Parse (await new StreamReader (ctx.Request.Body).ReadToEndAsync ()) as JsonObject ?? new JsonObject ();
	}
	catch (JsonException)
	{
		return new JsonObject ();
	}
}

static string Str (JsonObject o, string key) => o[key] is JsonValue v && v.TryGetValue (out string? s) ? s.Trim () : "";

static byte[] Png (int width, int height, byte r, byte g, byte b)
{
	var raw = new byte[height * (1 + width * 3)];
	for (var y = 0; y < height; y++)
		for (var x = 0; x < width; x++)
		{
			var i = y * (1 + width * 3) + 1 + x * 3;
			(raw[i], raw[i + 1], raw[i + 2]) = (r, g, b);
		}
	using var zipped = new MemoryStream ();
	using (var z = new ZLibStream (zipped, CompressionLevel.Optimal))
		z.Write (raw);
	using var png = new MemoryStream ();
	png.Write ([137, 80, 78, 71, 13, 10, 26, 10]);
	void Chunk (string type, byte[] data)
	{
		var typed = Encoding.ASCII.GetBytes (type).Concat (data).ToArray ();
		uint crc = 0xFFFFFFFF;
		foreach (var d in typed)
		{
			crc ^= d;
			for (var k = 0; k < 8; k++)
				crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
		}
		png.Write (BigEndian ((uint) data.Length));
		png.Write (typed);
		png.Write (BigEndian (~crc));
	}
	Chunk ("IHDR", [.. BigEndian ((uint) width), .. BigEndian ((uint) height), 8, 2, 0, 0, 0]);
	Chunk ("IDAT", zipped.ToArray ());
	Chunk ("IEND", []);
	return png.ToArray ();
}

static byte[] BigEndian (uint value) => [(byte) (value >> 24), (byte) (value >> 16), (byte) (value >> 8), (byte) value];

record Vendor (string Id, string Name, string Slug, bool Sells, bool Stores, int DelayMs);

record Offer (string Vendor, string Type, string Condition, decimal Price, decimal Shipping, int RentalTerm, string Seller, string Marketplace);

record Book (string? Isbn10, string Isbn13, string Title, string[] Authors, int SalesRank, string? Cover, Dictionary<string, decimal> Sell, Offer[] Offers);

record Catalog (Vendor[] Vendors, Book[] Books);

record Account (string Id, string? Email, string? PasswordHash, string? External);

record Watch (string Id, string AccountId, string Isbn13, DateTimeOffset Added);

class State
{
	public int NextId = 1;
	public List<Account> Accounts = [];
	public Dictionary<string, string> Tokens = [];
	public List<Watch> Watches = [];
	public List<JsonObject> Requests = [];
}
