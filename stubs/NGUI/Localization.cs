// Stand-in for NGUI: Localization, the key = value string table (English only).
using System.Collections.Generic;
using UnityEngine;

public class Localization : MonoBehaviour {
	static Localization mInstance;

	// Found in the scene, or made on first use and kept across scenes.
	public static Localization instance {
		get {
			if (mInstance == null) {
				mInstance = FindObjectOfType(typeof(Localization)) as Localization;
				if (mInstance == null) {
					var go = new GameObject("_Localization");
					DontDestroyOnLoad(go);
					mInstance = go.AddComponent<Localization>();
				}
			}
			return mInstance;
		}
	}

	Dictionary<string, string> mDictionary;

	// The string for key, or the key itself when the table has none.
	public string Get(string key) {
		if (mDictionary == null) {
			Load();
		}
		string val;
		return mDictionary.TryGetValue(key, out val) ? val : key;
	}

	// Reads "key = value" lines from Resources Localization/English; "\n" in a value is a new line.
	void Load() {
		mDictionary = new Dictionary<string, string>();
		var asset = Resources.Load("Localization/English") as TextAsset;
		foreach (var line in asset.text.Split('\n')) {
			int eq = line.IndexOf('=');
			if (eq > 0) {
				mDictionary[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
			}
		}
	}
}
