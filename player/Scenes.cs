// The start (host) program: stands in for the game's scenes, which Unity loads from scene files that are
// not in the repository. On each load it builds what the code implies: a camera with CameraUtil, the
// objects the code finds by name, and the scene's controllers, each on its own object, with their
// serialized fields filled by blank placeholders (a field of another controller's type points at it).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Player {
	static class Scenes {
		const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		// The controllers of each scene, in the order they wake.
		static readonly Dictionary<string, Type[]> controllers = new Dictionary<string, Type[]> {
			{ "TitleScene", new[] { typeof(TitleScene) } },
			{ "SelectShop", new[] { typeof(SelectShop) } },
			{ "GameStartScene", new[] { typeof(GameStartScene), typeof(GameStartUI) } },
			{ "PlayScene", new[] { typeof(PlayScene), typeof(PlaySceneUI), typeof(UIButtonPause) } },
			{ "GoalScene", new[] { typeof(GoalScene), typeof(MiniLogo) } },
			{ "GameOverScene", new[] { typeof(GameOverScene), typeof(MiniLogo) } },
			{ "ContinueScene", new[] { typeof(ContinueScene) } },
			{ "AdSceneFull", new[] { typeof(AdSceneFull), typeof(AdMobInterstitial) } },
			{ "ReviewScene", new[] { typeof(ReviewScene) } },
			{ "EditScene", new[] { typeof(EditScene), typeof(EditField), typeof(EditMover), typeof(EditSelector), typeof(EditPicker) } },
			{ "ShareStageScene", new[] { typeof(SVStateUI), typeof(ShareStageScene) } },
			{ "StagePreviewScene", new[] { typeof(SVStateUI), typeof(StagePreviewScene) } },
			{ "SVTest", new[] { typeof(SVStateUI), typeof(SVTest) } },
		};

		// The labels the code finds by name.
		static readonly Dictionary<string, string[]> named = new Dictionary<string, string[]> {
			{ "TitleScene", new[] { "Label HiScore" } },
			{ "GameStartScene", new[] { "Label StageStart", "Label xRest" } },
			{ "GoalScene", new[] { "Label HiScore", "Label Coin", "Label Goal", "Label Time", "Label TimeBonus", "Label LvBonus", "Label CoinBonus" } },
		};

		// Controllers on a sprite fixed to the camera, at a point of the view.
		static readonly Dictionary<Type, Vector3> onCamera = new Dictionary<Type, Vector3> {
			{ typeof(UIButtonPause), new Vector3(-104, 64, 10) },
			{ typeof(EditMover), new Vector3(-100, -60, 10) },
			{ typeof(EditSelector), new Vector3(112, 0, 10) },
			{ typeof(EditPicker), new Vector3(-72, 64, 10) },
		};

		// Array sizes, as the code indexes them, and element names where the code names them.
		static readonly Dictionary<string, int> sizes = new Dictionary<string, int> {
			{ "labelRunners", 6 }, { "spriteRunners", 6 }, { "labelStages", 11 }, { "buttonBoosts", 6 }, { "hatenaBoosts", 6 },
			{ "labelBoosts", 6 }, { "spriteBoosts", 6 }, { "panelList", 6 }, { "envsImage", 8 }, { "fixedCamera", 1 },
		};
		static readonly Dictionary<string, string[]> elementNames = new Dictionary<string, string[]> {
			{ "panelList", new[] { "panelWorld", "panelList", "panelMake", "panelName", "panelSearch", "panelGod" } },
		};

		// The panel (or button) that holds a field's object; index -1: the one of the same index.
		static readonly Dictionary<string, KeyValuePair<string, int>> parents = new Dictionary<string, KeyValuePair<string, int>> {
			{ "labelConfirm", In("panelConfirm") }, { "labelConfirmYes", In("panelConfirm") }, { "labelConfirmNo", In("panelConfirm") },
			{ "labelRunners", In("panelRunner") }, { "spriteRunners", In("panelRunner") }, { "labelStages", In("panelWorldSelect") },
			{ "buttonBoosts", In("panelBoostShop") }, { "hatenaBoosts", In("panelBoostShop") },
			{ "labelBoosts", In("buttonBoosts") }, { "spriteBoosts", In("buttonBoosts") },
			{ "labelShare", In("buttonShare") }, { "labelUseCoin", In("panel") }, { "labelUseP", In("panel") }, { "labelUnityAds", In("btnUnityAds") },
			{ "textError", In("panelError") }, { "buttonErrorOK", In("panelError") }, { "textResult", In("panelResult") },
			{ "imageTrapSwitch", In("panelList", 0) }, { "btnSearchOnWorldPanel", In("panelList", 0) },
			{ "content", In("panelList", 1) }, { "textList", In("panelList", 1) },
			{ "inputTitle", In("panelList", 2) }, { "envsImage", In("panelList", 2) },
			{ "panelMakeConfirm", In("panelList", 2) }, { "panelMakeDeleteConfirm", In("panelList", 2) },
			{ "inputName", In("panelList", 3) }, { "searchContent", In("panelList", 4) }, { "inputSearchWord", In("panelList", 4) },
			{ "textConfirmUnityAds", In("panelConfirmUnityAds") }, { "imageLike", In("buttonLike") }, { "textLike", In("buttonLike") },
		};

		// Fields whose objects start hidden, besides the panels (but the one named "panel").
		static readonly string[] hidden = { "imagePlayCoin", "labelFinish", "buttonErrorOK", "buttonInfo" };

		// GameObject fields that the code colours as sprites.
		static readonly string[] sprites = { "bgSky" };

		// Label texts that the scenes set, where the code keeps them.
		static readonly Dictionary<string, string> texts = new Dictionary<string, string> {
			{ "labelGameOver", "GAME OVER" }, { "Label Goal", "GOAL!" },
		};

		public static string name;
		static readonly List<GameObject> built = new List<GameObject>();

		static KeyValuePair<string, int> In(string parent, int index = -1) {
			return new KeyValuePair<string, int>(parent, index);
		}

		public static bool Has(string scene) {
			return controllers.ContainsKey(scene);
		}

		public static void Build(string scene) {
			name = scene;
			built.Clear();
			GameObject cam = New("Main Camera", null, false);
			Camera camera = cam.AddComponent<Camera>();
			camera.orthographicSize = 80;
			cam.transform.position = new Vector3(120, 80, -10);
			var scripts = new List<MonoBehaviour> { cam.AddComponent<CameraUtil>() };
			string[] labels;
			if (named.TryGetValue(scene, out labels)) {
				foreach (string label in labels) {
					Text(New(label, null, true).AddComponent<UILabel>(), label);
				}
			}
			foreach (Type type in controllers[scene]) {
				GameObject go = New(type.Name, null, false);
				Vector3 p;
				if (onCamera.TryGetValue(type, out p)) {
					go.AddComponent<SpriteRenderer>();
					go.transform.SetParent(cam.transform, false);
					go.transform.localPosition = p;
				}
				scripts.Add((MonoBehaviour)go.AddComponent(type));
			}
			foreach (MonoBehaviour script in scripts) {
				Fill(script, scripts, camera);
				if (script is EditSelector) {
					// The chip strip runs down the right edge of the view.
					((EditSelector)script).baseSprite.transform.localScale = new Vector3(1, 10, 1);
				}
			}
			foreach (MonoBehaviour script in scripts) {
				script.gameObject.SetActive(true);
			}
		}

		// The active objects named as panels.
		public static List<string> ActivePanels() {
			var list = new List<string>();
			foreach (GameObject go in built) {
				if (go && go.name.StartsWith("panel", StringComparison.OrdinalIgnoreCase) && Active(go)) {
					list.Add(go.name);
				}
			}
			return list;
		}

		static bool Active(GameObject go) {
			for (Transform t = go.transform; t != null; t = t.parent) {
				if (!t.gameObject.activeSelf) {
					return false;
				}
			}
			return true;
		}

		static GameObject New(string name, Transform parent, bool active) {
			var go = new GameObject(name);
			if (parent != null) {
				go.transform.SetParent(parent, false);
			}
			go.SetActive(active);
			built.Add(go);
			return go;
		}

		// Fills the serialized object fields that are still empty, then puts each object in its panel.
		static void Fill(MonoBehaviour script, List<MonoBehaviour> scripts, Camera camera) {
			var values = new Dictionary<string, object>();
			for (Type t = script.GetType(); t != typeof(MonoBehaviour); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(Members)) {
					Type type = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
					if (f.IsStatic || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)
						|| (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type)) || f.GetValue(script) != null) {
						continue;
					}
					object value;
					if (f.FieldType.IsArray) {
						Array a = Array.CreateInstance(type, sizes[f.Name]);
						string[] names;
						elementNames.TryGetValue(f.Name, out names);
						for (int i = 0; i < a.Length; i++) {
							a.SetValue(Part(type, names != null ? names[i] : f.Name + "[" + i + "]", f.Name, script, scripts, camera), i);
						}
						value = a;
					} else {
						value = Part(type, f.Name, f.Name, script, scripts, camera);
					}
					f.SetValue(script, value);
					values[f.Name] = value;
				}
			}
			foreach (KeyValuePair<string, object> v in values) {
				KeyValuePair<string, int> parent;
				object holder;
				if (!parents.TryGetValue(v.Key, out parent) || !values.TryGetValue(parent.Key, out holder)) {
					continue;
				}
				Array a = v.Value as Array;
				for (int i = 0; i < (a != null ? a.Length : 1); i++) {
					object h = holder is Array ? ((Array)holder).GetValue(parent.Value >= 0 ? parent.Value : i) : holder;
					Obj(a != null ? a.GetValue(i) : v.Value).transform.SetParent(Obj(h).transform, false);
				}
			}
		}

		// A blank placeholder of the type, or the scene's controller or camera of that type.
		static object Part(Type type, string name, string field, MonoBehaviour owner, List<MonoBehaviour> scripts, Camera camera) {
			foreach (MonoBehaviour script in scripts) {
				if (type.IsInstanceOfType(script)) {
					return script;
				}
			}
			if (type == typeof(Camera)) {
				return camera;
			}
			bool panel = field.StartsWith("panel") && field != "panel";
			GameObject go = New(name, owner.transform, !panel && Array.IndexOf(hidden, field) < 0);
			if (type == typeof(GameObject)) {
				if (Array.IndexOf(sprites, field) >= 0) {
					go.AddComponent<SpriteRenderer>();
				}
				return go;
			}
			Component c = go.AddComponent(type);
			if (c is UILabel) {
				Text((UILabel)c, field);
			}
			return c;
		}

		static void Text(UILabel label, string name) {
			string text;
			if (texts.TryGetValue(name, out text)) {
				label.text = text;
			}
		}

		static GameObject Obj(object o) {
			return o is Component ? ((Component)o).gameObject : (GameObject)o;
		}
	}
}
