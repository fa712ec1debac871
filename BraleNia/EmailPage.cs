/*
 * Builds a contact form with name, email and multiline message inputs inside a scrolling white
 * panel, plus a header and footer. User gestures become EmailPageAction values handed to
 * RaiseAction2, and a controller awaits them. Name and Email can be written so the controller can
 * prefill them, while Message can only be read. The three input fields are created in the
 * constructor before Content is assembled, because both the layout and the send button's closure
 * refer to them.
 */
using Widgets.Core;
using Widgets.Ext;
using Services;

namespace BraleNia;

public class EmailPage : APage<EmailPageAction>
{
    private readonly TextInputWidget _name;
    private readonly TextInputWidget _email;
    private readonly TextMultilineInputWidget _message;

    /// <summary>
    /// These properties forward straight to the widgets' Text. Reads therefore return what is typed
    /// at that moment, and writes appear in the inputs.
    /// </summary>
    public string Name { get => _name.Text; set => _name.Text = value; }
    public string Email { get => _email.Text; set => _email.Text = value; }
    public string Message => _message.Text;

    public EmailPage(ImageRepository imageRepository, FontRepository fontRepository)
    {
        // The on-screen back button, with no image given, raises Close. Hardware back goes through
        // the override below and raises HardwareBack instead, so the two stay distinguishable.
        Header = new HeaderWidget(imageRepository)
        {
            LeftButton = (
                image: null,
                action: () => RaiseAction2(EmailPageAction.Close())
            )
        };

        // Every footer tap is wrapped as a Footer action that carries the tapped code.
        Footer = new FooterWidget(imageRepository, FooterAction.Codes.None, code => RaiseAction2(EmailPageAction.Footer(code)));

        _name = new TextInputWidget()
        {
            Constraints =
            {
                Margin = (8, 0)
            },
            Hint = "Name"
        };
        // Each single-line input gets the same 42-high wrapper with an InputBorder-styled border
        // behind it.
        var nameInput = WrapInput(_name);

        _email = new TextInputWidget()
        {
            Constraints =
            {
                Margin = (8, 0)
            },
            Hint = "Email Address",
            InputType = TextInputWidget.InputTypes.Email
        };
        var emailInput = WrapInput(_email);

        _message = new TextMultilineInputWidget()
        {
            Hint = "Message",
            Constraints =
            {
                Margin = 8
            }
        };
        var messageInput = WrapInput(_message);
        // The wrapper's fixed height of 42 is removed for the message, so the multiline box is not
        // held to single-line height.
        messageInput.Constraints.RemoveFloatValue("height");

        Content = new OverflowWidget()
        {
            Widgets = new AWidget[] {
                new BorderWidget()
                {
                    FillColor = RgbaColors.White
                },
                new ScrollWidget()
                {
                    Content = new VerticalGridWidget()
                    {
                        Height = 550,
                        Spacing = 16,
                        Padding = 16,
                        Widgets = new AWidget[]
                        {
                            new TextWidget()
                            {
                                StyleId = "BigMessage",
                                Text = "Email Us",
                                HorizontalTextAlignment = TextAlignment.Start,
                                Constraints =
                                {
                                    Height = 32,
                                    Bottom = 16
                                }
                            },
                            nameInput,
                            emailInput,
                            messageInput,
                            new ButtonWidget()
                            {
                                StyleId = "Primary1",
                                Text = "Send message",
                                Constraints =
                                {
                                    Height = 42,
                                    Top = 16
                                },
                                ClickAction = () =>
                                {
                                    // Focus is taken off all three inputs before SendEmail is
                                    // raised, so no field is still being edited while the
                                    // controller reads and validates the values.
                                    _message.ClearFocus.Fire();
                                    _email.Focused = false;
                                    _name.Focused = false;
                                    RaiseAction2(EmailPageAction.SendEmail());
                                }
                            }
                        }
                    }
                }
            }
        };

        // This is called only after Header, Footer and Content have all been assigned.
        CompleteInitialization();
    }

    protected override void RaiseHardwareCloseAction2()
    {
        RaiseAction2(EmailPageAction.HardwareBack());
    }

    /// <summary>
    /// Returns an overlay with the styled border first and the input second, fixed at a height of
    /// 42.
    /// </summary>
    private OverflowWidget WrapInput(AWidget input)
    {
        return new OverflowWidget()
        {
            Constraints =
            {
                Height = 42
            },
            Widgets = new AWidget[]
            {
                new BorderWidget
                {
                    StyleId = "InputBorder"
                },
                input
            }
        };
    }
}
