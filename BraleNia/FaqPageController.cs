/*
 * Activates the FAQ page, sets its version label to " ver. " followed by the platform app version,
 * then awaits actions until one ends the run. Close and HardwareBack both call onClose, and
 * OpenHome calls onHome. Footer taps go to FooterActionUtils.TryMatch with null where the email
 * controller passes its FAQ callback.
 */
using System;
using System.Threading.Tasks;
using Services;

namespace BraleNia;

internal class FaqPageController
{
    private readonly IPageActivator _pageActivator;
    private readonly IPlatformInfo _platformInfo;

    public FaqPageController(IPageActivator pageActivator, IPlatformInfo platformInfo)
    {
        _pageActivator = pageActivator;
        _platformInfo = platformInfo;
    }

    internal async Task RunAsync(Action onClose, Action onHome, Action onBookshelf, Action onContact, Action openLogin)
    {
        var page = _pageActivator.ActivateFaqPage();

        page.Version = " ver. " + _platformInfo.GetAppVersion();

        while (page.IsActive)
        {
            var action = await page.GetActionAsync2();
            // Null actions are skipped and the page keeps waiting.
            if (action == null) continue;
            switch (action.Code)
            {
                case FaqPageAction.Codes.Close:
                case FaqPageAction.Codes.HardwareBack:
                    onClose();
                    return;

                case FaqPageAction.Codes.OpenHome:
                    onHome();
                    return;

                case FaqPageAction.Codes.Footer:
                    // The run ends only when TryMatch returns true; otherwise the tap is ignored.
                    if (FooterActionUtils.TryMatch(action.FooterCode, onBookshelf, null, onContact, openLogin)) return;
                    break;
            }
        }
    }
}
