// Stand-in for UnityEngine's PlayerPrefs (engine not available here): a JSON file named by UnityHost.Engine.PrefsFile.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityHost;

namespace UnityEngine {
	public static class PlayerPrefs {
		static readonly object gate = new object();
		/// <summary>
		/// Each call reads the whole file and each change writes it back at once, while Unity keeps
		/// prefs in memory until PlayerPrefs.Save or quit.
		/// </summary>
		static Dictionary<string, object> Load() {
			var f = Engine.PrefsFile;
			return File.Exists(f) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(f)) ?? new Dictionary<string, object>() : new Dictionary<string, object>();
		}
		static void Save(Dictionary<string, object> d) {
			var f = Engine.PrefsFile; var dir = Path.GetDirectoryName(Path.GetFullPath(f));
			Directory.CreateDirectory(dir);
			File.WriteAllText(f, JsonConvert.SerializeObject(d, Formatting.Indented));
		}
		public static bool HasKey(string key) { lock (gate) return Load().ContainsKey(key); }
		public static void DeleteKey(string key) { lock (gate) { var d = Load(); if (d.Remove(key)) Save(d); } }
		public static string GetString(string key, string defaultValue = "") { lock (gate) return Load().TryGetValue(key, out var v) && v != null ? v.ToString() : defaultValue; }
		public static void SetString(string key, string value) { lock (gate) { var d = Load(); d[key] = value; Save(d); } }
	}
}
