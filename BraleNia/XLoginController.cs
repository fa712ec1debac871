/*
 * Runs a Twitter log-in inside a web page. Run stores the state, activates the page and loads the
 * API's connect address with a return address on the site host. Every navigation the page then
 * attempts goes through OnCanNavigateTo. A navigation to that callback with a token is cancelled,
 * and the token goes to the merge controller, which either completes the state or leaves the merge
 * popup on the page. Run must come first, since _state and _page start out null.
 */
using Services;
using System;

namespace BraleNia;

public class XLoginController :
    IOnClosePage
{
    private readonly IPageActivator _pageActivator;
    private readonly BraleNiaAppDependencies _dependencies;
    private readonly BraleNiaApiService _apiService;
    private readonly BookshelfMergeController _bookshelfMergeController;

    private MainStoryboardTemplate.XLoginState _state = null!;

    private LogInWebPage _page = null!;

    public XLoginController(
        IPageActivator pageActivator,
        BraleNiaAppDependencies dependencies,
        BraleNiaApiService apiService,
        BookshelfControllerManager bookshelfControllerManager,
        ActiveUserController activeUserController)
    {
        _pageActivator = pageActivator;
        _dependencies = dependencies;
        _apiService = apiService;

        _bookshelfMergeController = new BookshelfMergeController(bookshelfControllerManager, activeUserController);
    }

    internal void Run(MainStoryboardTemplate.XLoginState state)
    {
        _state = state;
        var page = _page = _pageActivator.ActivatePage(new LogInWebPage(
            _pageActivator.ImageRepository,
            _pageActivator.FontRepository));
        // Set before the first URL loads, so every navigation, including the start page, passes
        // this check.
        page.CanNavigateTo = OnCanNavigateTo;
        var mergeBookshelfAnswerHandler = new DefaultMergeBookshelfAnswerHandler(
            page: _page,
            bookshelfMergeController: _bookshelfMergeController,
            completeWithClose: state.CompleteWithClose);
        page.Interaction.Reset(this, mergeBookshelfAnswerHandler);

        var uriCallback = "https://" + _apiService.ApiHost.Replace("api.", "") + "/callback?token=~token~";
        // EscapeDataString keeps the whole return address as a single query value.
        var uriStart = _apiService.BaseApiLink + "/connect/twitter" +
            "?_return_to=" + Uri.EscapeDataString(uriCallback);
        Console.WriteLine("==== Start URL ===> " + uriStart);
        page.LoadUrl(uriStart);
    }

    private bool OnCanNavigateTo(string url)
    {
        // Only the part before '?' is logged, so the token stays out of the console; a null URL
        // prints nothing after the arrow.
        Console.WriteLine("==== URL ===> " + url?.Split('?')[0]);
        // Returning false cancels the navigation once a token is found on the https callback
        // authority; any other URL, including unparsable ones, is allowed.
        if (Uri.TryCreate(url, UriKind.Absolute, out var uri)
            && Uri.TryCreate("https://" + _apiService.ApiHost.Replace("api.", "") + "/callback", UriKind.Absolute, out var callbackUri)
            && uri.Scheme == Uri.UriSchemeHttps
            && string.Equals(uri.Authority, callbackUri.Authority, StringComparison.OrdinalIgnoreCase))
            if (uri.AbsolutePath == "/callback")
                foreach (var queryString in uri.Query?.Split('?', '&') ?? [])
                {
                    // For the query "?a=1&token=abc", the parts are "", "a=1" and "token=abc", so
                    // the third passes abc on unescaped. A value containing '=' splits into three
                    // parts and is skipped.
                    var keyValue = queryString.Split('=');
                    if (keyValue.Length == 2 && keyValue[0] == "token")
                    {
                        ApplyLogin(keyValue[1]);
                        return false;
                    }
                }

        return true;
    }

    /// <summary>
    /// async void, fired from the navigation callback so navigation is not blocked, so a failing
    /// merge check shows as an alert here; no email is known for social login, hence null.
    /// </summary>
    private async void ApplyLogin(string token)
    {
        try
        {
            var isSwitchUser = await _bookshelfMergeController.OnLogin(null, token);
            if (isSwitchUser)
                _state.CompleteWithClose();
            else
                _page.ShowMergePopup();
        }
        catch (Exception e)
        {
            _page.Alert = ErrorUtils.ExtractMessage(e);
        }
    }

    /// <summary>
    /// Closing the page ends the flow the same way a switched user does.
    /// </summary>
    void IOnClosePage.Close()
        => _state.CompleteWithClose();
}
