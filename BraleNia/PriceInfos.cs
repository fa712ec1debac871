/*
 * Immutable holders for book prices. A best sell offer pairs a book with a vendor slug and a
 * price. The sell and buy infos each pair a DTO with an Expired time.
 */
using System;
using Widgets.Core;

namespace BraleNia;

public class BestSellOfferInfo
{
    public readonly BookDto Book;
    public readonly string VendorSlug;
    public readonly float Price;

    public BestSellOfferInfo(BookDto book, string vendorSlug, float price)
    {
        Book = book;
        VendorSlug = vendorSlug;
        Price = price;
    }
}

public class BookSellPriceInfo
{
    public readonly DateTimeOffset Expired;
    public readonly SellDto Dto;

    public BookSellPriceInfo(
        DateTimeOffset expired,
        SellDto dto)
    {
        Expired = expired;
        Dto = dto;
    }
}

public class BookBuyPriceInfo
{
    public readonly DateTimeOffset Expired;
    public readonly BuyDto Dto;

    public BookBuyPriceInfo(
        DateTimeOffset expired,
        BuyDto dto)
    {
        Expired = expired;
        Dto = dto;
    }
}
