/*
 * Drives the contact page by activating it and then awaiting its actions one at a time while it
 * stays active. Actions that leave the page call one of the completion callbacks passed to
 * RunAsync and then return. Social taps open a browser and keep the loop going.
 */
using System;
using System.Threading.Tasks;

namespace BraleNia;

internal class ContactPageController {
    private readonly IPageActivator _pageActivator;
    private readonly Services.IExternalAppService _externalAppService;
    private readonly Services.IToastService _toastService;

    public ContactPageController(
        IPageActivator pageActivator,
        Services.IExternalAppService externalAppService,
        Services.IToastService toastService
    ) {
        _pageActivator = pageActivator;
        _externalAppService = externalAppService;
        _toastService = toastService;
    }

    internal async Task RunAsync(
        Action completeWithClose,
        Action completeWithHome,
        Action completeWithBookshelf,
        Action completeWithFaq,
        Action openLogin,
        Action completeWithOpenEmail
    ) {
        var page = _pageActivator.ActivateContactPage();
        // The loop ends either by a return after a completion callback or when the page stops
        // being active. A null action matches no case and just loops again.
        while (page.IsActive) {
            var action = await page.GetActionAsync2();
            switch (action?.Code) {
                case ContactPageAction.Codes.Close:
                case ContactPageAction.Codes.HardwareBack:
                    completeWithClose();
                    return;
                case ContactPageAction.Codes.OpenEmail:
                    completeWithOpenEmail();
                    return;

                case ContactPageAction.Codes.OpenHome:
                    completeWithHome();
                    return;
                // No contact callback is passed, so a footer tap on the contact entry, or any code
                // TryMatch rejects, falls through to break and the page keeps waiting.
                case ContactPageAction.Codes.Footer:
                    if (action.FooterCode.TryMatch(completeWithBookshelf, completeWithFaq, null, openLogin)) {
                        return;
                    }

                    break;
                // Social links don't leave the page: after the browser opens, the loop awaits the
                // next action.
                case ContactPageAction.Codes.Facebook:
                    OpenSocial("https://www.facebook.com/BraleNia/");
                    break;
                case ContactPageAction.Codes.Instagram:
                    OpenSocial("https://www.instagram.com/braleniaapp/");
                    break;
                case ContactPageAction.Codes.Youtube:
                    OpenSocial("https://www.youtube.com/user/BraleNia");
                    break;
                case ContactPageAction.Codes.Tiktok:
                    OpenSocial("https://www.tiktok.com/@bralenia");
                    break;
                case ContactPageAction.Codes.Twitter:
                    OpenSocial("https://twitter.com/BraleNiaCom");
                    break;
            }
        }
    }

    private void OpenSocial(string url) {
        _externalAppService.OpenBrowser(url);
    }
}
