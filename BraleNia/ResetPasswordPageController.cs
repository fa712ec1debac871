/*
 * Runs the reset-password step. Run activates the page, prefills the stored user email, shows the
 * form, and registers itself plus a footer handler for the page's dispatches. A Reset press
 * validates the email locally and calls the API under a loading state. On success it flips the
 * page to its confirmation; on failure it maps the exception to a page alert and any email-field
 * violation. The log-in link completes the state toward the log-in page.
 */
using System;
using Widgets.Ext;
namespace BraleNia;
internal class ResetPasswordPageController : IOnShowLogInPagePressedHandler, IOnResetPasswordRequested
{
  private readonly IPageActivator _pageActivator;
  private readonly BraleNiaApiService _braleNiaApiService;
  private readonly SettingsController _settingsController;
  private MainStoryboardTemplate.ResetPasswordPageState _state;
  private ResetPasswordPage _page;
  public ResetPasswordPageController(
    IPageActivator pageActivator,
    BraleNiaApiService braleNiaApiService,
    SettingsController settingsController)
  {
    this._pageActivator = pageActivator;
    this._braleNiaApiService = braleNiaApiService;
    this._settingsController = settingsController;
  }

  internal void Run(MainStoryboardTemplate.ResetPasswordPageState state)
  {
    this._state = state;
    this._page = this._pageActivator.ActivateResetPasswordPage();
    this._page.Email = this._settingsController.UserEmail;
    this._page.IsCompleted = false;
    OnFooterHandler handler = new OnFooterHandler(() => state.CompleteWithOpenBookshelf(), () => state.CompleteWithOpenContact(), () => state.CompleteWithOpenFaq(), () => state.CompleteWithOpenUser());
    this._page.Interaction.Reset(this, handler);
  }

  void IOnShowLogInPagePressedHandler.ShowLogIn() => this._state.CompleteWithLogIn();

  async void IOnResetPasswordRequested.ResetPassword(string email)
  {
    string error;
    bool failed = ErrorUtils.IsFailedEmail(email, out error);
    // Written before the failure check, so the field always shows the result of this attempt's
    // validation rather than an earlier message.
    this._page.EmailError = error;
    if (failed)
      return;
    try
    {
      using (this._page.LoadingUsing())
        await this._braleNiaApiService.ResetPasswordAsync(email);
      // Reached only if the request completes, and the loading scope has already ended by then.
      this._page.IsCompleted = true;
    }
    catch (Exception ex)
    {
      this.ShowErrors(ex);
    }
  }

  private void ShowErrors(Exception exception)
  {
    // Overwrites the field message first so only violations from this exception show. If there are
    // several email violations, the last one wins.
    this._page.EmailError = "";
    this._page.Alert = ErrorUtils.ExtractMessage(exception);
    foreach ((string, string) violation in ErrorUtils.ExtractViolations(exception))
    {
      string field = violation.Item1;
      string message = violation.Item2;
      if (field == "email")
        this._page.EmailError = message;
    }
  }
}
