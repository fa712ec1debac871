/*
 * Builds the sign-up screen: a scrollable form with a title, email and password fields, a Sign Up
 * button and a log-in link, layered over a background together with a merge-bookshelf popup.
 * Presses dispatch through Interaction. Sign Up sends IOnSignUpRequested with the typed email and
 * password, and the link sends IOnShowLogInPagePressedHandler. The handler reports back through
 * EmailError and PasswordError, and can call ShowMergePopup to reveal the popup built by
 * LogInPage.
 */
using Widgets.Core;
using Widgets.Ext;
namespace BraleNia;
public class SignUpPage : DefaultPage
{
    private readonly ExtendedTextInputWidget _email;
    private readonly ExtendedTextInputWidget _password;
    private readonly UniversalPopupWidget _mergeBookshelfPopup;
    public string EmailError
    {
        set => _email.Error = value;
    }
    public string PasswordError
    {
        set => _password.Error = value;
    }
    public SignUpPage(ImageRepository imageRepository, FontRepository fontRepository) : base(fontRepository)
    {
        Header = new HeaderWidget(imageRepository);
        Footer = new FooterWidget(imageRepository, FooterAction.Codes.OpenLogin, null, Interaction);
        TextWidget title = new TextWidget()
        {
            Text = "Sign Up",
            StyleId = "BigMessage"
        };
        title.Constraints.Height = 32f;
        _email = new ExtendedTextInputWidget(imageRepository)
        {
            Label = "Email",
            Hint = "Enter your email",
            InputTypes = TextInputWidget.InputTypes.TypeEmail,
            Constraints = { Top = 32f }
        };
        _password = new ExtendedTextInputWidget(imageRepository)
        {
            Label = "Password",
            Hint = "Enter your password",
            InputTypes = TextInputWidget.InputTypes.TypePassword,
            Constraints = { Top = 8f }
        };
        CheckboxWidget becomeProCheckbox = new CheckboxWidget();
        becomeProCheckbox.Text = "Become a Pro! Maximize your profit ...";
        becomeProCheckbox.TextColor = ImageRepository.ColorBlue2;
        becomeProCheckbox.Constraints.Left = 0f;
        becomeProCheckbox.Constraints.Top = 8f;
        becomeProCheckbox.Constraints.Height = 96f;
        ButtonWidget signUpButton = new ButtonWidget()
        {
            StyleId = "Primary1",
            Text = "Sign Up"
        };
        signUpButton.Constraints.Height = 42f;
        signUpButton.Constraints.Top = 24f;
        signUpButton.Command.Add(OnSignUpPressed);
        TextWithLinkWidget logInLink = new TextWithLinkWidget("Already have an account?", "Log In", () => Interaction.Dispatch((System.Action<IOnShowLogInPagePressedHandler>)(h => h.ShowLogIn())))
        {
            Constraints = {
                Height = 32f,
                Top = 24f
            }
        };
        VerticalStackWidget form = new VerticalStackWidget();
        form.Padding = (Thickness)(16f, 16f, 16f, 16f);
        // Controls appear in this order, and the array size must match the five entries.
        form.Widgets = new AWidget[5]
        {
            title,
            _email,
            _password,
            signUpButton,
            logInLink
        };
        BorderWidget borderWidget = new BorderWidget()
        {
            FillColor = ImageRepository.ColorBG
        };
        // The shared builder gets this page's Interaction, so the popup's choices dispatch to
        // whatever handler this page has registered.
        _mergeBookshelfPopup = LogInPage.BuildMergeBookshelfPopup(fontRepository, this.Interaction);
        ScrollWidget scrollWidget = new ScrollWidget()
        {
            Content = form
        };
        Content = new OverflowWidget()
        {
            Widgets = (borderWidget, scrollWidget, _mergeBookshelfPopup)
        };
        CompleteInitialization();
    }

    /// <summary>
    /// Focus is dropped on both fields before their text is read. The values are sent as typed,
    /// since this page does no checking of its own.
    /// </summary>
    private void OnSignUpPressed()
    {
        _email.Focused = false;
        _password.Focused = false;
        Interaction.Dispatch((System.Action<IOnSignUpRequested>)(h => h.SignUp(_email.Text, _password.Text)));
    }

    /// <summary>
    /// Only sets Visible on the popup built once in the constructor, so every call reuses that same
    /// popup.
    /// </summary>
    internal void ShowMergePopup() => _mergeBookshelfPopup.Visible = true;
}
