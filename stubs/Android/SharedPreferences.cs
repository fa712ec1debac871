// Stand-in for the Android API (Mono.Android): Android.Content's ISharedPreferences. Here each
// preferences file is a JSON file <ANDROID_DATA_DIR>/shared_prefs/<name>.json (strings and string
// sets), read when first asked for and rewritten by Commit/Apply.
#pragma warning disable CS1591

using System.Text.Json;

namespace Android.Content
{
	/// <summary>
	/// Shares one in-memory dictionary per file path, loaded from JSON on the first Get. Commit
	/// applies an editor's clear first, then its puts and removes, rewrites the file and notifies
	/// listeners for each changed key.
	/// </summary>
	public interface ISharedPreferences : Android.Runtime.IJavaObject
	{
		string? GetString (string? key, string? defValue);
		ICollection<string>? GetStringSet (string? key, ICollection<string>? defValues);
		bool Contains (string? key);
		ISharedPreferencesEditor Edit ();
		void RegisterOnSharedPreferenceChangeListener (ISharedPreferencesOnSharedPreferenceChangeListener? listener);
		void UnregisterOnSharedPreferenceChangeListener (ISharedPreferencesOnSharedPreferenceChangeListener? listener);
	}

	public interface ISharedPreferencesEditor : Android.Runtime.IJavaObject
	{
		ISharedPreferencesEditor PutString (string? key, string? value);
		ISharedPreferencesEditor PutStringSet (string? key, ICollection<string>? values);
		ISharedPreferencesEditor Remove (string? key);
		ISharedPreferencesEditor Clear ();
		bool Commit ();
		void Apply ();
	}

	public interface ISharedPreferencesOnSharedPreferenceChangeListener : Android.Runtime.IJavaObject
	{
		void OnSharedPreferenceChanged (ISharedPreferences? sharedPreferences, string? key);
	}

	sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
	{
		static readonly Dictionary<string, SharedPreferences> s_open = new ();

		readonly string _path;
		readonly Dictionary<string, JsonElement> _values;
		readonly List<ISharedPreferencesOnSharedPreferenceChangeListener> _listeners = new ();

		SharedPreferences (string path)
		{
			_path = path;
			_values = File.Exists (path)
				? JsonSerializer.Deserialize<Dictionary<string, JsonElement>> (File.ReadAllText (path)) ?? new ()
				: new ();
		}

		internal static SharedPreferences Get (string name)
		{
			var path = System.IO.Path.Combine (Context.DataDir, "shared_prefs", name + ".json");
			lock (s_open)
			{
				if (!s_open.TryGetValue (path, out var prefs))
					s_open[path] = prefs = new SharedPreferences (path);
				return prefs;
			}
		}

		public string? GetString (string? key, string? defValue)
		{
			// A value that is not a string gives defValue here, where Android throws
			// ClassCastException.
			lock (_values)
				return key != null && _values.TryGetValue (key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString () : defValue;
		}

		public ICollection<string>? GetStringSet (string? key, ICollection<string>? defValues)
		{
			lock (_values)
				return key != null && _values.TryGetValue (key, out var v) && v.ValueKind == JsonValueKind.Array
					? v.EnumerateArray ().Select (e => e.GetString () ?? "").ToHashSet ()
					: defValues;
		}

		public bool Contains (string? key)
		{
			lock (_values)
				return key != null && _values.ContainsKey (key);
		}

		public ISharedPreferencesEditor Edit () => new Editor (this);

		public void RegisterOnSharedPreferenceChangeListener (ISharedPreferencesOnSharedPreferenceChangeListener? listener)
		{
			if (listener != null)
				_listeners.Add (listener);
		}

		public void UnregisterOnSharedPreferenceChangeListener (ISharedPreferencesOnSharedPreferenceChangeListener? listener)
		{
			if (listener != null)
				_listeners.Remove (listener);
		}

		void Apply (Dictionary<string, JsonElement?> changes, bool clear)
		{
			string json;
			lock (_values)
			{
				if (clear)
					_values.Clear ();
				foreach (var (key, value) in changes)
				{
					if (value is { } v)
						_values[key] = v;
					else
						_values.Remove (key);
				}
				json = JsonSerializer.Serialize (_values, new JsonSerializerOptions { WriteIndented = true });
				Directory.CreateDirectory (System.IO.Path.GetDirectoryName (_path)!);
				File.WriteAllText (_path, json);
			}
			foreach (var key in changes.Keys)
				foreach (var listener in _listeners.ToArray ())
					listener.OnSharedPreferenceChanged (this, key);
		}

		sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
		{
			readonly SharedPreferences _prefs;
			readonly Dictionary<string, JsonElement?> _changes = new ();
			bool _clear;

			public Editor (SharedPreferences prefs)
			{
				_prefs = prefs;
			}

			public ISharedPreferencesEditor PutString (string? key, string? value)
			{
				_changes[key ?? ""] = value is null ? null : JsonSerializer.SerializeToElement (value);
				return this;
			}

			public ISharedPreferencesEditor PutStringSet (string? key, ICollection<string>? values)
			{
				_changes[key ?? ""] = values is null ? null : JsonSerializer.SerializeToElement (values.Distinct ().ToArray ());
				return this;
			}

			public ISharedPreferencesEditor Remove (string? key)
			{
				_changes[key ?? ""] = null;
				return this;
			}

			public ISharedPreferencesEditor Clear ()
			{
				_clear = true;
				return this;
			}

			public bool Commit ()
			{
				_prefs.Apply (_changes, _clear);
				_changes.Clear ();
				_clear = false;
				return true;
			}

			/// <summary>
			/// Here Apply writes to disk synchronously through Commit, while Android's Apply
			/// updates memory at once and writes in the background.
			/// </summary>
			public void Apply () => Commit ();
		}
	}
}
