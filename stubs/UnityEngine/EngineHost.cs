// Stand-in for the Unity engine: the player loop, driven by the host. Not part of Unity's API: the host
// runs frames, makes prefab assets, registers what Resources.Load gives, and sets the input.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine {
	public static class EngineHost {
		internal const float FrameTime = 1f / 60f;

		internal static int frame;
		internal static double now;			// seconds, frame / 60
		internal static double levelStart;

		// Every object and component, in the order made; assets too.
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Component> components = new List<Component>();
		internal static readonly List<Camera> cameras = new List<Camera>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<KeyValuePair<Object, double>> doomed = new List<KeyValuePair<Object, double>>();
		static List<Action> later = new List<Action>();

		internal struct Invocation {
			internal MonoBehaviour target;
			internal MethodInfo method;
			internal double due;
		}

		// One frame: Time advances 1/60 s; callbacks queued with Later; Start for new scripts, Update,
		// coroutines, Invoke, animators, LateUpdate; then the deferred Destroy and a pending
		// LoadScene.
		public static void RunFrame() {
			frame++;
			now = frame / 60.0;

			List<Action> actions = later;
			later = new List<Action>();
			foreach (Action a in actions) {
				try {
					a();
				} catch (Exception e) {
					Report(e);
				}
			}

			Component[] all = components.ToArray();
			foreach (Component c in all) {
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && b.awoken && !b.started && b.enabled && Live(b)) {
					b.started = true;
					object r = Send(b, MonoBehaviour.Message.Start);
					if (r is System.Collections.IEnumerator)
						b.StartCoroutine((System.Collections.IEnumerator)r);
				}
			}
			foreach (Component c in all) {
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && b.started && b.enabled && Live(b))
					Send(b, MonoBehaviour.Message.Update);
			}

			foreach (Coroutine co in coroutines.ToArray()) {
				if (co.done)
					continue;
				if (!Live(co.owner))
					co.done = true;
				else if (co.lastFrame != frame && co.Ready)
					co.Step();
			}
			coroutines.RemoveAll(co => co.done);

			Predicate<Invocation> due = inv => inv.due <= now + 1e-6;
			List<Invocation> calls = invokes.FindAll(due);
			invokes.RemoveAll(due);
			foreach (Invocation inv in calls) {
				if (!Object.IsNull(inv.target))
					Call(inv.method, inv.target, null);
			}

			foreach (Component c in all) {
				if (c is Animator && ((Animator)c).enabled && Live(c))
					((Animator)c).Update(FrameTime);
			}

			foreach (Component c in all) {
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && b.started && b.enabled && Live(b))
					Send(b, MonoBehaviour.Message.LateUpdate);
			}

			EndOfFrame();
		}

		static void EndOfFrame() {
			DestroyDue();
			if (SceneManager.pending != null) {
				string scene = SceneManager.pending;
				SceneManager.pending = null;
				foreach (GameObject go in objects.ToArray()) {
					if ((object)go.m_Transform.m_Parent == null && !go.asset && !go.keep)
						DestroyNow(go);
				}
				DestroyDue();
				levelStart = now;
				SceneManager.active = scene;
				SceneManager.RaiseLoaded();
			}
			objects.RemoveAll(go => go.destroyed);
			components.RemoveAll(c => c.destroyed);
			cameras.RemoveAll(c => c.destroyed);
		}

		// The queued Destroy calls that are due, also those queued by OnDestroy meanwhile.
		static void DestroyDue() {
			while (true) {
				int i = doomed.FindIndex(d => d.Value <= now + 1e-6);
				if (i < 0)
					return;
				Object o = doomed[i].Key;
				doomed.RemoveAt(i);
				DestroyNow(o);
			}
		}

		internal static void QueueDestroy(Object obj, float t) {
			doomed.Add(new KeyValuePair<Object, double>(obj, now + t));
		}

		// OnDestroy for the whole tree first, then it is gone.
		static void DestroyNow(Object o) {
			if (o.destroyed || o is Transform)
				return;
			GameObject go = o as GameObject;
			if (go == null) {
				if (o is MonoBehaviour && ((MonoBehaviour)o).awoken)
					Send((MonoBehaviour)o, MonoBehaviour.Message.OnDestroy);
				o.destroyed = true;
				if (o is Component)
					((Component)o).m_GameObject.components.Remove((Component)o);
				return;
			}
			SendOnDestroy(go);
			Transform t = go.m_Transform;
			if ((object)t.m_Parent != null)
				t.m_Parent.children.Remove(t);
			t.m_Parent = null;
			MarkDestroyed(go);
		}

		static void SendOnDestroy(GameObject go) {
			foreach (Component c in go.components.ToArray()) {
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && b.awoken && !b.destroyed)
					Send(b, MonoBehaviour.Message.OnDestroy);
			}
			foreach (Transform child in go.m_Transform.children.ToArray())
				SendOnDestroy(child.gameObject);
		}

		static void MarkDestroyed(GameObject go) {
			go.destroyed = true;
			foreach (Component c in go.components)
				c.destroyed = true;
			foreach (Transform child in go.m_Transform.children)
				MarkDestroyed(child.gameObject);
		}

		// An active object in a scene (not a prefab asset, not destroyed).
		internal static bool LiveObject(GameObject go) {
			return !Object.IsNull(go) && go.activeInHierarchy && !go.isAsset;
		}

		internal static bool Live(Component c) {
			return !Object.IsNull(c) && LiveObject(c.m_GameObject);
		}

		internal static void Awake(MonoBehaviour b) {
			b.awoken = true;
			Send(b, MonoBehaviour.Message.Awake);
		}

		// Awake for the scripts of an object and its children that have just become live.
		internal static void AwakeTree(GameObject go) {
			if (!LiveObject(go))
				return;
			foreach (Component c in go.components.ToArray()) {
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && !b.awoken && !b.destroyed && LiveObject(go))
					Awake(b);
			}
			foreach (Transform child in go.m_Transform.children.ToArray())
				AwakeTree(child.gameObject);
		}

		static object Send(MonoBehaviour b, MonoBehaviour.Message message) {
			MethodInfo m = MonoBehaviour.GetMessage(b.GetType(), message);
			return m == null ? null : Call(m, b, null);
		}

		// A script callback: what it throws is written to standard error and the frame goes on.
		internal static object Call(MethodInfo m, object target, object[] args) {
			try {
				return m.Invoke(target, args);
			} catch (Exception e) {
				Report(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
				return null;
			}
		}

		internal static void Report(Exception e) {
			Console.Error.WriteLine(e);
		}

		// A GameObject that is a prefab asset (with what is later parented under it): it never wakes or
		// updates and is not found by Find; its Instantiate copies are live.
		public static GameObject NewPrefab(string name) {
			GameObject go = new GameObject(name);
			go.asset = true;
			return go;
		}

		// What Resources.Load(path[, type]) gives.
		public static void Register(string path, Object asset) {
			Resources.registered[path] = asset;
		}

		// Destroys every object (kept ones and assets too) and forgets registered assets, queued
		// callbacks, a pending load, the sceneLoaded handlers, the input and the time. PlayerPrefs are
		// read again from the current Application.persistentDataPath on next use.
		public static void Reset() {
			foreach (GameObject go in objects.ToArray()) {
				if ((object)go.m_Transform.m_Parent == null)
					DestroyNow(go);
			}
			objects.Clear();
			components.Clear();
			cameras.Clear();
			coroutines.Clear();
			invokes.Clear();
			doomed.Clear();
			later.Clear();
			Resources.registered.Clear();
			Resources.loaded.Clear();
			SceneManager.Clear();
			Input.keys.Clear();
			Input.mouse = false;
			Input.mouseAt = Vector3.zero;
			frame = 0;
			now = 0;
			levelStart = 0;
			PlayerPrefs.Forget();
		}

		public static void SetKey(KeyCode key, bool down) {
			if (down)
				Input.keys.Add(key);
			else
				Input.keys.Remove(key);
		}

		// In pixels, (0,0) at the bottom left of the 480x320 screen.
		public static void SetMouse(bool down, Vector3 screenPosition) {
			Input.mouse = down;
			Input.mouseAt = screenPosition;
		}

		// Runs a at the start of the next frame (callbacks of the service stand-ins).
		internal static void Later(Action a) {
			later.Add(a);
		}
	}
}
