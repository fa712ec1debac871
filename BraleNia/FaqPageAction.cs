/*
 * The action a FAQ page reports to its caller. Its constructor is private, so instances come only
 * from the static factories. FooterCode carries a value only for Footer actions and is None
 * otherwise.
 */
using Widgets.Core;
using Widgets.Ext;

namespace BraleNia;

public class FaqPageAction
{
    public readonly Codes Code;
    public readonly FooterAction.Codes FooterCode;

    private FaqPageAction(FaqPageAction.Codes code, FooterAction.Codes footerCode = FooterAction.Codes.None)
    {
        Code = code;
        FooterCode = footerCode;
    }
    
    public enum Codes
    {
        Close,
        HardwareBack,
        OpenHome,
        Footer,
    }

    public static FaqPageAction Close() =>
        new(FaqPageAction.Codes.Close);

    public static FaqPageAction HardwareBack() =>
        new(FaqPageAction.Codes.HardwareBack);

    public static FaqPageAction Footer(FooterAction.Codes footerCode) =>
        new(FaqPageAction.Codes.Footer, footerCode);
}
