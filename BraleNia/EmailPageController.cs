/*
 * Drives the email page. It activates the page, prefills name and email from settings, then loops
 * awaiting page actions until one ends the run through a completion callback. SendEmail validates
 * the form, showing a toast for the first field that fails. It then sends the message through the
 * API service and stores the name and email for the next visit. Only a successful send ends the
 * loop with completeWithSend; a failed send leaves the page open for another try.
 */
using System;
using System.Threading.Tasks;
using Services;
using Utils;

namespace BraleNia;

internal class EmailPageController
{
    private static readonly Logger Log = BraleNiaLoggerBuilder.Get();

    private readonly IPageActivator _pageActivator;
    private readonly IToastService _toastService;
    private readonly IPlatformInfo _platformInfo;
    private readonly BraleNiaApiService _apiService;
    private readonly SettingsController _settingsController;

    public EmailPageController(IPageActivator pageActivator, IToastService toastService, IPlatformInfo platformInfo,
        BraleNiaApiService apiService, SettingsController settingsController)
    {
        _pageActivator = pageActivator;
        _toastService = toastService;
        _platformInfo = platformInfo;
        _apiService = apiService;
        _settingsController = settingsController;
    }

    internal async Task RunAsync(
        Action completeWithClose,
        Action completeWithSend,
        Action completeWithHome,
        Action completeWithBookshelf,
        Action completeWithContact,
        Action completeWithFaq,
        Action openLogin)
    {
        var page = _pageActivator.ActivateEmailPage();

        // These are prefilled from the values saved after the last successful send.
        page.Name = _settingsController.EmailPageUserName;
        page.Email = _settingsController.EmailPageUserEmail;

        // Null actions are skipped. Any action that does not return keeps the page waiting for the
        // next one.
        while (page.IsActive)
        {
            var action = await page.GetActionAsync2();
            if (action == null) continue;

            switch (action.Code)
            {
                case EmailPageAction.Codes.Close:
                case EmailPageAction.Codes.HardwareBack:
                    completeWithClose();
                    return;

                case EmailPageAction.Codes.OpenHome:
                    completeWithHome();
                    return;

                case EmailPageAction.Codes.Footer:
                    // The run ends only when TryMatch returns true; otherwise the footer tap is
                    // ignored and the loop continues.
                    if (FooterActionUtils.TryMatch(action.FooterCode, completeWithBookshelf, completeWithFaq, completeWithContact, openLogin)) return;
                    break;

                case EmailPageAction.Codes.SendEmail:
                    // A false result covers both validation failures and send errors, and in both
                    // cases the page stays open.
                    if (await SendEmail(page))
                    {
                        completeWithSend();
                        return;
                    }
                    break;
            }
        }
    }

    public async Task<bool> SendEmail(EmailPage page)
    {
        // The disposable from LoadingUsing is released on every exit path, including early
        // validation returns and the catch.
        using var _ = page.LoadingUsing();
        try
        {
            var name = page.Name;
            var email = page.Email;
            var message = page.Message;

            // Checks run in order (name, email presence, email format, message), and only the
            // first failure is shown. The message check uses IsNullOrWhiteSpace, so a message of
            // only spaces is rejected.
            if (name.IsEmpty())
            {
                _toastService.Show("Your name is empty");
                return false;
            }

            if (email.IsEmpty())
            {
                _toastService.Show("Your email is empty");
                return false;
            }

            if (!email.IsEmail())
            {
                _toastService.Show("Your email is incorrect");
                return false;
            }

            if (string.IsNullOrWhiteSpace(message))
            {
                _toastService.Show("Your message is empty");
                return false;
            }

            // The platform name and app info are wrapped around the user's text. For example,
            // message "Hi" becomes "Mobile <system> ___ Hi ___ <app info>".
            var resultMessage = $"Mobile {_platformInfo.GetSystemName()} ___ {message} ___ {_platformInfo.GetAppInfo()}";
            await _apiService.EmailUs(name, email, resultMessage);
            _toastService.Show("Message Sent");

            // These are saved only after EmailUs completes without throwing, so a failed send
            // never overwrites the stored values.
            _settingsController.EmailPageUserName = name;
            _settingsController.EmailPageUserEmail = email;

            // The one-second pause runs while the loading scope is still open, before true lets
            // the controller call completeWithSend.
            await Task.Delay(1000);
            return true;
        }
        catch (Exception e)
        {
            // Any exception from reading, validating or sending lands here. The user sees one
            // failure toast, the error is logged, and false is returned.
            _toastService.Show("Message failed to send.");
            Log.Error(e);
        }

        return false;
    }
}
