/*
 * Drives the app's page flow by handling each storyboard state. Each handler builds a fresh page
 * controller from services created or received in the constructor, runs it, and maps the
 * controller's outcomes onto the state's CompleteWith transitions. Data chosen on one page reaches
 * the next one through fields: the sell and buy ISBNs come from the home and bookshelf pages, and
 * the vendor parameters come from the results pages. Those fields must be set before the matching
 * results or vendor state runs.
 */
using Services;
using Utils;
using Widgets.Core;

namespace BraleNia;

public class MainStoryboard : MainStoryboardTemplate
{
    private readonly IPageActivator _pageActivator;
    private readonly BraleNiaAppDependencies _dependencies;
    private readonly IExternalAppService _externalAppService;
    private readonly IToastService _toastService;
    private readonly ICopyPasteService _copyPasteService;
    private readonly BraleNiaApiService _apiService;
    private readonly BookPriceProvider _bookPriceProvider;
    private readonly IBookshelfModelController _bookshelfModelController;
    private readonly RateAppController _rateAppController;
    private readonly BraleniaAnalytics _braleniaAnalytics;
    private readonly IPlatformInfo _platformInfo;
    private readonly ProAccountFeature _proAccountFeature;
    private readonly SettingsController _settingsController;
    private readonly ActiveUserController _activeUserController;
    private readonly CameraPermissionController _cameraPermissionController;
    private readonly BookshelfControllerManager _bookshelfControllerManager;
    /// <summary>
    /// Set by the sell callbacks in HomePage and BookshelfPage just before OpenSell completes.
    /// SellResultsPage reads it, and each HomePage entry clears it.
    /// </summary>
    private ISBN13? _sellIsbn;
    /// <summary>
    /// Set only by HomePage's buy callback before OpenBuy and read by BuyResultsPage; cleared on
    /// each HomePage entry.
    /// </summary>
    private ISBN13? _buyIsbn;
    /// <summary>
    /// Set by either results page's vendor callback before OpenVendor and read by VendorPage.
    /// Nothing here clears it, so it keeps the last vendor chosen.
    /// </summary>
    private VendorPageParams? _vendorPageParams;
    /// <summary>
    /// HomePage resets this to false on entry and sets it to true only inside its close callback,
    /// before CompleteWithClose runs.
    /// </summary>
    public bool Closed;

    public MainStoryboard(
        IPageActivator pageActivator,
        BraleNiaAppDependencies dependencies,
        IExternalAppService externalAppService,
        ICameraPermissionService cameraPermissionService,
        IToastService toastService,
        ICopyPasteService copyPasteService,
        BraleNiaApiService apiService,
        BookPriceProvider bookPriceProvider,
        BookshelfControllerManager bookshelfControllerManager,
        SettingsController settingsController,
        ActiveUserController activeUserController,
        ISystemActionsService systemActionsService,
        IPlatformInfo platformInfo,
        IAppLifecycleService appLifecycleService
    )
    {
        _pageActivator = pageActivator;
        _dependencies = dependencies;
        _externalAppService = externalAppService;
        _toastService = toastService;
        _copyPasteService = copyPasteService;
        _apiService = apiService;
        _bookPriceProvider = bookPriceProvider;
        _platformInfo = platformInfo;
        _bookshelfControllerManager = bookshelfControllerManager;
        _settingsController = settingsController;
        _activeUserController = activeUserController;
        // The bookshelf model comes from the manager's Wrapper, and the same instance goes to
        // every page controller that takes one.
        _bookshelfModelController = _bookshelfControllerManager.Wrapper;
        // These helpers are built once, so every page visit shares the same rating, analytics,
        // pro-account and camera-permission objects.
        _rateAppController = new(settingsController, externalAppService, _bookPriceProvider);
        _braleniaAnalytics = new(dependencies.AnalyticsService);
        _proAccountFeature = new(externalAppService, _braleniaAnalytics);
        _cameraPermissionController = new(appLifecycleService, cameraPermissionService, systemActionsService, toastService);
        // Logs the app-open event once per storyboard instance, before any page runs.
        _braleniaAnalytics.AppOpen();
        // Forwards each count published by BookCountValue to the analytics book-count event for as
        // long as the subscription lasts.
        global::Widgets.Core.WidgetUtils.Subscribe<int>(_bookshelfModelController.BookCountValue, (count) => _braleniaAnalytics.TrackBooksCount(count));
    }

    /// <summary>
    /// The STOP state only calls Stop and completes no transition itself.
    /// </summary>
    protected override void STOP(STOPState state) => Stop();

    /// <summary>
    /// The handler is async void, so control returns to the caller at the first await. The state is
    /// then completed from inside the controller's callbacks.
    /// </summary>
    protected override async void BookshelfPage(BookshelfPageState state)
    {
        await new BookshelfPageController(
            _pageActivator,
            _externalAppService,
            _settingsController,
            _toastService,
            _apiService,
            _bookPriceProvider,
            _bookshelfModelController,
            _braleniaAnalytics,
            _activeUserController,
            _copyPasteService
        ).RunAsync(
            state,
            (isbn) =>
            {
                // Stores the ISBN before completing the state, so the sell results handler reached
                // next can read it from _sellIsbn.
                _sellIsbn = isbn;
                state.CompleteWithOpenSell();
            }
        );
    }

    protected override async void ContactPage(ContactPageState state)
    {
        await new ContactPageController(_pageActivator, _externalAppService, _toastService).RunAsync(
            state.CompleteWithClose,
            state.CompleteWithOpenHome,
            state.CompleteWithOpenBookshelf,
            state.CompleteWithOpenFaq,
            state.CompleteWithOpenUser,
            state.CompleteWithOpenEmail
        );
    }

    /// <summary>
    /// The sell and buy email states share one handler, so both get the same set of transitions.
    /// </summary>
    protected override void SellEmailPage(EmailPageState state) => EmailPage(state);

    protected override void BuyEmailPage(EmailPageState state) => EmailPage(state);

    /// <summary>
    /// The controller picks the outcome by invoking one of these completion delegates, passed in
    /// this order.
    /// </summary>
    protected override async void EmailPage(EmailPageState state)
    {
        await new EmailPageController(_pageActivator, _toastService, _platformInfo, _apiService, _settingsController).RunAsync(
            state.CompleteWithClose,
            state.CompleteWithSend,
            state.CompleteWithOpenHome,
            state.CompleteWithOpenBookshelf,
            state.CompleteWithOpenContact,
            state.CompleteWithOpenFaq,
            state.CompleteWithOpenUser
        );
    }

    protected override async void FaqPage(FaqPageState state)
    {
        await new FaqPageController(_pageActivator, _platformInfo).RunAsync(
            state.CompleteWithClose,
            state.CompleteWithOpenHome,
            state.CompleteWithOpenBookshelf,
            state.CompleteWithOpenContact,
            state.CompleteWithOpenUser
        );
    }

    protected override async void TutolialPage(TutolialPageState state)
    {
        // Once the tutorial is marked complete, the state completes at once and no tutorial
        // controller is created.
        if (_settingsController.IsTutorialComplete)
        {
            state.CompleteWithOK();
            return;
        }

        await new TutolialPageController(_pageActivator).RunAsync(() =>
        {
            state.CompleteWithOK();
            // The flag is set only when the controller reports OK. If the tutorial is left any
            // other way, it shows again next time.
            _settingsController.IsTutorialComplete = true;
        });
    }

    protected override async void HomePage(HomePageState state)
    {
        // Each HomePage entry resets Closed and both ISBNs, so a sell or buy flow always starts
        // from what this visit chooses.
        Closed = false;
        _sellIsbn = null;
        _buyIsbn = null;
        await new HomePageController(_pageActivator, _cameraPermissionController, _bookPriceProvider, _braleniaAnalytics, _bookshelfModelController, _settingsController, _rateAppController).RunAsync(
            () =>
            {
                // Closed is set before the close transition, so code reacting to that transition
                // already sees true.
                Closed = true;
                state.CompleteWithClose();
            },
            state.CompleteWithOpenBookshelf,
            state.CompleteWithOpenFaq,
            state.CompleteWithOpenContact,
            state.CompleteWithOpenUser,
            (isbn) =>
            {
                _sellIsbn = isbn;
                state.CompleteWithOpenSell();
            },
            (isbn) =>
            {
                _buyIsbn = isbn;
                state.CompleteWithOpenBuy();
            }
        );
    }

    protected override async void BuyResultsPage(BuyResultsPageState state)
    {
        // The null-forgiving _buyIsbn assumes HomePage's buy callback stored an ISBN before
        // OpenBuy led here.
        await new BuyResultController(_pageActivator, _settingsController, _copyPasteService, _toastService, _bookPriceProvider, _braleniaAnalytics, _rateAppController).RunAsync(
            _buyIsbn!,
            state,
            (vendorParams) =>
            {
                _vendorPageParams = vendorParams;
                state.CompleteWithOpenVendor();
            }
        );
    }

    /// <summary>
    /// Opening sell results from the bookshelf reuses the same handler, which reads the _sellIsbn
    /// stored by BookshelfPage's callback.
    /// </summary>
    protected override void SellResultsPageFromBookshelf(SellResultsPageState state) => SellResultsPage(state);

    protected override async void SellResultsPage(SellResultsPageState state)
    {
        // Expects _sellIsbn to have been set by the HomePage or BookshelfPage sell callback before
        // this state was entered.
        await new SellResultController(_pageActivator, _bookshelfModelController, _copyPasteService, _toastService, _apiService, _braleniaAnalytics, _rateAppController).RunAsync(
            _sellIsbn!,
            state,
            (vendorParams) =>
            {
                _vendorPageParams = vendorParams;
                state.CompleteWithOpenVendor();
            }
        );
    }

    /// <summary>
    /// Both alternate vendor states share the single VendorPage handler and the stored
    /// _vendorPageParams.
    /// </summary>
    protected override void VendorPage2(VendorPageState state) => VendorPage(state);

    protected override void VendorPageFromBookshelf(VendorPageState state) => VendorPage(state);

    protected override async void VendorPage(VendorPageState state)
    {
        await new VendorPageController(
                _pageActivator,
                _braleniaAnalytics)
            .RunAsync(_vendorPageParams!.Link, state);
    }

    protected override void UserPage(UserPageState state)
    {
        // The presence of a user token alone decides whether the user route shows the account page
        // or the login page.
        if (_activeUserController.HasToken)
        {
            state.CompleteWithOpenMyAccount();
        }
        else
        {
            state.CompleteWithOpenLogin();
        }
    }

    protected override void LogInPage(LogInPageState state)
    {
        // Unlike the page handlers above, the account-related controllers run synchronously
        // through Run and receive the whole state.
        LogInPageController lc = new(_pageActivator, _dependencies, _apiService, _bookshelfControllerManager, _activeUserController, _settingsController);
        lc.Run(state);
    }

    protected override void SignUpPage(SignUpPageState state)
    {
        SignUpPageController suc = new(_pageActivator, _apiService, _bookshelfControllerManager, _activeUserController, _settingsController);
        suc.Run(state);
    }

    protected override void MyAccountPage(MyAccountPageState state)
    {
        // The shared ProAccountFeature built in the constructor is passed in here.
        MyAccountPageController mc = new(_pageActivator, _activeUserController, _bookshelfControllerManager, _proAccountFeature);
        mc.Run(state);
    }

    protected override void ResetPasswordPage(ResetPasswordPageState state)
    {
        ResetPasswordPageController rpc = new(_pageActivator, _apiService, _settingsController);
        rpc.Run(state);
    }

    protected override void FacebookLogin(FacebookLoginState state)
    {
        // The Facebook flow is built without the bookshelf manager or active user controller that
        // the Amazon and X login flows receive.
        FacebookLoginController flc = new(_pageActivator, _dependencies, _apiService);
        flc.Run(state);
    }

    protected override void AmazonLogin(AmazonLoginState state)
    {
        AmazonLoginController alc = new(_pageActivator, _dependencies, _apiService, _bookshelfControllerManager, _activeUserController);
        alc.Run(state);
    }

    protected override void XLogin(XLoginState state)
    {
        XLoginController xlc = new(_pageActivator, _dependencies, _apiService, _bookshelfControllerManager, _activeUserController);
        xlc.Run(state);
    }
}
