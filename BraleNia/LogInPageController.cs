/*
 * Drives the log-in page. Run stores the storyboard state and activates the page. It also fills in
 * the saved email, ties the Apple button to availability, and registers this controller with
 * footer and merge-answer handlers on the page's bus. Password and token-based provider logins
 * share one shape: call the API under a loading indicator, then call the merge controller's
 * OnLogin. A true result opens the user page, and false shows the merge popup, whose answers
 * DefaultMergeBookshelfAnswerHandler handles. The other actions each finish with a single Complete
 * call on the state.
 */
using Services;
using System;
using System.Threading.Tasks;
using Widgets.Core;

namespace BraleNia
{
    internal class LogInPageController : IOnShowSignUpPagePressedHandler, IOnLogInRequested, IOnClosePage
    {
        private static readonly Services.Logger Log = BraleNiaLoggerBuilder.Get();

        private readonly IPageActivator _pageActivator;
        private readonly BraleNiaAppDependencies _dependencies;
        private readonly BraleNiaApiService _braleNiaApiService;
        private readonly BookshelfControllerManager _bookshelfControllerManager;
        private readonly ActiveUserController _activeUserController;
        private readonly SettingsController _settingsController;
        private readonly BookshelfMergeController _bookshelfMergeController;
        /// <summary>
        /// Both stay null until Run; the handlers below rely on Run having happened and use ! on
        /// them.
        /// </summary>
        private MainStoryboardTemplate.LogInPageState? _state;
        private LogInPage? _page;

        public LogInPageController(IPageActivator pageActivator, BraleNiaAppDependencies dependencies, BraleNiaApiService apiService, BookshelfControllerManager bookshelfControllerManager, ActiveUserController activeUserController, SettingsController settingsController)
        {
            _pageActivator = pageActivator;
            _dependencies = dependencies;
            _braleNiaApiService = apiService;
            _bookshelfControllerManager = bookshelfControllerManager;
            _activeUserController = activeUserController;
            _settingsController = settingsController;
            // Built once from the two injected controllers; the same instance is later handed to
            // the merge answer handler.
            _bookshelfMergeController = new BookshelfMergeController(_bookshelfControllerManager, _activeUserController);
        }

        internal void Run(MainStoryboardTemplate.LogInPageState state)
        {
            _state = state;
            var page = _page = _pageActivator.ActivateLoginPage();
            page.Email = _settingsController.UserEmail;
            page.AppleSignInAvailable = _dependencies.AppleSignIn.IsAvailable;
            var footerHandler = new OnFooterHandler(state.CompleteWithOpenBookshelf, state.CompleteWithOpenContact, state.CompleteWithOpenFaq, null);
            // Passes CompleteWithOpenUser so a merge answer can finish the same way a login that
            // needs no merge does.
            var mergeHandler = new DefaultMergeBookshelfAnswerHandler(page, _bookshelfMergeController, _state.CompleteWithOpenUser);
            page.Interaction.Reset(this, footerHandler, mergeHandler);
        }

        void IOnClosePage.Close()
        {
            _state!.CompleteWithOpenHome();
        }

        void IOnLogInRequested.ForgotPassword()
        {
            _state!.CompleteWithResetPassword();
        }

        async void IOnLogInRequested.LogIn(string email, string password)
        {
            var page = _page!;
            // Both error texts are written on every attempt, replacing whatever the previous
            // attempt showed.
            var failed = ErrorUtils.IsFailedInputs(email, password,
                        out var emailError, out var passwordError);
            page.EmailError = emailError;
            page.PasswordError = passwordError;
            if (failed)
            {
                return;
            }

            // The loading indicator covers both the API call and the merge check, and ends on
            // every way out of this block.
            using (page.LoadingUsing())
            {
                TokenApiDto reply;
                try
                {
                    // Any exception here, including server-side rejections, goes to
                    // ShowErrorsAsync, which maps field violations onto the two inputs.
                    reply = await _braleNiaApiService.LogInAsync(email, password);
                }
                catch (Exception e)
                {
                    ShowErrorsAsync(e);
                    return;
                }

                // The email is passed for password logins, null for social logins. A failing merge
                // check is shown like a failed login.
                try
                {
                    if (await _bookshelfMergeController.OnLogin(email, reply.Token))
                    {
                        _state!.CompleteWithOpenUser();
                    }
                    else
                    {
                        page.ShowMergePopup();
                    }
                }
                catch (Exception e)
                {
                    ShowErrorsAsync(e);
                }
            }
        }

        /// <summary>
        /// Clears both field errors, then sets one for each violation whose PropertyPath is exactly
        /// email or password and ignores other paths. For a repeated path the last message wins:
        /// violations (email, A) then (email, B) leave EmailError B and PasswordError empty. The
        /// general alert follows.
        /// </summary>
        private async Task ShowErrorsAsync(Exception e)
        {
            var page = _page!;
            page.EmailError = "";
            page.PasswordError = "";

            foreach (var pair in ErrorUtils.ExtractViolations(e))
            {
                var field = pair.PropertyPath;
                var message = pair.Message;

                switch (field)
                {
                    case "email":
                        page.EmailError = message;
                        break;
                    case "password":
                        page.PasswordError = message;
                        break;
                }
            }
            var error = ErrorUtils.ExtractMessage(e);
            await page.ShowAlertAsync(error.Title, error.Description);
        }

        void IOnShowSignUpPagePressedHandler.ShowSignUp()
        {
            _state!.CompleteWithOpenSignUp();
        }

        /// <summary>
        /// A null profile is treated as a cancel and shows a short alert with no loading state. The
        /// outer catch logs and shows anything thrown outside the inner API try, such as from
        /// GetProfile or OnLogin.
        /// </summary>
        async void IOnLogInRequested.LogInWithGoogle()
        {
            try
            {
                var profile = await _dependencies.GoogleHelper.GetProfile();
                if (profile is null)
                {
                    // cancelled
                    _page!.Alert = ("Google Sign In", "Cancelled");
                    return;
                }

                var page = _page!;
                using (page.LoadingUsing())
                {
                    TokenApiDto reply;
                    try
                    {
                        reply = await _braleNiaApiService.LogInWithGoogleAsync(profile.IdToken);
                    }
                    catch (Exception e)
                    {
                        ShowErrorsAsync(e);
                        return;
                    }

                    if (await _bookshelfMergeController.OnLogin(null, reply.Token))
                    {
                        _state!.CompleteWithOpenUser();
                    }
                    else
                    {
                        page.ShowMergePopup();
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
                await ShowErrorsAsync(e);
            }
        }

        /// <summary>
        /// Same flow as LogInWithGoogle, sending the account's user id, token, family name and
        /// given name to the API.
        /// </summary>
        async void IOnLogInRequested.LogInWithApple()
        {
            try
            {
                var account = await _dependencies.AppleSignIn.SignInAsync();
                if (account is null)
                {
                    // cancelled
                    _page!.Alert = ("Apple Sign In", "Cancelled");
                    return;
                }

                var page = _page!;
                using (page.LoadingUsing())
                {
                    TokenApiDto reply;
                    try
                    {
                        reply = await _braleNiaApiService.LogInWithAppleAsync(
                        account.UserId, account.Token, account.FamilyName, account.GivenName);
                    }
                    catch (Exception e)
                    {
                        ShowErrorsAsync(e);
                        return;
                    }

                    if (await _bookshelfMergeController.OnLogin(null, reply.Token))
                    {
                        _state!.CompleteWithOpenUser();
                    }
                    else
                    {
                        page.ShowMergePopup();
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
                await ShowErrorsAsync(e);
            }
        }

        /// <summary>
        /// These three only complete the state with a provider-specific result; this page makes no
        /// API call for them.
        /// </summary>
        void IOnLogInRequested.LogInWithX()
        {
            _state!.CompleteWithX();
        }

        void IOnLogInRequested.LogInWithFacebook()
        {
            _state!.CompleteWithFacebook();
        }

        void IOnLogInRequested.LogInWithAmazon()
        {
            _state!.CompleteWithAmazon();
        }
    }
}
