/*
 * Fills a result page with a book's header data and handles the page actions that result-page
 * controllers share. ResultPageAction carries one Codes value plus only the payload that code
 * needs, and its static factories build it. DefaultReaction switches on that code and runs the
 * matching callback supplied by the subclass. Its bool tells whether a Close, NewScan or footer
 * callback handled the action.
 */
using Utils;
using Services;

namespace BraleNia;

internal abstract class BaseResultPageController
{
    /// <summary>
    /// Kept protected, unlike the other services, so subclasses can reach the page activator
    /// directly.
    /// </summary>
    protected readonly IPageActivator _pageActivator;
    private readonly ICopyPasteService _copyPasteService;
    private readonly IToastService _toastService;
    private readonly BraleniaAnalytics _braleniaAnalytics;

    protected BaseResultPageController(IPageActivator pageActivator, ICopyPasteService copyPasteService, IToastService toastService, BraleniaAnalytics braleniaAnalytics)
    {
        _pageActivator = pageActivator;
        _copyPasteService = copyPasteService;
        _toastService = toastService;
        _braleniaAnalytics = braleniaAnalytics;
    }

    protected void SetupPageByBook(IResultPage resultPage, BookDto book)
    {
        resultPage.BookTitle = book.title;
        // Only the first author is shown. An empty author sequence makes FirstOrDefault yield
        // null, which is then handed to OrNA.
        resultPage.Authors = book.author.FirstOrDefault().OrNA();
        resultPage.ISBN10 = book.isbn10;
        resultPage.ISBN13 = book.isbn13;
        resultPage.AmazonSaleRank = book.amazonsalesrank.ToRankOrNA();
        resultPage.AmazonLowPrice = book.amazonlowestprice.ToUsdOrNA();
        resultPage.SetImageUrl(book.image);
        // The header fields are set above and ClearItems runs last. No item rows are added here.
        resultPage.ClearItems();
    }

    /// <summary>
    /// Returns true after running close or newScan, and returns the TryMatch result for footer
    /// codes. It returns false for CopyText and for every code not listed, such as BuyItem,
    /// SellItem or SwitchRent.
    /// </summary>
    protected bool DefaultReaction(ResultPageAction action, Action close, Action newScan, Action footerOpenSell, Action footerOpenBuy, Action footerOpenRent, Action footerOpenBookshelf)
    {
        switch (action.Code)
        {
            case ResultPageAction.Codes.Close:
                close();
                return true;
            case ResultPageAction.Codes.NewScan:
                // The analytics event is sent before the newScan callback runs.
                _braleniaAnalytics.OffersNewScan();
                newScan();
                return true;
            case ResultPageAction.Codes.Footer:
                return FooterActionUtils.TryMatch(action.FooterCode, footerOpenSell, footerOpenBuy, footerOpenRent, footerOpenBookshelf);
            case ResultPageAction.Codes.CopyText:
                // The null-forgiving operator assumes the action came from CopyText(text), the
                // only factory that sets TextToCopy.
                _copyPasteService.Text = action.TextToCopy!;
                _toastService.Show("Copied");
                return false;
        }
        return false;
    }
}

public class ResultPageAction
{
    public readonly Codes Code;
    public readonly BuyPriceDto? BuyPrice;
    public readonly SellPriceDto? SellPrice;

    /// <summary>
    /// Only for <see cref="Codes.CopyText"/> action code
    /// </summary>
    public readonly string? TextToCopy;

    public readonly FooterAction.Codes FooterCode;

    /// <summary>
    /// Optional arguments let each factory set just its own payload. Fields a factory skips stay
    /// null, and FooterCode stays None.
    /// </summary>
    public ResultPageAction(Codes code, SellPriceDto? sellPrice = null, BuyPriceDto? buyPrice = null, string? textToCopy = null, FooterAction.Codes footerCode = FooterAction.Codes.None)
    {
        Code = code;
        BuyPrice = buyPrice;
        SellPrice = sellPrice;
        TextToCopy = textToCopy;
        FooterCode = footerCode;
    }

    public static ResultPageAction Close() => new(Codes.Close);
    public static ResultPageAction Footer(FooterAction.Codes footerAction) => new(Codes.Footer, footerCode: footerAction);

    public static ResultPageAction NewScan() => new(Codes.NewScan);
    public static ResultPageAction Sell(SellPriceDto sellPrice) => new(Codes.SellItem, sellPrice: sellPrice);
    public static ResultPageAction Buy(BuyPriceDto buyPrice) => new(Codes.BuyItem, buyPrice: buyPrice);
    public static ResultPageAction AddToBookshelf() => new(Codes.AddToBookshelf);
    public static ResultPageAction RemoveFromBookshelf() => new(Codes.RemoveFromBookshelf);
    public static ResultPageAction SwitchBuy() => new(Codes.SwitchBuy);
    public static ResultPageAction SwitchRent() => new(Codes.SwitchRent);

    internal static ResultPageAction CopyText(string text) => new(Codes.CopyText, textToCopy: text);

    public enum Codes
    {
        Close,
        Footer,
        NewScan,
        BuyItem,
        SellItem,
        AddToBookshelf,
        RemoveFromBookshelf,
        SwitchBuy,
        SwitchRent,
        CopyText,
    }
}
