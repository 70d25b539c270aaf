// Stand-in for the Unity engine: UnityEngine.Object, the base of everything the engine owns. A destroyed
// object compares equal to null and is false; Destroy acts at the end of the frame.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class Object {
		internal string objName = "";
		internal bool destroyed;

		public string name {
			get { return this is Component ? ((Component)this).gameObject.objName : objName; }
			set {
				if (this is Component)
					((Component)this).gameObject.objName = value;
				else
					objName = value;
			}
		}

		internal static bool IsNull(Object o) {
			return ReferenceEquals(o, null) || o.destroyed;
		}

		public static bool operator ==(Object x, Object y) {
			bool xn = IsNull(x), yn = IsNull(y);
			if (xn || yn)
				return xn && yn;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) {
			return !(x == y);
		}

		public static implicit operator bool(Object o) {
			return !IsNull(o);
		}

		public override bool Equals(object other) {
			if (other != null && !(other is Object))
				return false;
			return this == (Object)other;
		}

		public override int GetHashCode() {
			return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		}

		public override string ToString() {
			return destroyed ? "null" : name + " (" + GetType().FullName + ")";
		}

		public static Object Instantiate(Object original) {
			return Cloner.Clone(original, null, false, default(Vector3), default(Quaternion));
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			return Cloner.Clone(original, null, true, position, rotation);
		}

		public static Object Instantiate(Object original, Transform parent) {
			return Cloner.Clone(original, parent, false, default(Vector3), default(Quaternion));
		}

		public static T Instantiate<T>(T original) where T : Object {
			return (T)Instantiate((Object)original);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
			return (T)Instantiate((Object)original, position, rotation);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object {
			return (T)Instantiate((Object)original, parent);
		}

		// Takes effect at the end of the frame (or the first frame end t seconds later).
		public static void Destroy(Object obj) {
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t) {
			if (!IsNull(obj))
				EngineHost.QueueDestroy(obj, t);
		}

		// Keeps a root object (and its children) through scene loads.
		public static void DontDestroyOnLoad(Object target) {
			GameObject go = target is Component ? ((Component)target).gameObject : target as GameObject;
			if (!IsNull(go))
				go.keep = true;
		}

		public static Object FindObjectOfType(Type type) {
			foreach (Component c in EngineHost.components) {
				if (type.IsInstanceOfType(c) && EngineHost.Live(c))
					return c;
			}
			return null;
		}

		// The live components of type T on active objects.
		public static T[] FindObjectsOfType<T>() where T : Object {
			List<T> found = new List<T>();
			foreach (Component c in EngineHost.components) {
				if (c is T && EngineHost.Live(c))
					found.Add((T)(Object)c);
			}
			return found.ToArray();
		}
	}
}
