/*
 * Drives the sign-up page for a storyboard state. Run must be called before any handler, because
 * _state and _page start out null. A sign-up request checks the inputs locally, then signs up and
 * logs in with the same credentials. It then asks the merge controller whether the active user
 * simply switches, opening the user page if so and the merge popup otherwise. Each failing call
 * stops the sequence and routes its exception into the page alert and field errors. Closing the
 * page and asking for log-in both complete the state towards the log-in page.
 */
using Services;
using System;

namespace BraleNia;

class SignUpPageController :
    IOnShowLogInPagePressedHandler,
    IOnSignUpRequested,
    IOnClosePage
{
    private readonly IPageActivator _pageActivator;
    private readonly BookshelfControllerManager _bookshelfControllerManager;
    private readonly BraleNiaApiService _braleNiaApiService;
    private readonly ActiveUserController _activeUserController;
    private readonly SettingsController _settingsController;
    private readonly BookshelfMergeController _bookshelfMergeController;

    private MainStoryboardTemplate.SignUpPageState _state = null!;

    private SignUpPage _page = null!;

    public SignUpPageController(IPageActivator pageActivator,
        BraleNiaApiService braleNiaApiService,
        BookshelfControllerManager bookshelfControllerManager,
        ActiveUserController activeUserController,
        SettingsController settingsController)
    {
        _pageActivator = pageActivator;
        _bookshelfControllerManager = bookshelfControllerManager;

        _braleNiaApiService = braleNiaApiService;
        _activeUserController = activeUserController;
        _settingsController = settingsController;

        // Built here rather than injected, and shared with the merge answer handler that Run
        // creates.
        _bookshelfMergeController = new BookshelfMergeController(_bookshelfControllerManager, _activeUserController);
    }

    internal void Run(MainStoryboardTemplate.SignUpPageState state)
    {
        _state = state;
        var page = _page = _pageActivator.ActivateSignUpPage();

        var footerHandler = new OnFooterHandler(
            bookshelf: state.CompleteWithOpenBookshelf,
            contact: state.CompleteWithOpenContact,
            faq: state.CompleteWithOpenFaq,
            user: default);
        var mergeBookshelfAnswerHandler = new DefaultMergeBookshelfAnswerHandler(
            page: _page,
            bookshelfMergeController: _bookshelfMergeController,
            completeWithClose: _state.CompleteWithOpenUser);
        page.Interaction.Reset(this, footerHandler, mergeBookshelfAnswerHandler);
    }

    void IOnClosePage.Close()
        => _state.CompleteWithOpenLogIn();

    void IOnShowLogInPagePressedHandler.ShowLogIn()
        => _state.CompleteWithOpenLogIn();

    async void IOnSignUpRequested.SignUp(string email, string password)
    {
        // Both error fields are assigned before the early return, replacing whatever an earlier
        // attempt left on the page.
        var isFailed = ErrorUtils.IsFailedInputs(email, password, out var emailError, out var passwordError);
        _page.EmailError = emailError;
        _page.PasswordError = passwordError;
        if (isFailed)
            return;

        // The loading state lasts until the method ends, across every return and the merge check.
        using var ignored = _page.LoadingUsing();
        try
        {
            var user = await _braleNiaApiService.SignUpAsync(email, password);
            // The email is stored as soon as sign-up succeeds, even if the following log-in fails.
            _settingsController.UserEmail = user.Email;
        }
        catch (Exception e)
        {
            ShowErrors(e);
            return;
        }

        // Declared outside the try so the token stays usable after it.
        TokenApiDto token;
        try
        {
            token = await _braleNiaApiService.LogInAsync(email, password);
        }
        catch (Exception e)
        {
            ShowErrors(e);
            return;
        }

        // True means the active user was switched and no merge question is needed; false keeps the
        // page open for the merge popup. A failing merge check is shown like the errors above.
        try
        {
            var isSwitchUser = await _bookshelfMergeController.OnLogin(email, token.Token);
            if (isSwitchUser)
                _state.CompleteWithOpenUser();
            else
                _page.ShowMergePopup();
        }
        catch (Exception e)
        {
            ShowErrors(e);
        }
    }

    private void ShowErrors(Exception exception)
    {
        // Cleared first so only this exception's violations show; keys other than email and
        // password are ignored.
        _page.EmailError = "";
        _page.PasswordError = "";

        _page.Alert = ErrorUtils.ExtractMessage(exception);

        foreach (var (key, value) in ErrorUtils.ExtractViolations(exception))
            switch (key)
            {
                case "email":
                    _page.EmailError = value;
                    break;
                case "password":
                    _page.PasswordError = value;
                    break;
            }
    }
}
