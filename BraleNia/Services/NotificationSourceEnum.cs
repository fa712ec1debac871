#pragma warning disable CS1591

namespace Services
{
	/// <summary>
	/// Where a notification came from.
	/// </summary>
	public enum NotificationSourceEnum
	{
		None,
		Local,
	}
}
