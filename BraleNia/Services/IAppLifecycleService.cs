#pragma warning disable CS1591

namespace Services
{
	/// <summary>
	/// Whether the app's screen is in the foreground.
	/// </summary>
	public interface IAppLifecycleService
	{
		bool Resumed { get; }
	}
}
