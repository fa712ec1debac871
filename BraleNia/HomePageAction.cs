/*
 * A single home-page user action: a code says what happened, a footer code is carried only by
 * Footer actions, and an ISBN only by ScanISBN actions, as the factory methods below set them.
 */
using Utils;

namespace BraleNia;

public class HomePageAction
{
    public enum Codes
    {
        ScanISBN,
        TextISBN,
        HardwareBack,
        Footer,
        ToggleAutoAdding,
        ToggleSell,
        ToggleBuy,
        RequestCamera,
    }

    public readonly Codes Code;
    public readonly FooterAction.Codes FooterCode;
    /// <summary>
    /// Null for every code but ScanISBN; the controller dereferences it for ScanISBN without a
    /// check.
    /// </summary>
    public readonly ISBN13? Isbn;

    public HomePageAction(Codes code, FooterAction.Codes footerCode = FooterAction.Codes.None, ISBN13? isbn = null)
    {
        Code = code;
        FooterCode = footerCode;
        Isbn = isbn;
    }

    public static HomePageAction ScanISBN(ISBN13 isbn) => new(Codes.ScanISBN, isbn: isbn);
    
    public static HomePageAction TextISBN() => new(Codes.TextISBN);

    public static HomePageAction HardwareBack() => new(Codes.HardwareBack);

    public static HomePageAction Footer(FooterAction.Codes code) => new(Codes.Footer, code);

    public static HomePageAction ToggleAutoAdding() => new(Codes.ToggleAutoAdding);
    
    public static HomePageAction ToggleSell() => new(Codes.ToggleSell);
    
    public static HomePageAction ToggleBuy() => new(Codes.ToggleBuy);

    public static HomePageAction RequestCamera() => new(Codes.RequestCamera);
}
