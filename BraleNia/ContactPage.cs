/*
 * Builds a scrollable contact screen where the header back button, the floating button, the
 * footer, the social rows and the email button each turn a tap into a ContactPageAction passed to
 * RaiseAction2, without acting on it themselves. The page only reports what was tapped, and
 * whoever reads those actions decides what to open or close. The whole widget tree is assigned in
 * the constructor before CompleteInitialization is called, and the hardware back key is mapped to
 * an action of its own.
 */
using Widgets.Core;
using Widgets.Ext;

namespace BraleNia;

public class ContactPage : APage<ContactPageAction>, IContactPage {
    private readonly FontRepository _fontRepository;
    /// <summary>
    /// The font repository is stored in a field because CreateSocialButton reads it from there and
    /// is called while Content is being built below, so this assignment must stay ahead of that
    /// call.
    /// </summary>
    public ContactPage(ImageRepository imageRepository, FontRepository fontRepository) : base(null) {
        _fontRepository = fontRepository;
        Header = new HeaderWidget(imageRepository) {
            LeftButton = (null, () => RaiseAction2(ContactPageAction.Close())),
        };

        // The footer is given the contact code as its own entry, and any footer tap is wrapped in
        // a Footer action that carries the tapped code, so the reader of actions decides what it
        // means.
        Footer = new FooterWidget(imageRepository, FooterAction.Codes.OpenContact, code => RaiseAction2(ContactPageAction.Footer(code)));

        // This floating button and the header's left button both raise Close, so either one ends
        // the page the same way.
        var floating = new NewSearchFloatingButton(imageRepository) {
            ClickAction = () => RaiseAction2(ContactPageAction.Close()),
        };

        Content = new OverflowWidget {
            Widgets = new AWidget[] {
                new BorderWidget { FillColor = RgbaColors.White },
                new ScrollWidget {
                    Content = new VerticalStackWidget {
                        Padding = (16, 16, 16, 96),
                        Spacing = 24,
                        Widgets = new AWidget[] {
                            new TextWidget {
                                Text = "Connect", StyleId = "BigMessage",
                                Constraints = { Height = 32 }, HorizontalTextAlignment = TextAlignment.Start,
                            },
                            CreateSocialButton(imageRepository.ContactFacebook.Value, "Facebook", ContactPageAction.Facebook()),
                            CreateSocialButton(imageRepository.ContactInstagram.Value, "Instagram", ContactPageAction.Instagram()),
                            CreateSocialButton(imageRepository.ContactYouTube.Value, "YouTube", ContactPageAction.Youtube()),
                            CreateSocialButton(imageRepository.ContactTiktok.Value, "Tiktok", ContactPageAction.Tiktok()),
                            CreateSocialButton(imageRepository.ContactTwitter.Value, "X", ContactPageAction.Twitter()),
                            new TextWidget {
                                Text = "Contact", TextColor = ImageRepository.ColorBlue2, Font = fontRepository.Shrink, TextSize = 24,
                                Constraints = { 
                                    Top = 16,
                                    Height = 29,
                                },HorizontalTextAlignment = TextAlignment.Start,
                            },
                            new ButtonWidget {
                                Height = 42, Text = "support@company.example", StyleId = "Primary1",
                                ClickAction = () => RaiseAction2(ContactPageAction.OpenEmail()),
                            },
                            new TextWidget {
                                Multiline = true, Height = 42,
                                Text = "100 Example Ave STE 1\nSpringfield, State 00000-0000",
                                TextColor = ImageRepository.ColorBlack1, TextSize = 16,
                                HorizontalTextAlignment = TextAlignment.Start,
                            },
                        },
                    },
                },
                floating,
            },
        };
        
        // Called only once Header, Footer and Content have all been assigned above.
        CompleteInitialization();
    }

    /// <summary>
    /// Hardware back gets its own HardwareBack code rather than Close, so the reader of actions can
    /// tell the two apart even if it treats them alike.
    /// </summary>
    protected override void RaiseHardwareCloseAction2() {
        RaiseAction2(ContactPageAction.HardwareBack());
    }

    /// <summary>
    /// Builds one row 32 high: an icon 32 wide that has no click action, then a text button that
    /// raises the given action. The action object is captured by the closure, so every tap on this
    /// row's button raises that same instance.
    /// </summary>
    private AWidget CreateSocialButton(IImage image, string text, ContactPageAction action) {
        return new HorizontalGridWidget {
            Height = 32,
            Spacing = 32,
            Widgets = (
                new ImageWidget {
                    Image = image,
                    Constraints = { Width = 32 },
                },
                new ButtonWidget {
                    Text = text, TextColor = ImageRepository.ColorBlue2,
                    HorizontalTextAlignment = TextAlignment.Start, Font = _fontRepository.Shrink, TextSize = 24,
                    ClickAction = () => RaiseAction2(action),
                }
            ),
        };
    }
}
