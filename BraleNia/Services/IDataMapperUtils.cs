#pragma warning disable CS1591

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Services
{
	/// <summary>
	/// JSON converters on top of DataMapper: objects, enums and lists to and from System.Text.Json
	/// nodes.
	/// </summary>
	public static class IDataMapperUtils
	{
		/// <summary>
		/// default(T) when no converter matches.
		/// </summary>
		public static T Get<T> (this IDataMapper self, object? obj) =>
			self.TryMap (obj!, out T result) ? result : default!;

		/// <summary>
		/// Maps a JSON node: the node itself first, then (for a value) the string, double or bool
		/// inside it, so the builtin converters apply. A missing or null node goes through the
		/// null converters.
		/// </summary>
		public static T GetNode<T> (this IDataMapper self, JsonNode? node)
		{
			if (node == null)
				return self.Get<T> (null);
			if (self.TryMap (node, out T result))
				return result;
			if (node is JsonValue value)
			{
				switch (value.GetValueKind ())
				{
				case JsonValueKind.String:
					return self.Get<T> (value.TryGetValue (out string? text) ? text : JsonSerializer.Deserialize<string> (value.ToJsonString ()));
				case JsonValueKind.Number:
					return self.Get<T> (double.Parse (value.ToJsonString (), CultureInfo.InvariantCulture));
				case JsonValueKind.True:
				case JsonValueKind.False:
					return self.Get<T> (value.GetValue<bool> ());
				}
			}
			return default!;
		}

		/// <summary>
		/// Registers JsonObject to T, and T to JsonObject and to JsonNode.
		/// </summary>
		public static void RegisterJsonObject<T> (this DataMapper self, Func<JsonObjectReader, T> deserialize, Func<IDataMapper, T, JsonObject> serialize)
		{
			self.Register<JsonObject, T> ((m, it) => deserialize (new JsonObjectReader (it, m)));
			self.Register<T, JsonObject> ((m, it) => serialize (m, it));
			self.Register<T, JsonNode> ((m, it) => serialize (m, it));
		}

		/// <summary>
		/// Enums are written by name and read by name (any case) or by number; anything else,
		/// null included, reads as defaultValue.
		/// </summary>
		public static void RegisterJsonEnum<TEnum> (this DataMapper self, TEnum defaultValue) where TEnum : struct, Enum
		{
			self.Register<JsonValue, TEnum> ((m, it) => it.GetValueKind () switch
			{
				JsonValueKind.String => ParseEnum (it.TryGetValue (out string? text) ? text : null, defaultValue),
				JsonValueKind.Number => ParseEnum (it.ToJsonString (), defaultValue),
				_ => defaultValue,
			});
			self.Register<string, TEnum> ((m, it) => ParseEnum (it, defaultValue));
			self.Register<double, TEnum> ((m, it) => ParseEnum (it.ToString (CultureInfo.InvariantCulture), defaultValue));
			self.RegisterNull (m => defaultValue);
			self.Register<TEnum, JsonValue> ((m, it) => JsonValue.Create (it.ToString ()));
			self.Register<TEnum, JsonNode> ((m, it) => JsonValue.Create (it.ToString ()));
		}

		/// <summary>
		/// An item without a converter to JsonNode is written as a plain JSON value if it is a
		/// string, bool or number, else as null.
		/// </summary>
		static JsonNode? ToNode<T> (IDataMapper m, T item)
		{
			if (item == null)
				return null;
			if (m.TryMap (item, out JsonNode node))
				return node;
			var type = item.GetType ();
			return type.IsPrimitive || item is string or decimal ? JsonSerializer.SerializeToNode (item, type) : null;
		}

		static TEnum ParseEnum<TEnum> (string? text, TEnum defaultValue) where TEnum : struct, Enum =>
			Enum.TryParse (text, true, out TEnum value) && Enum.IsDefined (value) ? value : defaultValue;

		/// <summary>
		/// Registers JsonArray to List of T (also read as T[], IEnumerable, IReadOnlyList and
		/// IReadOnlyCollection of T), and List of T or T[] to JsonArray and JsonNode. Each item
		/// goes through the mapper.
		/// </summary>
		public static void RegisterJsonList<T> (this DataMapper self)
		{
			static List<T> Read (IDataMapper m, JsonArray array) => array.Select (it => m.GetNode<T> (it)).ToList ();
			static JsonArray Write (IDataMapper m, IEnumerable<T> items) => new JsonArray (items.Select (it => ToNode (m, it)).ToArray ());

			self.Register<JsonArray, List<T>> (Read);
			self.Register<JsonArray, T[]> ((m, it) => Read (m, it).ToArray ());
			self.Register<JsonArray, IEnumerable<T>> (Read);
			self.Register<JsonArray, IReadOnlyList<T>> (Read);
			self.Register<JsonArray, IReadOnlyCollection<T>> (Read);
			self.Register<List<T>, JsonArray> (Write);
			self.Register<List<T>, JsonNode> (Write);
			self.Register<T[], JsonArray> (Write);
			self.Register<T[], JsonNode> (Write);
		}
	}

	/// <summary>
	/// What a RegisterJsonObject deserializer reads from: the object and the mapper for its fields.
	/// </summary>
	public sealed class JsonObjectReader
	{
		public JsonObjectReader (JsonObject data, IDataMapper mapper)
		{
			Data = data;
			Mapper = mapper;
		}

		public JsonObject Data { get; }
		public IDataMapper Mapper { get; }

		/// <summary>
		/// A missing field reads like a JSON null.
		/// </summary>
		public T GetField<T> (string name) => Mapper.GetNode<T> (Data[name]);
	}
}
