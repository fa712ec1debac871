/*
 * Starts a browser-based social login. It opens the external browser at the API's connect endpoint
 * with a return URL whose token placeholder is left for the server to fill. It then activates a
 * LogInWebPage on the same endpoint and registers itself on that page's bus. Run must be called
 * before Close, which reports the close to the stored state.
 */
using System;
using System.Security.Principal;
using System.Text.Json;
using Services;
using Widgets.Ext;

namespace BraleNia
{
    public class FacebookLoginController : IOnClosePage
    {
        private readonly IPageActivator _pageActivator;
        private readonly BraleNiaAppDependencies _dependencies;
        private readonly BraleNiaApiService _apiService;
        private MainStoryboardTemplate.FacebookLoginState? _state;
        private DefaultWebPage? _page;

        public FacebookLoginController(IPageActivator pageActivator, BraleNiaAppDependencies dependencies, BraleNiaApiService apiService)
        {
            _pageActivator = pageActivator;
            _dependencies = dependencies;
            _apiService = apiService;
        }

        internal void Run(MainStoryboardTemplate.FacebookLoginState state)
        {
            // The return URL is escaped as one value so its own query string stays inside
            // return_url.
            _dependencies.ExternalAppService.OpenBrowser($"{_apiService.BaseApiLink}/connect/facebook?return_url={Uri.EscapeDataString($"braleniaapp://bralenia.com/callback?token=~token~")}");
            _state = state;

            var page = _page = _pageActivator.ActivatePage<LogInWebPage>(new LogInWebPage(_pageActivator.ImageRepository, _pageActivator.FontRepository));
            // Puts this controller on the page's interaction bus so a close on the page reaches
            // IOnClosePage.Close below.
            page.Interaction.Reset(this);
            page.LoadUrl($"{_apiService.BaseApiLink}/connect/facebook");
        }

        void IOnClosePage.Close()
        {
            _state!.CompleteWithClose();
        }
    }
}
