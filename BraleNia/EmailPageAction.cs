/*
 * Immutable action value the email page raises: a Code plus a FooterCode. Only the Footer factory
 * sets FooterCode, and it is None for all others. The private constructor limits creation to the
 * four factories.
 */
namespace BraleNia;

public class EmailPageAction
{
    public readonly Codes Code;
    public FooterAction.Codes FooterCode { get; }

    private EmailPageAction(Codes code, FooterAction.Codes footerCode = FooterAction.Codes.None)
    {
        Code = code;
        FooterCode = footerCode;
    }

    public static EmailPageAction Close() => new(Codes.Close);
    public static EmailPageAction HardwareBack() => new(Codes.HardwareBack);
    public static EmailPageAction Footer(FooterAction.Codes code) => new(Codes.Footer, code);
    public static EmailPageAction SendEmail() => new(Codes.SendEmail);

    public enum Codes
    {
        Close,
        HardwareBack,
        OpenHome,
        Footer,
        SendEmail
    }
}
