// Stand-in for UnityEngine.PlayerPrefs: kept in a file in ANIMAL_DATA (Application.persistentDataPath), saved on Save() and at exit.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// HasKey and DeleteAll are absent here, unlike Unity's PlayerPrefs.
	/// </summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, JsonElement> _values;
		/// <summary>
		/// Unity keeps these values in a platform store, such as the registry on Windows or a plist
		/// on macOS; this stub keeps them in one JSON file.
		/// </summary>
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, JsonElement> Values
		{
			get
			{
				if (_values == null)
					_values = File.Exists(FilePath)
						? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
						: new Dictionary<string, JsonElement>();
				return _values;
			}
		}
		internal static void Reload() { _values = null; }
		static void Set(string key, object value) { Values[key] = JsonSerializer.SerializeToElement(value); }

		public static void SetInt(string key, int value) { Set(key, new[] { "i", value.ToString(CultureInfo.InvariantCulture) }); }
		public static void SetFloat(string key, float value) { Set(key, new[] { "f", value.ToString("R", CultureInfo.InvariantCulture) }); }
		public static void SetString(string key, string value) { Set(key, new[] { "s", value ?? "" }); }
		static string Get(string key, string kind)
		{
			if (!Values.TryGetValue(key, out JsonElement e)) return null;
			string[] v = e.Deserialize<string[]>();
			return v[0] == kind ? v[1] : null;
		}
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			string v = Get(key, "i");
			return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture);
		}
		public static float GetFloat(string key) { return GetFloat(key, 0); }
		public static float GetFloat(string key, float defaultValue)
		{
			string v = Get(key, "f");
			return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture);
		}
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, "s") ?? defaultValue; }
		public static void DeleteKey(string key) { Values.Remove(key); }
		public static void Save()
		{
			if (_values == null) return;
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(_values));
		}
	}
}
