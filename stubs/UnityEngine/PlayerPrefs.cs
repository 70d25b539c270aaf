// Stand-in for the Unity engine: PlayerPrefs, kept in PlayerPrefs.json in Application.persistentDataPath.
// Every change is written at once.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine {
	public static class PlayerPrefs {
		static Dictionary<string, object> prefs;	// int or string; null until read

		static string FilePath {
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
		}

		static Dictionary<string, object> Prefs {
			get {
				if (prefs == null) {
					prefs = new Dictionary<string, object>();
					if (File.Exists(FilePath)) {
						foreach (var p in JObject.Parse(File.ReadAllText(FilePath)).Properties()) {
							if (p.Value.Type == JTokenType.Integer)
								prefs[p.Name] = (int)p.Value;
							else
								prefs[p.Name] = (string)p.Value;
						}
					}
				}
				return prefs;
			}
		}

		// Read again from the current folder on next use (EngineHost.Reset).
		internal static void Forget() {
			prefs = null;
		}

		static T Get<T>(string key, T defaultValue) {
			object v;
			return Prefs.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
		}

		static void Set(string key, object value) {
			Prefs[key] = value;
			// Each set rewrites the whole file at once, unlike Unity, which writes preferences to
			// disk only on Save or when the application quits.
			Save();
		}

		public static int GetInt(string key, int defaultValue) {
			return Get(key, defaultValue);
		}

		public static void SetInt(string key, int value) {
			Set(key, value);
		}

		public static string GetString(string key, string defaultValue) {
			return Get(key, defaultValue);
		}

		public static void SetString(string key, string value) {
			Set(key, value ?? "");
		}

		public static void Save() {
			File.WriteAllText(FilePath, JsonConvert.SerializeObject(Prefs.OrderBy(p => p.Key, System.StringComparer.Ordinal).ToDictionary(p => p.Key, p => p.Value), Formatting.Indented));
		}
	}
}
