/*
 * Immutable action value the contact page reports, made of a Code and a footer code. The private
 * constructor means the static factories are the only way to build one. Every factory except
 * Footer leaves FooterCode at None.
 */
namespace BraleNia;

public class ContactPageAction
{
    public readonly Codes Code;
    /// <summary>
    /// Holds the tapped footer code only when Code is Footer. For every other code it stays
    /// FooterAction.Codes.None.
    /// </summary>
    public readonly FooterAction.Codes FooterCode;

    /// <summary>
    /// The footer code defaults to None, so the non-footer factories pass only their own code.
    /// </summary>
    private ContactPageAction(Codes code, FooterAction.Codes footerCode = FooterAction.Codes.None)
    {
        Code = code;
        FooterCode = footerCode;
    }

    public static ContactPageAction Close() => new(Codes.Close);
    public static ContactPageAction HardwareBack() => new(Codes.HardwareBack);
    public static ContactPageAction Footer(FooterAction.Codes code) => new(Codes.Footer, code);
    public static ContactPageAction OpenEmail() => new(Codes.OpenEmail);

    public static ContactPageAction Facebook() => new(Codes.Facebook);
    public static ContactPageAction Twitter() => new(Codes.Twitter);
    public static ContactPageAction Youtube() => new(Codes.Youtube);
    public static ContactPageAction Tiktok() => new(Codes.Tiktok);
    public static ContactPageAction Instagram() => new(Codes.Instagram);


    public enum Codes
    {
        Close,
        HardwareBack,
        OpenHome,
        Footer,
        OpenEmail,

        Facebook,
        Twitter,
        Youtube,
        Tiktok,
        Instagram,
    }
}
