#pragma warning disable CS1591

namespace Services
{
	/// <summary>
	/// Opens this app's page in the system settings (to grant a refused permission).
	/// </summary>
	public interface ISystemActionsService
	{
		void OpenSystemSettingsApp ();
	}
}
