// Stand-in for the Unity engine: Resources.Load. It gives what the host registered for the path, else a
// TextAsset for a file Resources/<path>.* beside the program, else a blank placeholder prefab named after
// the path's last part, carrying the game's script of that name (when there is one), a SpriteRenderer
// and an Animator. Each path gives the same asset every time.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public static class Resources {
		internal static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
		internal static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		public static Object Load(string path) {
			return Load(path, typeof(Object));
		}

		// With a component type, the component of that type on the prefab.
		public static Object Load(string path, Type systemTypeInstance) {
			Object found;
			string key = systemTypeInstance == typeof(AudioClip) ? "AudioClip:" + path : path;
			if (!registered.TryGetValue(path, out found) && !loaded.TryGetValue(key, out found)) {
				string name = path.Substring(path.LastIndexOf('/') + 1);
				if (systemTypeInstance == typeof(AudioClip))
					found = new AudioClip(name);
				else
					found = (Object)LoadFile(path, name, systemTypeInstance) ?? Placeholder(name);
				loaded[key] = found;
			}
			if (systemTypeInstance.IsInstanceOfType(found))
				return found;
			if (found is GameObject && typeof(Component).IsAssignableFrom(systemTypeInstance))
				return ((GameObject)found).GetComponent(systemTypeInstance);
			return null;
		}

		static TextAsset LoadFile(string path, string name, Type type) {
			if (!type.IsAssignableFrom(typeof(TextAsset)))
				return null;
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
			if (!Directory.Exists(dir))
				return null;
			string file = Directory.GetFiles(dir, name + ".*").OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault();
			return file == null ? null : new TextAsset(name, File.ReadAllBytes(file));
		}

		static GameObject Placeholder(string name) {
			GameObject go = EngineHost.NewPrefab(name);
			go.AddComponent<SpriteRenderer>();
			go.AddComponent<Animator>();
			Type script = GameScript(name);
			if (script != null)
				go.AddComponent(script);
			return go;
		}

		// A MonoBehaviour type with that simple name in an assembly built against the stand-ins.
		static Type GameScript(string name) {
			Assembly engine = typeof(Object).Assembly;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) {
				if (a == engine || !a.GetReferencedAssemblies().Any(r => r.Name == engine.GetName().Name))
					continue;
				Type[] types;
				try {
					types = a.GetTypes();
				} catch (ReflectionTypeLoadException e) {
					types = e.Types.Where(t => t != null).ToArray();
				}
				foreach (Type t in types) {
					if (t.Name == name && typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition)
						return t;
				}
			}
			return null;
		}
	}
}
