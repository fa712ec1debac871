/*
 * Shows the reset-password screen in two states stacked in one overflow area. One is a form with
 * instructions, an email field, a Reset button and a log-in link; the other is a confirmation
 * image with a sent message. IsCompleted switches which of the two is visible, and the
 * confirmation starts hidden. Reset and Log In presses drop focus from the email field and
 * dispatch IOnResetPasswordRequested or IOnShowLogInPagePressedHandler through Interaction, so the
 * request logic lives in the registered handler. Email and EmailError let that handler prefill the
 * field and show messages.
 */
using Widgets.Core;
using Widgets.Ext;
namespace BraleNia;
public class ResetPasswordPage : DefaultPage
{
    private readonly VerticalStackWidget _content2;
    private readonly ExtendedTextInputWidget _email;
    private readonly VerticalStackWidget _content1;
    public string Email
    {
        set => _email.Text = value;
    }
    public string EmailError
    {
        set => _email.Error = value;
    }
    /// <summary>
    /// True shows the confirmation and hides the form, and false does the reverse, so after each
    /// set exactly one of the two is visible.
    /// </summary>
    public bool IsCompleted
    {
        set
        {
            _content2.Visible = value;
            _content1.Visible = !value;
        }
    }

    public ResetPasswordPage(ImageRepository imageRepository, FontRepository fontRepository) : base(fontRepository)
    {
        Header = new HeaderWidget(imageRepository);
        Footer = new FooterWidget(imageRepository, FooterAction.Codes.None, null, Interaction);
        BorderWidget borderWidget = new BorderWidget()
        {
            FillColor = ImageRepository.ColorBG
        };
        TextWidget title = new TextWidget()
        {
            Text = "Reset Password",
            StyleId = "BigMessage"
        };
        title.Constraints.Top = 16f;
        title.Constraints.Height = 32f;
        TextWidget instructions = new TextWidget()
        {
            Text = "If you can't remember your password, enter the email address associated with your account and we'll send you a link to reset your password.",
            TextColor = ImageRepository.ColorBlue2,
            Multiline = true
        };
        instructions.Constraints.Top = 8f;
        // Unlike the title, no Height constraint is set here, so sizing of the multiline text is
        // left to AutoWrap.
        instructions.AutoWrap();
        _email = new ExtendedTextInputWidget(imageRepository)
        {
            Label = "Email",
            Hint = "Enter your email",
            InputTypes = TextInputWidget.InputTypes.TypeEmail,
            Constraints = {
                Top = 32f
            }
        };
        ButtonWidget resetButton = new ButtonWidget() {
            StyleId = "Primary1",
            Text="Reset"};
        resetButton.Constraints.Height = 42f;
        resetButton.Constraints.Top = 24f;
        resetButton.Command.Add(OnResetPressed);
        TextWithLinkWidget label = new TextWithLinkWidget(
                "Already have an account?",
                "Log In",
                OnLogInPressed)
        {
            Constraints = {
                Height = 24f,
                Top = 24f
            }
        };
        VerticalStackWidget form = new VerticalStackWidget()
        {
            Padding = (Thickness)(16f, 0f)
        };
        form.Constraints.Top = 0.0f;
        form.Widgets = (instructions, _email, resetButton, label);
        _content1 = form;
        ImageWidget image = new ImageWidget()
        {
            Image = imageRepository.GetImage("ResetPasswordEmailSent.png"),
            ImageAlignment = ImageAlignment.Center
        };
        image.Constraints.Top = 120f;
        image.Constraints.Height = 138f;
        TextWidget sentMessage = new TextWidget()
        {
            Text = "We've sent you a password reset email.",
            StyleId = "BigMessage",
            FontSize = 20f
        };
        sentMessage.Constraints.Top = 4f;
        sentMessage.Constraints.Height = 32f;
        // Starts hidden so the form shows first, even before the controller sets IsCompleted.
        VerticalStackWidget confirmation = new VerticalStackWidget()
        {
            Visible = false
        };
        confirmation.Constraints.Top = 0.0f;
        confirmation.Widgets = (image, sentMessage);
        _content2 = confirmation;
        // Both states sit in the same area, and their visibility, not their position, decides
        // which one is seen.
        OverflowWidget overflowWidget = new OverflowWidget()
        {
            Widgets = (_content2, _content1)
        };
        VerticalGridWidget verticalGridWidget = new VerticalGridWidget()
        {
            Widgets = (title, overflowWidget)
        };
        Content = new OverflowWidget()
        {
            Widgets = (borderWidget, verticalGridWidget)
        };
        CompleteInitialization();
    }

    private void OnLogInPressed()
    {
        _email.Focused = false;
        Interaction.Dispatch(((System.Action<IOnShowLogInPagePressedHandler>) (h => h.ShowLogIn())));
    }

    /// <summary>
    /// Focus is dropped before dispatch. The email text is read at press time and passed on as
    /// typed, with validation left to the handler.
    /// </summary>
    private void OnResetPressed()
    {
        _email.Focused = false;
        Interaction.Dispatch((System.Action<IOnResetPasswordRequested>) (h => h.ResetPassword(_email.Text)));
    }
}
