/*
 * Opens the pro account web page in an external browser and records an analytics event each time.
 */
using Services;

namespace BraleNia
{
    class ProAccountFeature
    {
        /// <summary>
        /// Fixed to true, so this feature always reports itself as available.
        /// </summary>
        public bool IsAvailable => true;

        private readonly IExternalAppService _externalAppService;
        private readonly BraleniaAnalytics _braleniaAnalytics;

        public ProAccountFeature(IExternalAppService externalAppService, BraleniaAnalytics braleniaAnalytics)
        {
            _externalAppService = externalAppService;
            _braleniaAnalytics = braleniaAnalytics;
        }

        /// <summary>
        /// The analytics event is recorded before the browser call, so it is counted even if
        /// opening the page fails.
        /// </summary>
        public void Open()
        {
            _braleniaAnalytics.ProAccountOpen();
            _externalAppService.OpenBrowser("https://www.shop.example/pro");
        }
    }
}
