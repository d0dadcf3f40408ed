// Stand-in for Unity's PlayerPrefs: a key/value store kept in memory and written to
// PlayerPrefs.json in the data folder on Save (and when the application quits). The data folder
// is the one SHANGHAI_DATA_DIR names, the same as Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		const string FileName = "PlayerPrefs.json";
		static Dictionary<string, object> values;

		static Dictionary<string, object> Store
		{
			get
			{
				if (values == null) values = Read(Path.Combine(DataFolder.Path, FileName));
				return values;
			}
		}

		static Dictionary<string, object> Read(string file)
		{
			var result = new Dictionary<string, object>();
			if (!File.Exists(file)) return result;
			using (var doc = JsonDocument.Parse(File.ReadAllText(file)))
			{
				foreach (var p in doc.RootElement.EnumerateObject())
				{
					if (p.Value.ValueKind == JsonValueKind.Number) result[p.Name] = p.Value.GetInt32();
					else if (p.Value.ValueKind == JsonValueKind.String) result[p.Name] = p.Value.GetString();
				}
			}
			return result;
		}

		public static void SetInt(string key, int value) { Store[key] = value; }

		public static int GetInt(string key) { return GetInt(key, 0); }

		public static int GetInt(string key, int defaultValue) { return Store.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }

		public static void SetString(string key, string value) { Store[key] = value ?? ""; }

		public static string GetString(string key) { return GetString(key, ""); }

		public static string GetString(string key, string defaultValue) { return Store.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }

		public static bool HasKey(string key) { return Store.ContainsKey(key); }

		public static void DeleteKey(string key) { Store.Remove(key); }

		public static void DeleteAll() { Store.Clear(); }

		public static void Save()
		{
			var file = Path.Combine(DataFolder.Path, FileName);
			var temp = file + ".tmp";
			File.WriteAllText(temp, JsonSerializer.Serialize(Store));
			File.Move(temp, file, true);
		}

		// Player.Reset: unsaved values are lost and the file is read again when next used.
		internal static void Reset() { values = null; }
	}

	// The folder of PlayerPrefs and Application.persistentDataPath.
	static class DataFolder
	{
		static string path;

		internal static string Path
		{
			get
			{
				if (path == null)
				{
					var dir = Environment.GetEnvironmentVariable("SHANGHAI_DATA_DIR");
					if (string.IsNullOrEmpty(dir))
						dir = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ShanghaiData");
					Directory.CreateDirectory(dir);
					path = dir;
				}
				return path;
			}
		}

		internal static void Reset() { path = null; }
	}
}
