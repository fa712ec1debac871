/*
 * The bottom tab bar: bookshelf, FAQ, contact and a login/account tab, with empty canvases as
 * spacers in a horizontal grid on a white background. The tab whose code equals currentCode shows
 * its focus image and has no button. Every other tab shows its normal image under a button. On
 * tap, the button first calls onFooterAction with the tab's code, then dispatches the tab's
 * handler call on the interaction bus if one was given. HasActiveUser swaps the last tab between
 * login and account, and BubbleText sets the red bubble on the bookshelf tab.
 */
using System;
using System.Linq;
using Widgets.Core;
using Widgets.Ext;

namespace BraleNia
{
    public class FooterWidget : OverflowWidget
    {
        public readonly float DefaultHeight;

        readonly CanvasWidget _empty1;
        readonly CanvasWidget _empty2;
        readonly CanvasWidget _empty3;

        readonly HorizontalGridWidget _list;
        readonly Services.InteractionBus _interaction;
        readonly RedBubbleWidget _bubble;

        OverflowWidget _buttonLogin;
        readonly OverflowWidget _buttonMyAccount;

        public string BubbleText
        {
            set => _bubble.Text = value;
        }

        public bool HasActiveUser
        {
            set
            {
                // Whichever of the login and account tabs is present is removed and the chosen one
                // is appended. It stays last, after the spacers, and setting the same value twice
                // does not add it twice.
                _list.Widgets = _list.Widgets
                    .Where(it => it != _buttonLogin)
                    .Where(it => it != _buttonMyAccount)
                    .Concat(new OverflowWidget[] {value ? _buttonMyAccount : _buttonLogin })
                    .ToImmutableList();
            }
        }

        public FooterWidget(ImageRepository imageRepository, FooterAction.Codes currentCode, Action<FooterAction.Codes> onFooterAction, Services.InteractionBus interaction = null)
        {
            _interaction = interaction;

            var bottomMargin = 10;

            // A 50-unit bar plus the 10-unit bottom margin gives 60.
            DefaultHeight = 50 + bottomMargin;

            Constraints.Height = DefaultHeight;

            OverflowWidget CreateTab(FooterAction.Codes code, Lazy<IImage> normal, Lazy<IImage> focus, Action<IOnFooterHandler> interactionAction)
            {
                var tab = new OverflowWidget()
                {
                    Constraints =
                    {
                        Width = 75
                    }
                };
                // Only the image needed for this tab's state is taken from its Lazy, so the other
                // is never created by this code.
                if (code == currentCode)
                {
                    tab.Widgets = new ImageWidget()
                    {
                        Image = focus.Value
                    };
                }
                else
                {
                    var tabImage = new ImageWidget()
                    {
                        Image = normal.Value
                    };
                    var tabButton = new ButtonWidget();
                    // The commands are added in this order, so the footer callback runs before the
                    // bus dispatch.
                    tabButton.Command.Add(() => onFooterAction?.Invoke(code));
                    tabButton.Command.Add(() => _interaction?.Dispatch(interactionAction));
                    tab.Widgets = (tabImage, tabButton);
                }
                return tab;
            }

            var bookshelf = CreateTab(FooterAction.Codes.OpenBookshelf, imageRepository.FooterMyBookshelf, imageRepository.FooterMyBookshelfFocus, h =>
            {
                h.Bookshelf();
            });
            // The bubble is a child of the bookshelf tab, so it moves with that tab when the grid
            // lays it out.
            bookshelf.AddChild(_bubble = new RedBubbleWidget());

            var faq = CreateTab(FooterAction.Codes.OpenFaq, imageRepository.FooterFaqs, imageRepository.FooterFaqsFocus, h =>
            {
                h.Faq();
            });

            var contact = CreateTab(FooterAction.Codes.OpenContact, imageRepository.FooterContact, imageRepository.FooterContactFocus, h =>
            {
                h.Contact();
            });

            _buttonLogin = CreateTab(FooterAction.Codes.OpenLogin, imageRepository.FooterLogin, imageRepository.FooterLoginFocus, h =>
            {
                h.User();
            });

            // The account tab uses the same OpenLogin code and the same h.User() call as the login
            // tab; only the images differ.
            _buttonMyAccount = CreateTab(FooterAction.Codes.OpenLogin, imageRepository.FooterMyAccount, imageRepository.FooterMyAccountFocus, h =>
            {
                h.User();
            });

            _empty1 = new CanvasWidget();
            _empty2 = new CanvasWidget();
            _empty3 = new CanvasWidget();
            // The initial list ends with the login tab, so it shows until HasActiveUser is set to
            // true.
            _list = new HorizontalGridWidget()
            {
                Widgets = new AWidget[] { bookshelf, _empty1, faq, _empty2, contact, _empty3, _buttonLogin },
                Constraints =
                {
                    LeftRight = 10,
                    Bottom = bottomMargin
                }
            };
            var bg = new BorderWidget()
            {
                FillColor = RgbaColors.White,
            };

            Widgets = (bg, _list);
        }
    }
}
