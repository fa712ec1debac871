#pragma warning disable CS1591

using System.Collections.Generic;
using System.Text.Json;

namespace Services
{
	/// <summary>
	/// Writes a request body as a JSON object; values are written by their runtime type (strings,
	/// numbers, lists).
	/// </summary>
	public class JsonParser
	{
		/// <summary>
		/// A null payload gives null (no body).
		/// </summary>
		public string? Encode (Dictionary<string, object>? payload) =>
			payload == null ? null : JsonSerializer.Serialize (payload);
	}
}
