#pragma warning disable CS1591

namespace Services
{
	/// <summary>
	/// Records a named event with optional key/value pairs.
	/// </summary>
	public interface IAnalyticsService
	{
		void Track (string eventName, params (string Key, string Value) [] args);
	}
}
