/*
 * Runs one vendor page session: RunAsync opens the page, loads the URL and registers this
 * controller and a footer handler for its interactions. The handlers then complete the storyboard
 * state, track analytics events or forward to the page.
 */
using System.Threading.Tasks;
using Services;

namespace BraleNia
{
    internal class VendorPageController : IOnClosePage, IOnPrintRequest, IOnCurrentUrlChanged
    {
        static readonly Logger Log = BraleNiaLoggerBuilder.Get();
        readonly IPageActivator _pageActivator;
        readonly BraleniaAnalytics _braleniaAnalytics;
        MainStoryboardTemplate.VendorPageState _state;
        VendorPage _page;

        public VendorPageController(IPageActivator pageActivator, BraleniaAnalytics braleniaAnalytics)
        {
            _pageActivator = pageActivator;
            _braleniaAnalytics = braleniaAnalytics;
        }

        internal async Task RunAsync(
            string url,
            MainStoryboardTemplate.VendorPageState state)
        {
            Log.Debug($"Run() | {url}");
            _state = state;
            // _page is stored here because the print handler later calls Print on it.
            var page = _page = _pageActivator.ActivateVendorPage();
            page.LoadUrl(url);
            page.Interaction.Reset(
                this,
                new OnFooterHandler(
                    state.CompleteWithOpenBookshelf,
                    state.CompleteWithOpenContact,
                    state.CompleteWithOpenFaq,
                    state.CompleteWithOpenUser));
        }

        void IOnClosePage.Close()
        {
            // Does nothing until RunAsync has stored a state.
            _state?.CompleteWithClose();
        }

        void IOnPrintRequest.Print()
        {
            _braleniaAnalytics.Track("ak_vendor_page_print");
            _page.Print();
        }

        void IOnCurrentUrlChanged.OnUrlChanged(string url)
        {
            // Each URL the browser reports through the page is passed on for tracking.
            _braleniaAnalytics.TrackUrl(url);
        }
    }
}
