#pragma warning disable CS1591

namespace Services
{
	/// <summary>
	/// What the user did with a notification.
	/// </summary>
	public enum ReactionEnum
	{
		None,
	}
}
