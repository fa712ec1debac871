#pragma warning disable CS1591

namespace Services
{
	/// <summary>
	/// Opens a URL in the system browser, or the app's page in the store.
	/// </summary>
	public interface IExternalAppService
	{
		void OpenBrowser (string url);
		void OpenMarket (string url);
	}
}
