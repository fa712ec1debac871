/*
 * Shows one page at a time in a single window, creating each page with the shared image and font
 * repositories and passing it through ActivatePage. The active page is held in a bindable value
 * that starts empty. Safe-area insets from the platform info are copied onto that page's root on
 * activation and whenever the platform reports a change. Pages also receive the theme and whether
 * a user token exists.
 */
using Services;
using Widgets.Core;

namespace BraleNia;

public class PageActivatorBase : IPageActivator
{
	private readonly BraleniaTheme _theme;
	private readonly ISingleWindowHost _singleWindowHost;
	private readonly ImageRepository _imageRepository;
	private readonly FontRepository _fontRepository;
	private readonly IPlatformInfo _platformInfo;
	private readonly ActiveUserController _activeUserController;
	private readonly SettingsController _settingsController;
	public ImageRepository ImageRepository => _imageRepository;
	public FontRepository FontRepository => _fontRepository;
	/// <summary>
	/// Holds the currently shown page; it starts as null and is replaced only by ActivatePage.
	/// </summary>
	public readonly BindableValue<IPage?> _activePageValue;

	public PageActivatorBase(BraleniaTheme theme, ISingleWindowHost singleWindowHost, ImageRepository imageRepository, FontRepository fontRepository, IPlatformInfo platformInfo, ActiveUserController currentActiveUserHolder, SettingsController settingsController)
	{
		_theme = theme;
		_singleWindowHost = singleWindowHost;
		_imageRepository = imageRepository;
		_fontRepository = fontRepository;
		_platformInfo = platformInfo;
		_activeUserController = currentActiveUserHolder;
		_settingsController = settingsController;
		_activePageValue = new BindableValue<IPage?>(null);
		// Insets are re-applied on every platform change to whichever page is active at that
		// moment.
		_platformInfo.Changed += UpdateSafeArea;
	}

	/// <summary>
	/// Copies the insets as left, top, right, bottom, cast to float; does nothing until a page has
	/// been activated.
	/// </summary>
	void UpdateSafeArea()
	{
		var activePage = _activePageValue.Value;
		if (activePage is null) return;
		activePage.Root.SafeArea = ((float)_platformInfo.SafeAreaInsetsLeft, (float)_platformInfo.SafeAreaInsetsTop, (float)_platformInfo.SafeAreaInsetsRight, (float)_platformInfo.SafeAreaInsetsBottom);
	}
	/// <summary>
	/// Marks the old page inactive before the new one becomes active, so at most one page is active
	/// at a time. The theme is set before the window is shown. The new page gets the current
	/// safe-area insets at once, and again on each platform change.
	/// </summary>
	public T ActivatePage<T>(T page) where T : IPage
	{
		var oldActivePage = _activePageValue.Value;
		if (oldActivePage is not null) oldActivePage.IsActive = false;
		page.Root.Content.Theme = _theme;
		_activePageValue.Value = page;
		// Must follow the assignment above, since UpdateSafeArea reads the page from
		// _activePageValue.
		UpdateSafeArea();
		page.IsActive = true;
		_singleWindowHost.ShowWindow(page.Root);
		// Set from the token state at activation time; this class does not refresh it later.
		page.HasActiveUser = _activeUserController.HasToken;
		return page;
	}
	/// <summary>
	/// Each call builds a new page and passes it through ActivatePage; only the FAQ page also gets
	/// the settings, and only HomePage gets the platform info.
	/// </summary>
	public IFaqPage ActivateFaqPage() => ActivatePage(new FaqPage(_imageRepository, _fontRepository, _settingsController));
	public ITutorialPage ActivateTutorial() => ActivatePage(new TutorialPage(_imageRepository, _fontRepository));
	public HomePage ActivateHomePage2() => ActivatePage(new HomePage(_imageRepository, _fontRepository, _platformInfo));
	public SellResultPage ActivateSellResultsPage() => ActivatePage(new SellResultPage(_imageRepository, _fontRepository));
	public BuyResultPage ActivateBuyRentResultsPage() => ActivatePage(new BuyResultPage(_imageRepository, _fontRepository));
	public IContactPage ActivateContactPage() => ActivatePage(new ContactPage(_imageRepository, _fontRepository));
	public EmailPage ActivateEmailPage() => ActivatePage(new EmailPage(_imageRepository, _fontRepository));
	public BookshelfPage ActivateBookshelfPage() => ActivatePage(new BookshelfPage(_imageRepository, _fontRepository));
	public VendorPage ActivateVendorPage() => ActivatePage(new VendorPage(_imageRepository, _fontRepository));
	public LogInPage ActivateLoginPage() => ActivatePage(new LogInPage(_imageRepository, _fontRepository));
	public SignUpPage ActivateSignUpPage() => ActivatePage(new SignUpPage(_imageRepository, _fontRepository));
	public MyAccountPage ActivateMyAccountPage() => ActivatePage(new MyAccountPage(_imageRepository, _fontRepository));
	public ResetPasswordPage ActivateResetPasswordPage() => ActivatePage(new ResetPasswordPage(_imageRepository, _fontRepository));
}
