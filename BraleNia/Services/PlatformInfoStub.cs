/*
 * Placeholder platform info: every string method returns empty, settings cannot be opened, and
 * opening them does nothing.
 */
using System.Reactive.Linq;

namespace Services
{
	/// <summary>
	/// Fixed values with zero insets and screen height; Changed never fires.
	/// </summary>
	public class PlatformInfoStub : IPlatformInfo
	{
		public double SafeAreaInsetsLeft => 0;
		public double SafeAreaInsetsRight => 0;
		public double SafeAreaInsetsTop => 0;
		public double SafeAreaInsetsBottom => 0;
		public double ScreenHeight => 0;
		/// <summary>
		/// Adding and removing handlers do nothing, so no handler is stored.
		/// </summary>
		public event Action? Changed { add { } remove { } }

		public bool CanOpenSystemSettingsApp()
		{
			return false;
		}

		public void OpenSystemSettingsApp()
		{
		}

		public string GetAppVersion()
		{
			return "";
		}

		public string GetSystemName()
		{
			return "";
		}

		public string GetAppInfo()
		{
			return "";
		}
	}
}
