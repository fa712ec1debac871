/*
 * Drives the account page. Run activates the page, fills in the email and Pro action, and
 * registers itself and a footer handler for the page's dispatched interactions. It then
 * asynchronously asks whether the remote bookshelf is empty. The page's delete and logout
 * dispatches land in the explicit interface methods here, and each calls CompleteWithOpenUser once
 * its work is done; closing goes home instead. Run must be called first, because these methods use
 * the _state and _page it sets.
 */
using System;
namespace BraleNia;
internal class MyAccountPageController : IOnLogOutRequested, IOnDeleteUserRequested, IOnClosePage
{
    private readonly IPageActivator _pageActivator;
    private readonly ActiveUserController _activeUserController;
    private readonly BookshelfControllerManager _bookshelfControllerManager;
    private readonly ProAccountFeature _proAccountFeature;
    private MainStoryboardTemplate.MyAccountPageState _state;
    private MyAccountPage _page;
    public MyAccountPageController(
        IPageActivator pageActivator,
        ActiveUserController activeUserController,
        BookshelfControllerManager bookshelfControllerManager,
        ProAccountFeature proAccountFeature)
    {
        _pageActivator = pageActivator;
        _activeUserController = activeUserController;
        _bookshelfControllerManager = bookshelfControllerManager;
        _proAccountFeature = proAccountFeature;
    }
    public async void Run(MainStoryboardTemplate.MyAccountPageState state)
    {
        _state = state;
        MyAccountPage page = _pageActivator.ActivateMyAccountPage();
        _page = page;
        page.Email = _activeUserController.Email;
        bool isAvailable = _proAccountFeature.IsAvailable;
        page.ProAccount = _proAccountFeature.Open;
        page.Interaction.Reset(
            this,
            new OnFooterHandler(
                state.CompleteWithOpenBookshelf,
                state.CompleteWithOpenContact,
                state.CompleteWithOpenFaq,
                state.CompleteWithOpenUser));
        // Set only after the await, so until the query returns the page keeps its default and a
        // Log Out press shows the save popup.
        page.BookshelfIsEmpty = await _bookshelfControllerManager.IsRemoteBookshelfEmptyAsync();
    }

    void IOnClosePage.Close() => _state.CompleteWithOpenHome();

    async void IOnDeleteUserRequested.DeleteUser()
    {
        await _activeUserController.DeleteActiveUser();
        _state.CompleteWithOpenUser();
    }

    void IOnLogOutRequested.LogOut()
    {
        _activeUserController.LogOut();
        _state.CompleteWithOpenUser();
    }

    async void IOnLogOutRequested.SaveBookshelfAndLogOut()
    {
        try
        {
            // The loading scope wraps only the save. The user is then logged out whether or not
            // the save threw.
            using (_page.LoadingUsing())
                await _bookshelfControllerManager.SaveRemoteItemsToLocalAsync(_page.Progress);
        }
        catch (Exception)
        {
        }
        _activeUserController.LogOut();
        _state.CompleteWithOpenUser();
    }
}
