/*
 * Runs an Amazon sign-in inside an embedded web page. Run opens the page and loads the API's
 * connect link. OnCanNavigateTo watches for the site's /callback address carrying a token, and
 * ApplyLogin hands that token to a BookshelfMergeController. If the controller reports completion
 * the login state closes; otherwise the page's merge popup takes over with the same controller.
 */
using System;
using Widgets.Camera;
using Widgets.Core;
using Widgets.Ext;

namespace BraleNia;

public class AmazonLoginController: IOnClosePage
{
  private readonly IPageActivator _pageActivator;
  private readonly BraleNiaAppDependencies _dependencies;
  private readonly BraleNiaApiService _apiService;
  private readonly BookshelfMergeController _bookshelfMergeController;
  
  private MainStoryboardTemplate.AmazonLoginState _state = null!;
  private LogInWebPage _page = null!;

  internal AmazonLoginController(IPageActivator pageActivator, BraleNiaAppDependencies dependencies, BraleNiaApiService apiService, BookshelfControllerManager bookshelfControllerManager, ActiveUserController activeUserController)
  {
    _pageActivator = pageActivator;
    _dependencies = dependencies;
    _apiService = apiService;
    _bookshelfMergeController = new BookshelfMergeController(bookshelfControllerManager, activeUserController);
  }

  internal void Run(MainStoryboardTemplate.AmazonLoginState state)
  {
    // Run must come before any navigation or close callback, since those read _state and _page.
    _state = state;

    var page = _page = _pageActivator.ActivatePage<LogInWebPage>(new LogInWebPage(_pageActivator.ImageRepository, _pageActivator.FontRepository));
    page.CanNavigateTo = OnCanNavigateTo;
    var onPageAnswerHandlers = new DefaultMergeBookshelfAnswerHandler(_page, _bookshelfMergeController, _state.CompleteWithClose);
    // This controller answers page close, and the merge handler answers the popup and is given
    // CompleteWithClose to finish with.
    page.Interaction.Reset([this, onPageAnswerHandlers]);

    var endUrl = "https://" + _apiService.ApiHost.Replace("api.", "") + "/callback?token=~token~";
    var url = _apiService.BaseApiLink + "/connect/amazon?_return_to=" + Uri.EscapeDataString(endUrl);
    Console.WriteLine("==== Start URL ===> " + url);
    page.LoadUrl(url);
  }

  private bool OnCanNavigateTo(string url)
  {
    Console.WriteLine("==== URL ===> " + url?.Split('?')[0]);
    
    if (Uri.TryCreate(url, UriKind.Absolute, out var uri)
        && Uri.TryCreate("https://" + _apiService.ApiHost.Replace("api.", "") + "/callback", UriKind.Absolute, out var callbackUri)
        && uri.Scheme == Uri.UriSchemeHttps
        && string.Equals(uri.Authority, callbackUri.Authority, StringComparison.OrdinalIgnoreCase)
        && uri.AbsolutePath == "/callback")
    {
      // Uri.Query starts with '?', so the first split part is empty and, like any part without
      // exactly one '=', is skipped; the first "token" pair wins.
      foreach (var part in uri.Query?.Split('?', '&') ?? Array.Empty<string>())
      {
        var pair = part.Split('=');
        if (pair.Length == 2 && pair[0] == "token")
        {
          ApplyLogin(pair[1]);
          // Returning false stops the browser from loading the callback page once the token is
          // taken.
          return false;
        }
      }
    }
    
    return true;
  }

  /// <summary>
  /// Async void: the navigation callback cannot await, so a failing merge check shows as an alert
  /// here.
  /// </summary>
  private async void ApplyLogin(string token)
  {
    try
    {
      var completed = await _bookshelfMergeController.OnLogin(null, token);
      if (completed)
      {
        _state.CompleteWithClose();
      }
      else
      {
        _page.ShowMergePopup();
      }
    }
    catch (Exception e)
    {
      _page.Alert = ErrorUtils.ExtractMessage(e);
    }
  }

  void IOnClosePage.Close()
  {
    _state.CompleteWithClose();
  }
}
