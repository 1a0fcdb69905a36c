// Stand-in for the Unity 4 engine's UnityEngine.PlayerPrefs: typed key/values kept in memory, loaded lazily
// from a file under Application.persistentDataPath; Save writes the file (Host.Reset drops the memory copy).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		sealed class Entry
		{
			public string Key { get; set; }
			public string Type { get; set; }
			public string Value { get; set; }
		}

		static Dictionary<string, Entry> s_Values;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, Entry> Values
		{
			get
			{
				if (s_Values == null)
				{
					s_Values = new Dictionary<string, Entry>();
					if (File.Exists(FilePath))
					{
						List<Entry> list = JsonSerializer.Deserialize<List<Entry>>(File.ReadAllText(FilePath));
						if (list != null)
							foreach (Entry e in list) s_Values[e.Key] = e;
					}
				}
				return s_Values;
			}
		}

		internal static void Unload() { s_Values = null; }

		static void Set(string key, string type, string value)
		{
			Values[key] = new Entry { Key = key, Type = type, Value = value };
		}

		static string Get(string key, string type)
		{
			Entry e;
			return Values.TryGetValue(key, out e) && e.Type == type ? e.Value : null;
		}

		public static void SetInt(string key, int value) { Set(key, "int", value.ToString(CultureInfo.InvariantCulture)); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			string v = Get(key, "int");
			return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture);
		}

		public static void SetFloat(string key, float value) { Set(key, "float", value.ToString("R", CultureInfo.InvariantCulture)); }
		public static float GetFloat(string key)
		{
			string v = Get(key, "float");
			return v == null ? 0f : float.Parse(v, CultureInfo.InvariantCulture);
		}

		public static void SetString(string key, string value) { Set(key, "string", value ?? ""); }
		public static string GetString(string key) { return Get(key, "string") ?? ""; }

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteAll() { Values.Clear(); }

		/// <summary>
		/// Only this call writes the file here; Unity also writes PlayerPrefs to disk when the
		/// application quits.
		/// </summary>
		public static void Save()
		{
			File.WriteAllText(FilePath, JsonSerializer.Serialize(new List<Entry>(Values.Values)));
		}
	}
}
