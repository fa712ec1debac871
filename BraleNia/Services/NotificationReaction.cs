/*
 * Immutable record of how a user reacted to a notification: its source, the reaction, its text, a
 * timestamp and a string payload. From builds one from a LocalNotificationRequest stamped with the
 * current time. ChangeReaction makes a copy with only the reaction replaced.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Services
{
    public sealed partial class NotificationReaction : IEquatable<NotificationReaction>
    {
        public readonly NotificationSourceEnum Source;
        public readonly ReactionEnum Reaction;
        public readonly string Title;
        public readonly string Body;
        public readonly DateTimeOffset Timestamp;
        public readonly IReadOnlyDictionary<string, string> Payload;

        public NotificationReaction(NotificationSourceEnum source, ReactionEnum reaction, string title, string body, DateTimeOffset timestamp, IReadOnlyDictionary<string, string> payload)
        {
            Source = source;
            Reaction = reaction;
            Title = title;
            Body = body;
            Timestamp = timestamp;
            // Copies the payload into a new dictionary, so later changes to the caller's
            // dictionary do not show up here.
            Payload = payload.ToDictionary();
        }

        public override string ToString() => this.GetType().Name + "(" + Source + ", " + Reaction + ", " + Title + ", " + Body + ", " + Timestamp + ", " + string.Join(", ", Payload.Select(it => "[" + it.Key + "] => " + it.Value)) + ")";

        public static NotificationReaction From(ReactionEnum reaction, LocalNotificationRequest notif) =>
            new NotificationReaction(NotificationSourceEnum.Local, reaction, notif.Title, notif.Body, DateTimeOffset.Now, notif.Payload);

        /// <summary>
        /// Keeps the original timestamp instead of taking a new one.
        /// </summary>
        public NotificationReaction ChangeReaction(ReactionEnum reaction) => new NotificationReaction(Source, reaction, Title, Body, Timestamp, Payload);

        public override bool Equals(object obj) => Equals(obj as NotificationReaction);
        /// <summary>
        /// The hash uses only the payload count, not its entries.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(Source, Reaction, Title, Body, Timestamp, Payload.Count);
        public static bool operator ==(NotificationReaction self, NotificationReaction other) => EqualityComparer<NotificationReaction>.Default.Equals(self, other);
        public static bool operator !=(NotificationReaction self, NotificationReaction other) => !(self == other);
    }
}
