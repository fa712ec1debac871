#pragma warning disable CS1591

using System.Collections.Generic;
using System.Linq;

namespace Services
{
	public sealed partial class LocalNotificationRequest
	{
		/// <summary>
		/// Equal when every field and every payload pair is equal.
		/// </summary>
		public bool Equals (LocalNotificationRequest? other) =>
			other is not null
			&& (ReferenceEquals (this, other)
				|| Id == other.Id && Title == other.Title && Body == other.Body && Time.Equals (other.Time)
				&& NotificationPayload.Equal (Payload, other.Payload));
	}

	public sealed partial class NotificationReaction
	{
		/// <summary>
		/// Equal when every field and every payload pair is equal.
		/// </summary>
		public bool Equals (NotificationReaction? other) =>
			other is not null
			&& (ReferenceEquals (this, other)
				|| Source == other.Source && Reaction == other.Reaction && Title == other.Title && Body == other.Body
				&& Timestamp.Equals (other.Timestamp) && NotificationPayload.Equal (Payload, other.Payload));
	}

	static class NotificationPayload
	{
		/// <summary>
		/// Same keys with the same values, in any order.
		/// </summary>
		public static bool Equal (IReadOnlyDictionary<string, string> payload, IReadOnlyDictionary<string, string> other) =>
			payload.Count == other.Count && payload.All (it => other.TryGetValue (it.Key, out var value) && value == it.Value);
	}
}
