/*
 * Builds the log-in screen as a scrolling vertical form over a background, with an alert list and
 * a bookshelf-merge popup in the same overlay. The form holds the title, sign-up link, email and
 * password fields, forgot-password link, log-in button and a row of social buttons. The page has
 * no login logic: each user action becomes a dispatch on its Interaction bus to IOnLogInRequested,
 * IOnShowSignUpPagePressedHandler or IOnMergeBookshelfAnswer. A controller writes the email, field
 * errors and Apple availability back through write-only properties. BuildMergeBookshelfPopup is
 * static so LogInWebPage can reuse the same popup.
 */
using Services;
using System;
using Widgets.Core;
using Widgets.Ext;

namespace BraleNia
{
    public class LogInPage : DefaultPage
    {
        private readonly ImageRepository _imageRepository;
        private readonly ExtendedTextInputWidget _email;
        private readonly ExtendedTextInputWidget _password;
        private readonly UniversalPopupWidget _mergeBookshelfPopup;
        private readonly AsyncPopup2ListWidget _alert2;
        /// <summary>
        /// Kept so AppleSignInAvailable can show or hide this one button after construction.
        /// </summary>
        private readonly AWidget _socialApple;

        public string Email { set => _email.Text = value; }
        public string EmailError { set => _email.Error = value; }
        public string PasswordError { set => _password.Error = value; }
        public bool AppleSignInAvailable { set => _socialApple.Visible = value; }

        public LogInPage(ImageRepository imageRepository, FontRepository fontRepository) : base(fontRepository)
        {
            _imageRepository = imageRepository;
            Header = new HeaderWidget(imageRepository);
            Footer = new FooterWidget(imageRepository, FooterAction.Codes.OpenLogin, null, Interaction);
            var title = new TextWidget()
            {
                Text = "Log In",
                StyleId = "BigMessage",
                Constraints =
                {
                    Height = 32,
                }
            };
            // The sign-up link only dispatches ShowSignUp; the handler decides where to go.
            var signUp = new TextWithLinkWidget("Don't have an account?", "Sign Up", () =>
            {
                Interaction.Dispatch<IOnShowSignUpPagePressedHandler>(h => h.ShowSignUp());
            })
            {
                Constraints =
                {
                    Height = 32,
                    Top = 8,
                }
            };
            // EMAIL hides the eye toggle, while PASSWORD on the next field turns it on and starts
            // masked.
            _email = new ExtendedTextInputWidget(imageRepository)
            {
                Label = "Email",
                Hint = "Enter your email",
                InputTypes = TextInputWidget.InputTypes.EMAIL,
                Constraints =
                {
                    Top = 32,
                }
            };
            _password = new ExtendedTextInputWidget(imageRepository)
            {
                Label = "Password",
                Hint = "Enter your password",
                InputTypes = TextInputWidget.InputTypes.PASSWORD,
                Constraints =
                {
                    Top = 24,
                }
            };
            // The empty leading text leaves just the link.
            var forgot = new TextWithLinkWidget("", "Forgot password?", OnForgotPassword)
            {
                Constraints =
                {
                    Height = 32,
                    Top = 24,
                }
            };
            var button = new ButtonWidget
            {
                StyleId = "Primary1",
                Text = "Log In",
                Constraints =
                {
                    Height = 42,
                    Top = 16,
                },
            };
            button.Command.Add(OnLoginPressed);
            var or = new TextWidget
            {
                Text = "or continue with",
                TextColor = ImageRepository.ColorBlue2,
                Constraints =
                {
                    Height = 24,
                    Top = 8,
                },
            };

            // Created in one order but placed in the grid as apple, google, facebook, amazon, x.
            var appleSocial = _socialApple = CreateSocial("LoginApple.png", h => h.LogInWithApple());
            var amazonSocial = CreateSocial("LoginAmazon.png", h => h.LogInWithAmazon());
            var fbSocial = CreateSocial("LoginFacebook.png", h => h.LogInWithFacebook());
            var xSocial = CreateSocial("LoginX.png", h => h.LogInWithX());
            var googleSocial = CreateSocial("LoginGoogle.png", h => h.LogInWithGoogle());

            // CollapseInvisible lets hidden buttons give up their slot, spaced 8 apart.
            var social = new HorizontalGridWidget()
            {
                Widgets = (appleSocial, googleSocial, fbSocial, amazonSocial, xSocial),
                CollapseInvisible = true,
                Constraints =
                {
                    Height = 45,
                    Top = 8,
                },
                Spacing = 8,
            };
            // With these two hidden, the row shows at most three buttons: apple (depending on
            // AppleSignInAvailable), google and amazon.
            fbSocial.Visible = false;
            xSocial.Visible = false;

            // The array order is the top-to-bottom order of the form, with 16 padding on every
            // side.
            var stack = new VerticalStackWidget()
            {
                Padding = (16, 16, 16, 16),
                Widgets = new AWidget[] { title, signUp, _email, _password, forgot, button, or, social },
            };
            var background = new BorderWidget
            {
                FillColor = ImageRepository.ColorBG,
            };
            _alert2 = new AsyncPopup2ListWidget(fontRepository);
            _mergeBookshelfPopup = BuildMergeBookshelfPopup(fontRepository, Interaction);

            var scroll = new ScrollWidget()
            {
                Content = stack,
            };
            Content = new OverflowWidget
            {
                Widgets = (background, scroll, _alert2, _mergeBookshelfPopup),
            };

            // Runs after Header, Footer and Content are all assigned.
            CompleteInitialization();
        }

        /// <summary>
        /// Each button dispatches one IOnMergeBookshelfAnswer method (Save, Delete or Cancel) on
        /// the bus passed in, so the page that hosts the popup needs a handler for that interface
        /// on its own bus.
        /// </summary>
        internal static UniversalPopupWidget BuildMergeBookshelfPopup(FontRepository fontRepository, Services.InteractionBus interaction)
        {
            return new UniversalPopupBuilder(fontRepository)
                .WithTitle("Bookshelf")
                .WithMessage("Add the books you've saved to your account for access on all devices?")
                .WithButton("Save to Account", () => interaction.Dispatch<IOnMergeBookshelfAnswer>(h => h.Save()))
                .WithButton("Delete", ImageRepository.ColorRed1, () => interaction.Dispatch<IOnMergeBookshelfAnswer>(h => h.Delete()))
                .WithSecondaryButton("Cancel", () => interaction.Dispatch<IOnMergeBookshelfAnswer>(h => h.Cancel()))
                .Build();
        }

        /// <summary>
        /// Clears focus on both fields before handing off, the same as OnLoginPressed.
        /// </summary>
        private void OnForgotPassword()
        {
            _email.Focused = false;
            _password.Focused = false;
            Interaction.Dispatch<IOnLogInRequested>(h => h.ForgotPassword());
        }

        /// <summary>
        /// Reads both texts at press time and passes them on unchecked; validation happens in the
        /// handler.
        /// </summary>
        private void OnLoginPressed()
        {
            _email.Focused = false;
            _password.Focused = false;
            Interaction.Dispatch<IOnLogInRequested>(h => h.LogIn(_email.Text, _password.Text));
        }

        /// <summary>
        /// Makes a bordered icon button that runs the given handler call on the bus at each press.
        /// </summary>
        private AWidget CreateSocial(string icon, Action<IOnLogInRequested> command)
        {
            var button = new ButtonWidget
            {
                Icon = _imageRepository.GetImage(icon),
                IconSize = (30, 25),
                BorderStrokeColor = ImageRepository.ColorGray1,
                BorderStrokeThickness = 1,
                BorderRadius = 6,
            };
            button.Command.Add(() => Interaction.Dispatch<IOnLogInRequested>(command));
            return button;
        }

        internal void ShowMergePopup()
        {
            _mergeBookshelfPopup.Visible = true;
        }
    }
}
