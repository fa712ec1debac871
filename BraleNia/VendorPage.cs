/*
 * Hosts an in-app browser with its own back, forward and reload bar, a thin loading bar and a
 * print button in the header. Browser state reaches the page through subscriptions: URL changes
 * are dispatched to the IOnCurrentUrlChanged handler, progress shows or hides the loading bar, and
 * print availability enables or disables the print button. Printing is a round trip: the print
 * button dispatches IOnPrintRequest, and the handler calls Print, which fires the browser's print
 * callback.
 */
using Widgets.Browser;
using Widgets.Core;
using Widgets.Ext;
using static Widgets.Core.WidgetUtils;

namespace BraleNia
{
    public class VendorPage : DefaultPage
    {
        private readonly ImageRepository _imageRepository;
        private readonly FontRepository _fontRepository;
        private readonly BrowserWidget _browser;
        private readonly ProgressWidget _progress;

        public VendorPage(
            ImageRepository imageRepository,
            FontRepository fontRepository) : base(null)
        {
            _imageRepository = imageRepository;
            _fontRepository = fontRepository;
            // The header's left button dispatches the close-page action.
            Header = new HeaderWidget(imageRepository)
            {
                LeftButton = (null, RaiseClosePage),
            };
            Footer = new FooterWidget(imageRepository, FooterAction.Codes.None, null, Interaction);
            var header = new OverflowWidget
            {
                Constraints = { Height = 41 },
                Widgets = new AWidget[]
                {
                    new BorderWidget
                    {
                        FillColor = ImageRepository.ColorGray1,
                    },
                    new ButtonWidget
                    {
                        Constraints = { Width = 41, Left = 8 },
                        Icon = imageRepository.HeaderGoBackArrow.Value,
                        IconSize = (24, 24),
                        ClickAction = OnGoBack,
                    },
                    new ButtonWidget
                    {
                        Constraints = { Width = 41, Left = 80 },
                        Icon = imageRepository.HeaderGoForwardArrow.Value,
                        IconSize = (24, 24),
                        ClickAction = OnGoForward,
                    },
                    new ButtonWidget
                    {
                        Constraints = { Width = 41, Right = 8 },
                        Icon = imageRepository.HeaderReloadArrow.Value,
                        IconSize = (24, 24),
                        ClickAction = OnReload,
                    },
                },
            };
            Content = new VerticalGridWidget
            {
                Widgets = new AWidget[]
                {
                    header,
                    _browser = new BrowserWidget
                    {
                        Constraints =
                        {
                            Order = 10,
                        },
                        CurrentUrlValue =
                        {
                            url => Interaction.Dispatch<IOnCurrentUrlChanged>(
                                h => h.OnUrlChanged(url)),
                        },
                    },
                    _progress = new ProgressWidget
                    {
                        Constraints = { Height = 3, Bottom = -3 },
                        Visible = false,
                    },
                },
            };
            CompleteInitialization();
            _browser.ProgressValue.Subscribe(OnProgress);
            _browser.CanPrintValue.Subscribe(OnCanPrintChanged);
        }

        void OnCanPrintChanged()
        {
            // When printing is unavailable the icon stays but has no action, so the header keeps
            // the same layout.
            if (_browser.CanPrint)
            {
                Header.RightButton = (_imageRepository.HeaderPrint.Value, OnPrintClicked);
            }
            else
            {
                Header.RightButton = (_imageRepository.HeaderPrint.Value, null);
            }
        }

        void OnPrintClicked()
        {
            Interaction.Dispatch<IOnPrintRequest>(h => h.Print());
        }

        /// <summary>
        /// Navigation is started by writing the browser's UrlValue, and results come back through
        /// CurrentUrlValue and ProgressValue.
        /// </summary>
        public void LoadUrl(string url)
        {
            _browser.UrlValue.Value = url;
        }

        /// <summary>
        /// Called by the IOnPrintRequest handler after the header print button dispatches.
        /// </summary>
        public void Print()
        {
            _browser.PrintCallback.Fire();
        }

        void OnGoBack()
        {
            _browser.GoBackCallback.Fire();
        }

        void OnGoForward()
        {
            _browser.GoForwardCallback.Fire();
        }

        void OnReload()
        {
            _browser.ReloadCallback.Fire();
        }

        void OnProgress()
        {
            var progress = _browser.Progress;
            // The bar shows only while a load is under way: 0, 100 and anything outside that range
            // hide it. Example: 42 shows the bar at 42, and 100 hides it, leaving 42 as its last
            // value.
            if (0 < progress && progress < 100)
            {
                _progress.Progress = progress;
                _progress.Visible = true;
            }
            else
            {
                _progress.Visible = false;
            }
        }
    }
}
