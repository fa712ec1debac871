/*
 * Turns local notification requests and notification reactions into JSON text and back. One static
 * DataMapper is built once with the builtin conversions, JSON object and list mappings for both
 * types, and conversions for timestamps, enums, string payloads and tuple arrays. Decode parses
 * text into a JsonNode and maps it to the requested type, logging failures and returning default.
 * Encode maps an object to a JsonNode and returns its text, or null when no conversion exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Services
{
    public sealed partial class LocalNotificationRequest : IEquatable<LocalNotificationRequest>
    {
        public readonly string Id;
        public readonly string Title;
        public readonly string Body;
        public readonly DateTimeOffset Time;
        public readonly IReadOnlyDictionary<string, string> Payload;

        public LocalNotificationRequest(string id, string title, string body, DateTimeOffset time, params (string Key, string Value)[] payload)
        {
            Id = id;
            Title = title;
            Body = body;
            Time = time;
            // Copies the tuples into a new dictionary; a key repeated among the tuples throws
            // ArgumentException.
            Payload = payload.ToDictionary();
        }

        public override string ToString() => this.GetType().Name + "(" + Id + ", " + Title + ", " + Body + ", " + Time + ", " + string.Join(", ", Payload.Select(it => "[" + it.Key + "] => " + it.Value)) + ")";
        public override bool Equals(object obj) => Equals(obj as LocalNotificationRequest);
        /// <summary>
        /// The hash uses only the payload count, so requests that differ only in payload values
        /// hash alike.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(Id, Title, Body, Time, Payload.Count);
        public static bool operator ==(LocalNotificationRequest self, LocalNotificationRequest other) => EqualityComparer<LocalNotificationRequest>.Default.Equals(self, other);
        public static bool operator !=(LocalNotificationRequest self, LocalNotificationRequest other) => !(self == other);
    }

    public class NotificationDataMapper
    {
        private static readonly Logger Log = ServicesLoggerBuilder.Get();
        /// <summary>
        /// Built when the class is first used and shared by every Decode and Encode call.
        /// </summary>
        private static readonly DataMapper _notificationDataMapper = BuildSystemJsonDataMapper();

        private static DataMapper BuildSystemJsonDataMapper()
        {
            var dataMapper = new DataMapper();
            dataMapper.RegisterBuiltin();
            // Parsed JSON scalars have concrete types derived from JsonValue, so without this
            // entry the JsonValue converters below could not match.
            dataMapper.RegisterInterface<JsonValue>();
            dataMapper.RegisterJsonObject<LocalNotificationRequest>(
                deserialize: m => new(
                    id: m.GetField<string>("id"),
                    title: m.GetField<string>("title"),
                    body: m.GetField<string>("body"),
                    time: m.GetField<DateTimeOffset>("time"),
                    payload: m.GetField<(string, string)[]>("payload")
                ),
                serialize: (m,v) => new()
                {
                    ["id"] = v.Id,
                    ["title"] = v.Title,
                    ["body"] = v.Body,
                    ["time"] = m.Get<JsonValue>(v.Time),
                    ["payload"] = m.Get<JsonObject>(v.Payload),
                }
            );
            dataMapper.RegisterJsonObject<NotificationReaction>(
                deserialize: m => new(
                    source: m.GetField<NotificationSourceEnum>("source"),
                    reaction: m.GetField<ReactionEnum>("reaction"),
                    title: m.GetField<string>("title"),
                    body: m.GetField<string>("body"),
                    timestamp: m.GetField<DateTimeOffset>("timestamp"),
                    payload: m.GetField<Dictionary<string, string>>("payload")
                ),
                serialize: (m,v) => new()
                {
                    ["source"] = m.Get<JsonValue>(v.Source),
                    ["reaction"] = m.Get<JsonValue>(v.Reaction),
                    ["title"] = v.Title,
                    ["body"] = v.Body,
                    ["timestamp"] = m.Get<JsonValue>(v.Timestamp),
                    ["payload"] = m.Get<JsonObject>(v.Payload),
                }
            );
            // Timestamps travel as a JSON string of UTC ticks, and decoding restores the same
            // instant at offset zero, so an original +02:00 offset is not kept. Example:
            // 1970-01-01T00:00:00Z is written as "621355968000000000".
            dataMapper.Register<JsonValue,DateTimeOffset>((m, it) => new DateTimeOffset(long.Parse((string)it), TimeSpan.Zero));
            dataMapper.Register<DateTimeOffset,JsonValue>((m, it) => JsonValue.Create(it.UtcTicks.ToString()));
            dataMapper.Register<JsonValue, string>((m, it) => (string)it);
            dataMapper.RegisterJsonEnum<NotificationSourceEnum>(NotificationSourceEnum.None);
            dataMapper.RegisterJsonEnum<ReactionEnum>(ReactionEnum.None);
            dataMapper.RegisterJsonList<LocalNotificationRequest>();
            dataMapper.RegisterJsonList<NotificationReaction>();
            // On reading, each property value is mapped through the mapper to a string; on
            // writing, each value becomes a JSON string node.
            dataMapper.RegisterJsonObject<Dictionary<string, string>>(
                deserialize: m => m.Data.ToDictionary(it => it.Key, it => m.Mapper.Get<string>(it.Value)),
                serialize: (m,o) => { var res = new JsonObject(); foreach (var (key,value) in o) res[key] = value; return res; }
            );
            // JsonObject is sealed, so a parsed object hits this entry by exact type. It yields
            // pairs in property order, the form that the LocalNotificationRequest constructor
            // takes for its payload.
            dataMapper.Register<JsonObject, (string, string)[]>(
                (m,v) => v.Select(it => (it.Key, m.Get<string>(it.Value))).ToArray()
            );
            return dataMapper;
        }

        /// <summary>
        /// The default of List&lt;T&gt; is null, so the ?? turns null input and every failure into
        /// an empty list; this method never returns null.
        /// </summary>
        public static List<T> DecodeList<T>(string str) => Decode<List<T>>(str) ?? new List<T>();

        public static T Decode<T>(string str)
        {
            try
            {
                // Null text skips parsing and falls through to the default result.
                if (str != null)
                {
                    var json = JsonNode.Parse(str);
                    if (_notificationDataMapper.TryMap(json, out T result)) return result;
                }
            }
            catch (Exception e)
            {
                // Parse errors and exceptions thrown by converters are logged here, and the method
                // returns default.
                Log.Error(e);
            }
            return default;
        }

        public static string Encode<T>(T obj)
        {
            // Looks up a converter from obj's runtime type to JsonNode and returns null when none
            // is found; exceptions thrown by that converter are not caught here.
            if (_notificationDataMapper.TryMap(obj, out JsonNode json))
            {
                try
                {
                    return json.ToJsonString();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }
            return null;
        }
    }
}
