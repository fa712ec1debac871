/*
 * Builds the home screen where a user types or scans an ISBN and picks sell or buy/rent mode. It
 * does not act on input itself: every tap, text change, scan and footer click becomes a
 * HomePageAction passed out through RaiseAction2 for a controller to handle. The public properties
 * and Show methods let that controller read and set the field, focus, mode and checkbox, and show
 * feedback. RefreshUI picks a roomy layout (footer, auto-add checkbox) or a compact one (extra key
 * row, no footer) whenever the root size, safe area or mode changes. Camera detections fill the
 * text field and raise a scan action in place of a text action.
 */
using System;
using System.Linq;
using Widgets.Core;
using Widgets.Ext;
using Widgets.Camera;
using Services;
using Utils;

namespace BraleNia;

public class HomePage : APage<HomePageAction>
{
    private readonly TextInputWidget _systemIsbnEntry;
    private readonly SegmentWidget _sellBuySegment;
    private readonly ScannerVisorWidget _scannerVisor;
    private readonly ButtonWidget _requestCameraButton;
    private readonly HorizontalGridWidget _buttons978X;
    private readonly CheckboxWidget _autoAdding;
    private readonly UniversalPopupWidget _bookshelfLimitReachedPopup;
    private readonly ImageWidget _greenIcon;
    private readonly MessageWidget _message;
    private readonly MultilineMessageWidget _multilineMessage;
    
    /// <summary>
    /// True only while OnDetection writes a scanned string into the field, so
    /// OnSystemSearchTextChanged skips TextISBN for that write and only ScanISBN reaches the
    /// controller.
    /// </summary>
    private bool _blockTextIsbEvent;

    private readonly IPlatformInfo _platformInfo;

    public string ISBN
    {
        // A null field text reads as an empty string, so callers can sanitize and compare it
        // without null checks.
        get => _systemIsbnEntry.Text ?? "";
        set => _systemIsbnEntry.Text = value;
    }

    public bool IsInputFocused
    {
        get => _systemIsbnEntry.Focused;
        set => _systemIsbnEntry.Focused = value;
    }

    public bool IsSell
    {
        // Index 0 is "Sell" and 1 is "Buy/Rent", matching the SegmentItems order set in the
        // constructor.
        get => _sellBuySegment.SegmentIndex == 0;
        set
        {
            // RefreshUI runs again because, in the roomy layout, the auto-add checkbox is shown
            // only in sell mode.
            _sellBuySegment.SegmentIndex = value ? 0 : 1;
            RefreshUI();
        }
    }

    public bool IsIsbnValid
    {
        // Write-only: shows or hides the green circle inside the input to flag the current text as
        // a valid ISBN.
        set => _greenIcon.Visible = value;
    }

    public bool AutoAddToBookshelf
    {
        get => _autoAdding.Checked.Value;
        set => _autoAdding.Checked.Value = value;
    }

    public HomePage(
        ImageRepository imageRepository,
        FontRepository fontRepository,
        IPlatformInfo platformInfo
    )
    {
        _platformInfo = platformInfo;
        
        Header = new HeaderWidget(imageRepository);
        // Footer clicks are wrapped as HomePageAction.Footer so the controller receives them
        // through the same action stream as everything else.
        Footer = new FooterWidget(imageRepository, FooterAction.Codes.None, code => RaiseAction2(HomePageAction.Footer(code)));

        _sellBuySegment = new SegmentWidget
        {
            SegmentItems = ["Sell", "Buy/Rent"],
            SegmentIndex = 0,
            Constraints =
            {
                Height = 42,
                Margin = (16, 16, 16, 16),
            },
        };

        // Stacks a gray rounded backdrop, a white blue-bordered box inset by 8, the numeric text
        // input, and the validity icon pinned 16 from the right edge.
        var inputOverflowWidget = new OverflowWidget
        {
            Constraints =
            {
                Height = 58,
                LeftRight = 16,
            },
            Widgets =
            [
                new BorderWidget
                {
                    FillColor = RgbaColor.FromRgb(0xcc_cc_cc),
                    Radius = 14,
                },
                new BorderWidget
                {
                    Constraints = { Margin = 8 },
                    FillColor = RgbaColors.White,
                    StrokeColor = ImageRepository.ColorBlue2,
                    StrokeThickness = 1,
                    Radius = 6,
                },
                _systemIsbnEntry = new TextInputWidget
                {
                    Constraints = { Margin = (16, 8) },
                    Hint = "Search ISBN...",
                    InputType = TextInputWidget.InputTypes.Number
                },
                _greenIcon = new ImageWidget
                {
                    Visible = false,
                    Image = imageRepository.IconGreenCircle.Value,
                    Constraints =
                    {
                        Size = (24, 24),
                        Right = 16,
                    },
                },
            ],
        };
        
        _scannerVisor = new ScannerVisorWidget();
        // Every detection the visor emits goes to OnDetection.
        _scannerVisor.DetectionsValue.Subscribe(OnDetection);

        // Stays visible until ActivateCamera hides it; a click raises RequestCamera so the
        // controller can ask for camera permission.
        _requestCameraButton = new ButtonWidget
        {
            Constraints =
            {
                Size = (237, 28),
                Top = 247,
            },
            Text = "Give access to camera",
            TextSize = 14,
            StyleId = "SecondaryBlue3",
            ClickAction = () => RaiseAction2(HomePageAction.RequestCamera()),
        };

        // Extra keys that insert "978", "X" and "979" into the field through InsertText; RefreshUI
        // shows this row only in the compact layout.
        _buttons978X = new HorizontalGridWidget
        {
            Constraints =
            {
                Height = 28,
                LeftRight = 16,
                Bottom = 16,
            },
            Spacing = 4,
            Widgets = [
                new ButtonWidget
                {
                    Text = "978",
                    ClickAction = () => _systemIsbnEntry.InsertText("978"),
                    StyleId = "AdditionalKeyboard",
                },
                new ButtonWidget
                {
                    Text = "X",
                    ClickAction = () => _systemIsbnEntry.InsertText("X"),
                    StyleId = "AdditionalKeyboard",
                },
                new ButtonWidget
                {
                    Text = "979",
                    ClickAction = () => _systemIsbnEntry.InsertText("979"),
                    StyleId = "AdditionalKeyboard",
                },
            ],
        };

        _autoAdding = new CheckboxWidget
        {
            Text = "Add books with buyback value to Bookshelf",
            Constraints =
            {
                Height = 24,
                Bottom = 32,
            },
        };

        // Hidden until ShowBookshelfLimitReachedPopup; its login button raises the same Footer
        // action as the footer's login code, so the controller's footer handling opens the login
        // page.
        _bookshelfLimitReachedPopup = new UniversalPopupBuilder(fontRepository)
            .WithTitle("Bookshelf limit reached")
            .WithMessage("Log in or sign up to save more books and sync your list across devices!")
            .WithSecondaryButton("Do not add a book")
            .WithButton("Log in / Sign up", () => RaiseAction2(HomePageAction.Footer(FooterAction.Codes.OpenLogin)))
            .Build();

        // The empty container right after the scanner visor takes taps outside the input and
        // removes its focus.
        Content = new OverflowWidget
        {
            Widgets =
            [
                _scannerVisor,
                new ContainerWidget
                {
                    Gestures = { new SimpleClickGesture(() => IsInputFocused = false) },
                },
                new VerticalGridWidget
                {
                    Widgets = [
                        _sellBuySegment,
                        inputOverflowWidget,
                    ],
                },
                _buttons978X,
                _autoAdding,
                _requestCameraButton,
                _message = new MessageWidget(),
                _multilineMessage = new MultilineMessageWidget(),
                new ShadowFooterWidget(),
                _bookshelfLimitReachedPopup,
            ],
        };

        CompleteInitialization();

        // Every text change, including ones made by code through the ISBN setter, goes to
        // OnSystemSearchTextChanged.
        _systemIsbnEntry.TextValue.Subscribe(OnSystemSearchTextChanged);
        
        // A segment change raises ToggleSell or ToggleBuy for the new index; the controller then
        // sets IsSell to the same value and saves it.
        _sellBuySegment.SegmentIndexValue.SubscribeToChanges(_ =>
        {
            RaiseAction2(IsSell ? HomePageAction.ToggleSell() : HomePageAction.ToggleBuy());
            RefreshUI();
        });

        _autoAdding.Checked.SubscribeToChanges(() => RaiseAction2(HomePageAction.ToggleAutoAdding()));

        // Layout depends on both size and safe area, so a change to either reruns RefreshUI.
        Root.SizeValue.SubscribeToChanges(RefreshUI);
        Root.SafeAreaValue.SubscribeToChanges(RefreshUI);
    }

    protected override void RaiseHardwareCloseAction2() => RaiseAction2(HomePageAction.HardwareBack());

    private void RefreshUI()
    {
        var size = Root.Size;
        // A zero width or height means the root has no size yet, so no layout choice is made until
        // a real size arrives.
        if (size.X == 0 || size.Y == 0) return;
        
        var safeArea = Root.SafeArea;
        var safeHeight = size.Y - safeArea.Vertical;
        
        // Example: a screen height of 800 gives a threshold of 680; a root 760 tall with 40 of
        // vertical safe area leaves 720, so the roomy layout is used, while 120 of safe area
        // leaves 640 and selects the compact one.
        var thresholdHeight = _platformInfo.ScreenHeight * 0.85;
        var isBigEnough = safeHeight > thresholdHeight;

        if (isBigEnough)
        {
            _autoAdding.Visible = IsSell;
            _buttons978X.Visible = false;
            Footer.Constraints.Height = Footer.DefaultHeight;
            Footer.Visible = true;
        }
        else
        {
            _autoAdding.Visible = false;
            _buttons978X.Visible = true;
            // Height is set to zero as well as hidden, so the footer takes no space in the compact
            // layout; the roomy branch restores DefaultHeight.
            Footer.Constraints.Height = 0;
            Footer.Visible = false;
        }
    }

    public void ShowMessage(string message, bool autoHide = true) => _message.Show(message, autoHide);
    
    public void ShowMultilineMessage(string message) => _multilineMessage.Show(message);

    public void ShowBookshelfLimitReachedPopup() => _bookshelfLimitReachedPopup.Visible = true;

    private void OnDetection(FrameResult? result)
    {
        // Frames are ignored while the page is loading, so a scan cannot start another lookup
        // during one.
        if (result == null || IsLoading) return;
        
        // Only the first ISBN found in the frame is considered, and the frame is dropped unless
        // TryParseAny accepts it.
        var barcodeIsbnString = CameraUtils.GetIsbnList(result).FirstOrDefault();
        if (!ISBN13.TryParseAny(barcodeIsbnString, out var barcodeIsbn)) return;

        // The flag is cleared in finally so a throwing Text setter cannot leave later typed text
        // suppressed.
        _blockTextIsbEvent = true;
        try
        {
            _systemIsbnEntry.Text = barcodeIsbnString;
        }
        finally
        {
            _blockTextIsbEvent = false;
        }
        
        RaiseAction2(HomePageAction.ScanISBN(barcodeIsbn));
    }
    
    public void ActivateCamera()
    {
        _requestCameraButton.Visible = false;
        _scannerVisor.ActivateCamera();
    }
    
    private void OnSystemSearchTextChanged()
    {
        if (!_blockTextIsbEvent) RaiseAction2(HomePageAction.TextISBN());
    }
    
    /// <summary>
    /// Returns the base class's loading scope with a message that matches the current mode; the
    /// caller disposes it to end that scope.
    /// </summary>
    public IDisposable LoadingUsing()
    {
        return IsSell
            ? LoadingUsing("Fetching prices from 30+ vendors…", 1, 30)
            : LoadingUsing("Fetching prices from 25+ bookstores…", 1, 25);
    }
}
