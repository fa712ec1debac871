/*
 * Immutable value describing what a vendor page asks for; the private constructor means instances
 * come only from the static factories, which set Code and, for Footer, also FooterCode.
 */
namespace BraleNia;

public class VendorPageAction
{
  public enum Codes
  {
    Close = 0,
    HardwareBack = 1,
    OpenHome = 2,
    Footer = 3,
    OpenBrowserApp = 4,
    Print = 5,
  }
  public readonly Codes Code;
  /// <summary>
  /// Url stays null for every factory shown here, since none passes one.
  /// </summary>
  public readonly string Url;
  public readonly FooterAction.Codes FooterCode;

  private VendorPageAction(Codes code, string? url = null, FooterAction.Codes footerCode = FooterAction.Codes.None)
  {
    Code = code;
    Url = url;
    FooterCode = footerCode;
  }

  public static VendorPageAction Close() => new(Codes.Close);
  public static VendorPageAction Footer(FooterAction.Codes footerCode) => new(Codes.Footer, null, footerCode);
  public static VendorPageAction Print() => new(Codes.Print);
}
