/*
 * Builds two mappers once, when the type initializes, and every call to GetMapper or
 * GetLoginDataMapper returns the same instance. Each starts from its own copy of the book mapper,
 * so both know BookDto, VendorDto and string lists. Price DTOs live only in the first mapper;
 * account, watch and error DTOs live only in the second. A deserializer reads a nested object or
 * list with GetField, which maps it through the same mapper, so every nested type needs its
 * converter in that mapper. Price entries are written back with only their numeric price, so after
 * a round trip their text is taken again from that number.
 */
#pragma warning disable CS1591

using System.Collections.Generic;
using System.Text.Json.Nodes;
using Services;

namespace BraleNia;

/// <summary>
/// The JSON of the API: GetMapper for prices (SellDto, BuyDto, and BookDto both ways, as it is
/// also kept in storage), GetLoginDataMapper for accounts, the bookshelf (watches) and error
/// bodies. Field names are the DTO constructor parameters; a missing field reads as null, 0 or "".
/// </summary>
public class ApiDataMapperProvider
{
	/// <summary>
	/// Static initializers run in textual order, so this mapper is built first; neither mapper
	/// depends on the other.
	/// </summary>
	private static readonly DataMapper _mapper = BuildMapper ();
	private static readonly DataMapper _loginDataMapper = BuildLoginDataMapper ();

	public IDataMapper GetMapper () => _mapper;

	public IDataMapper GetLoginDataMapper () => _loginDataMapper;

	/// <summary>
	/// The lambdas below run only when mapping, after all registrations are done. So a converter
	/// may name a type registered further down, as SellDto does with its price lists.
	/// </summary>
	private static DataMapper BuildMapper ()
	{
		var dataMapper = BuildBookDataMapper ();
		// Serializing writes book and prices through m.Get. Where no converter matches, Get yields
		// null and the field is written as JSON null.
		dataMapper.RegisterJsonObject<SellDto> (
			deserialize: m => new (
				fetched: m.GetField<int> ("fetched"),
				expected: m.GetField<int> ("expected"),
				book: m.GetField<BookDto> ("book"),
				prices: m.GetField<List<SellPriceDto>> ("prices")
			),
			serialize: (m, v) => new ()
			{
				["fetched"] = v.fetched,
				["expected"] = v.expected,
				["book"] = m.Get<JsonObject> (v.book),
				["prices"] = m.Get<JsonArray> (v.prices),
			}
		);
		// "price" is one JSON number, read twice: as the value and as the display text.
		dataMapper.RegisterJsonObject<SellPriceDto> (
			deserialize: m => new (
				price: m.GetField<float> ("price"),
				priceText: m.GetField<string> ("price"),
				clickUrl: m.GetField<string> ("clickUrl"),
				vendor: m.GetField<VendorDto> ("vendor")
			),
			serialize: (m, v) => new ()
			{
				["price"] = v.priceValue,
				["clickUrl"] = v.clickUrl,
				["vendor"] = m.Get<JsonObject> (v.vendor),
			}
		);
		// This has the same shape as SellDto; only the element type of prices differs, which is
		// why both list types are registered below.
		dataMapper.RegisterJsonObject<BuyDto> (
			deserialize: m => new (
				fetched: m.GetField<int> ("fetched"),
				expected: m.GetField<int> ("expected"),
				book: m.GetField<BookDto> ("book"),
				prices: m.GetField<List<BuyPriceDto>> ("prices")
			),
			serialize: (m, v) => new ()
			{
				["fetched"] = v.fetched,
				["expected"] = v.expected,
				["book"] = m.Get<JsonObject> (v.book),
				["prices"] = m.Get<JsonArray> (v.prices),
			}
		);
		// "price" and "rentalTerm" are each read as a number and as text.
		dataMapper.RegisterJsonObject<BuyPriceDto> (
			deserialize: m => new (
				price: m.GetField<float> ("price"),
				priceText: m.GetField<string> ("price"),
				shipping: m.GetField<float> ("shipping"),
				sellerName: m.GetField<string> ("sellerName"),
				vendor: m.GetField<VendorDto> ("vendor"),
				type: m.GetField<string> ("type"),
				rentalTermValue: m.GetField<float> ("rentalTerm"),
				rentalTerm: m.GetField<string> ("rentalTerm"),
				condition: m.GetField<string> ("condition"),
				marketplaceName: m.GetField<string> ("marketplaceName"),
				url: m.GetField<string> ("url"),
				clickUrl: m.GetField<string> ("clickUrl")
			),
			serialize: (m, v) => new ()
			{
				["price"] = v.priceValue,
				["shipping"] = v.shipping,
				["sellerName"] = v.sellerName,
				["vendor"] = m.Get<JsonObject> (v.vendor),
				["type"] = v.type,
				["rentalTerm"] = v.rentalTermValue,
				["condition"] = v.condition,
				["marketplaceName"] = v.marketplaceName,
				["url"] = v.url,
				["clickUrl"] = v.clickUrl,
			}
		);
		// These let GetField read a JSON array of prices into a list. Each element goes through
		// GetNode and the price converter above.
		dataMapper.RegisterJsonList<SellPriceDto> ();
		dataMapper.RegisterJsonList<BuyPriceDto> ();
		// With these, a reply without a prices field gives an empty list. For example,
		// {"fetched":1,"expected":3} maps to a SellDto whose prices list is empty.
		dataMapper.RegisterNull<List<SellPriceDto>> (m => new ());
		dataMapper.RegisterNull<List<BuyPriceDto>> (m => new ());
		return dataMapper;
	}

	private static DataMapper BuildLoginDataMapper ()
	{
		// This is a separate instance: it has the book and vendor converters but none of the price
		// DTOs. Mapping a SellDto through it finds no converter, and Get yields default.
		var dataMapper = BuildBookDataMapper ();
		dataMapper.RegisterJsonObject<TokenApiDto> (
			deserialize: m => new (
				token: m.GetField<string> ("token")
			),
			serialize: (m, v) => new ()
			{
				["token"] = v.Token,
			}
		);
		dataMapper.RegisterJsonObject<UserApiDto> (
			deserialize: m => new (
				id: m.GetField<string> ("id"),
				email: m.GetField<string> ("email"),
				status: m.GetField<string> ("status"),
				proStatus: m.GetField<string> ("proStatus")
			),
			serialize: (m, v) => new ()
			{
				["id"] = v.Id,
				["email"] = v.Email,
				["status"] = v.Status,
				["proStatus"] = v.ProStatus,
			}
		);
		// total is read from its own field and is not counted from list, so the two can differ.
		dataMapper.RegisterJsonObject<WatchlistListApiDto> (
			deserialize: m => new (
				list: m.GetField<List<WatchlistListApiDto.ItemDto>> ("list"),
				total: m.GetField<int> ("total")
			),
			serialize: (m, v) => new ()
			{
				["list"] = m.Get<JsonArray> (v.List),
				["total"] = v.Total,
			}
		);
		dataMapper.RegisterJsonObject<WatchlistListApiDto.ItemDto> (
			deserialize: m => new (
				id: m.GetField<string> ("id"),
				isbn13: m.GetField<string> ("isbn13"),
				type: m.GetField<string> ("type"),
				book: m.GetField<BookDto> ("book"),
				bestOffer: m.GetField<BestOfferDto> ("bestOffer")
			),
			serialize: (m, v) => new ()
			{
				["id"] = v.Id,
				["isbn13"] = v.Isbn13,
				["type"] = v.Type,
				["book"] = m.Get<JsonObject> (v.Book),
				["bestOffer"] = m.Get<JsonObject> (v.BestOffer),
			}
		);
		dataMapper.RegisterJsonObject<BestOfferDto> (
			deserialize: m => new (
				price: m.GetField<float> ("price"),
				vendor: m.GetField<VendorDto> ("vendor")
			),
			serialize: (m, v) => new ()
			{
				["price"] = v.Price,
				["vendor"] = m.Get<JsonObject> (v.Vendor),
			}
		);
		// The body of any non-2xx reply.
		dataMapper.RegisterJsonObject<ErrorWrapperApiDto> (
			deserialize: m => new (
				title: m.GetField<string> ("title"),
				description: m.GetField<string> ("description"),
				violations: m.GetField<List<ViolationApiDto>> ("violations")
			),
			serialize: (m, v) => new ()
			{
				["title"] = v.Title,
				["description"] = v.Description,
				["violations"] = m.Get<JsonArray> (v.Violations),
			}
		);
		dataMapper.RegisterJsonObject<ViolationApiDto> (
			deserialize: m => new (
				propertyPath: m.GetField<string> ("propertyPath"),
				message: m.GetField<string> ("message"),
				code: m.GetField<string> ("code")
			),
			serialize: (m, v) => new ()
			{
				["propertyPath"] = v.PropertyPath,
				["message"] = v.Message,
				["code"] = v.Code,
			}
		);
		// These are needed for the list field of WatchlistListApiDto and the violations field of
		// ErrorWrapperApiDto.
		dataMapper.RegisterJsonList<WatchlistListApiDto.ItemDto> ();
		dataMapper.RegisterJsonList<ViolationApiDto> ();
		// In this mapper, only the watch item list gets an empty-list default for a missing field.
		dataMapper.RegisterNull<List<WatchlistListApiDto.ItemDto>> (m => new ());
		return dataMapper;
	}

	/// <summary>
	/// The builtin converters with BookDto and VendorDto, which both mappers read.
	/// </summary>
	private static DataMapper BuildBookDataMapper ()
	{
		// A new DataMapper is made on every call, so the two mappers built from it share no
		// registrations.
		var dataMapper = new DataMapper ();
		// GetNode falls back to the builtin converters once a JSON value has been turned into a
		// string, double or bool. For example, a number field read as float goes through double
		// first.
		dataMapper.RegisterBuiltin ();
		// author is a JSON array of strings, read with the List<string> converters registered at
		// the end of this method.
		dataMapper.RegisterJsonObject<BookDto> (
			deserialize: m => new (
				isbn10: m.GetField<string> ("isbn10"),
				isbn13: m.GetField<string> ("isbn13"),
				title: m.GetField<string> ("title"),
				author: m.GetField<List<string>> ("author"),
				image: m.GetField<string> ("image"),
				amazonsalesrank: m.GetField<float> ("amazonsalesrank"),
				amazonlowestprice: m.GetField<float> ("amazonlowestprice")
			),
			serialize: (m, v) => new ()
			{
				["isbn10"] = v.isbn10,
				["isbn13"] = v.isbn13,
				["title"] = v.title,
				["author"] = m.Get<JsonArray> (v.author),
				["image"] = v.image,
				["amazonsalesrank"] = v.amazonsalesrank,
				["amazonlowestprice"] = v.amazonlowestprice,
			}
		);
		dataMapper.RegisterJsonObject<VendorDto> (
			deserialize: m => new (
				id: m.GetField<string> ("id"),
				name: m.GetField<string> ("name"),
				slug: m.GetField<string> ("slug")
			),
			serialize: (m, v) => new ()
			{
				["id"] = v.id,
				["name"] = v.name,
				["slug"] = v.slug,
			}
		);
		dataMapper.RegisterJsonList<string> ();
		// A missing list reads as an empty one (here and below), as the DTO constructors copy
		// their lists.
		dataMapper.RegisterNull<List<string>> (m => new ());
		return dataMapper;
	}
}
