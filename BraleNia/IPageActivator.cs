/*
 * Factory contract with one parameterless activation method per page kind, most returning concrete
 * page classes, and a few interfaces for FAQ, contact and tutorial. It also exposes shared image
 * and font repositories.
 */
using Utils;
using Widgets.Core;
using Widgets.Ext;
using BraleNia;

namespace BraleNia;

public interface IPageActivator
{
	IFaqPage ActivateFaqPage();
	EmailPage ActivateEmailPage();
	BookshelfPage ActivateBookshelfPage();
	SellResultPage ActivateSellResultsPage();
	BuyResultPage ActivateBuyRentResultsPage();
	IContactPage ActivateContactPage();
	VendorPage ActivateVendorPage();
	ITutorialPage ActivateTutorial();
	HomePage ActivateHomePage2();
	/// <summary>
	/// The generic member takes a page object and returns a T, where T must implement IPage.
	/// </summary>
	T ActivatePage<T>(T page) where T : IPage;
	LogInPage ActivateLoginPage();
	SignUpPage ActivateSignUpPage();
	MyAccountPage ActivateMyAccountPage();
	ImageRepository ImageRepository { get; }
	ResetPasswordPage ActivateResetPasswordPage();
	FontRepository FontRepository { get; }
}
