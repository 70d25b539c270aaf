// The start (host) program: stands in for what Unity does around the game. It loads TitleScene, builds
// each scene as it loads, runs frames, feeds the keys and touches and prints the screen. Commands, one
// a line, `#` starting a comment:
//   scene NAME          load a scene
//   click HANDLER [N]   call that handler (public or not) on the Nth live object that has it (N from 1)
//   type FIELD TEXT     set the text of the InputField in the scene's field FIELD, then end the editing
//   key NAME / unkey NAME   hold / release a key (UpArrow, LeftArrow, RightArrow, RightShift)
//   touch X Y / untouch press / release a point of the 240x160 view, 0 0 at its centre
//   frames N / wait SECONDS   run frames, 60 a second
//   offline / online    the network
//   show                print the screen
// click and type run a frame after the call, and one more when it loads a scene, so that its Start has
// run before the next command.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player {
	public static class Host {
		const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		// What the end of editing of an input field calls, as the scenes wire it.
		static readonly Dictionary<string, string> endEdit = new Dictionary<string, string> {
			{ "inputTitle", "OnInputTitle" },
		};

		static bool loaded;
		static Vector3 mouse;

		public static void Start(string url = null) {
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
			EngineHost.Reset();
			Application.version = "15.3";
			Application.absoluteURL = url ?? "";
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			Prefabs.Register();
			SceneManager.sceneLoaded += (scene, mode) => {
				Scenes.Build(scene.name);
				loaded = true;
			};
			SceneManager.LoadScene("TitleScene");
			Settle();
		}

		public static void Run(string commandLine) {
			string line = commandLine.Split('#')[0].Trim();
			if (line.Length == 0) {
				return;
			}
			string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			switch (w[0]) {
			case "scene":
				if (!Scenes.Has(w[1])) {
					throw new ArgumentException("no scene " + w[1]);
				}
				SceneManager.LoadScene(w[1]);
				Settle();
				break;
			case "click":
				Click(w[1], w.Length > 2 ? int.Parse(w[2]) : 1);
				break;
			case "type":
				Type(w[1], w.Length > 2 ? line.Substring(line.IndexOf(w[1], w[0].Length) + w[1].Length).Trim() : "");
				break;
			case "key":
			case "unkey":
				EngineHost.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1]), w[0] == "key");
				break;
			case "touch":
				mouse = new Vector3(240 + 2 * float.Parse(w[1]), 160 + 2 * float.Parse(w[2]), 0);
				EngineHost.SetMouse(true, mouse);
				break;
			case "untouch":
				EngineHost.SetMouse(false, mouse);
				break;
			case "frames":
				Frames(int.Parse(w[1]));
				break;
			case "wait":
				Frames((int)Math.Round(float.Parse(w[1]) * 60));
				break;
			case "offline":
				Application.internetReachability = NetworkReachability.NotReachable;
				break;
			case "online":
				Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
				break;
			case "show":
				Console.Out.Write(Show());
				break;
			default:
				throw new ArgumentException("unknown command " + w[0]);
			}
		}

		// The screen: the scene, its active labels, texts and input fields, its active panels, the game.
		public static string Show() {
			var s = new StringBuilder();
			s.AppendLine("scene " + Scenes.name);
			foreach (UILabel l in UnityEngine.Object.FindObjectsOfType<UILabel>()) {
				Line(s, l.name, l.text);
			}
			foreach (Text t in UnityEngine.Object.FindObjectsOfType<Text>()) {
				Line(s, t.name, t.text);
			}
			foreach (InputField f in UnityEngine.Object.FindObjectsOfType<InputField>()) {
				s.AppendLine("  " + f.name + ": [" + f.text + "]");
			}
			s.AppendLine("panels " + string.Join(" ", Scenes.ActivePanels()));
			s.AppendLine("world " + Game.world + " area " + Game.area + " score " + Game.score + " coin " + Game.coin + " rest " + Game.rest + " saved coins " + SaveData.GetCoin());
			if (Scenes.name == "PlayScene" && Runner.This) {
				var state = (Delegate)typeof(Runner).GetField("stateMethod", Members).GetValue(Runner.This);
				s.AppendLine("runner x " + Runner.This.transP.x.ToString("0.0") + " y " + Runner.This.transP.y.ToString("0.0") + " " + (state == null ? "-" : state.Method.Name.Replace("State", "")));
			}
			return s.ToString();
		}

		// A text on the screen, unless it is empty.
		static void Line(StringBuilder s, string name, string text) {
			if (text.Length > 0) {
				s.AppendLine("  " + name + ": " + text.Replace("\n", " | "));
			}
		}

		// Runs a frame, and one more after each frame that loaded a scene.
		static void Settle() {
			do {
				loaded = false;
				EngineHost.RunFrame();
			} while (loaded);
		}

		static void Frames(int n) {
			for (int i = 0; i < n; i++) {
				loaded = false;
				EngineHost.RunFrame();
			}
		}

		static void Click(string handler, int n) {
			if (loaded) {
				Settle();
			}
			foreach (MonoBehaviour mb in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>()) {
				MethodInfo m = Method(mb.GetType(), handler);
				if (m != null && --n == 0) {
					var args = new List<object>();
					foreach (ParameterInfo p in m.GetParameters()) {
						// OnScroll gets a downward scroll, as the list sends when it is dragged up.
						args.Add(p.ParameterType == typeof(Vector2) ? new Vector2(0, -1) : p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null);
					}
					try {
						Call(m, mb, args.ToArray());
					} finally {
						Settle();
					}
					return;
				}
			}
			throw new ArgumentException("no live object has " + handler);
		}

		static void Type(string field, string text) {
			if (loaded) {
				Settle();
			}
			foreach (MonoBehaviour mb in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>()) {
				for (System.Type t = mb.GetType(); t != typeof(MonoBehaviour); t = t.BaseType) {
					FieldInfo f = t.GetField(field, Members);
					if (f != null && f.FieldType == typeof(InputField)) {
						((InputField)f.GetValue(mb)).text = text;
						string handler;
						try {
							if (endEdit.TryGetValue(field, out handler)) {
								Call(Method(mb.GetType(), handler), mb, null);
							}
						} finally {
							Settle();
						}
						return;
					}
				}
			}
			throw new ArgumentException("no live input field " + field);
		}

		static MethodInfo Method(System.Type type, string name) {
			for (System.Type t = type; t != typeof(MonoBehaviour); t = t.BaseType) {
				foreach (MethodInfo m in t.GetMethods(Members)) {
					if (m.Name == name) {
						return m;
					}
				}
			}
			return null;
		}

		static void Call(MethodInfo m, object target, object[] args) {
			try {
				m.Invoke(target, args);
			} catch (TargetInvocationException e) {
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}
	}
}
