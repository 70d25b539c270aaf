// Stand-in for the Unity engine: the copying behind Object.Instantiate. The whole hierarchy is copied with
// every component. The stand-ins' own components copy every field (but [NonSerialized] ones); the game's
// scripts copy the fields Unity serializes. References into the original point at the copy's parts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {
	static class Cloner {
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		sealed class SameObject : IEqualityComparer<object> {
			public new bool Equals(object x, object y) { return ReferenceEquals(x, y); }
			public int GetHashCode(object o) { return RuntimeHelpers.GetHashCode(o); }
		}

		internal static Object Clone(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation) {
			if (Object.IsNull(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original is Component ? ((Component)original).gameObject : original as GameObject;
			// Unity can also instantiate other objects, such as a ScriptableObject or a material;
			// this stub throws for anything that is not a GameObject or a component.
			if (source == null)
				throw new NotSupportedException("Only GameObjects and components are instantiated.");
			var map = new Dictionary<object, object>(new SameObject());
			GameObject root = Build(source, map);
			root.objName = source.objName + "(Clone)";
			foreach (var pair in map) {
				if (pair.Key is Component && !(pair.Key is Transform))
					CopyFields(pair.Key, pair.Value, map);
			}
			Transform t = root.m_Transform;
			if (!Object.IsNull(parent)) {
				t.m_Parent = parent;
				parent.children.Add(t);
			} else {
				t.localPosition = source.m_Transform.position;
				t.localRotation = source.m_Transform.rotation;
			}
			if (placed) {
				t.position = position;
				t.rotation = rotation;
			}
			EngineHost.AwakeTree(root);
			return (Object)map[original];
		}

		// New objects and components for the tree under source, no Awake yet.
		static GameObject Build(GameObject source, Dictionary<object, object> map) {
			Transform st = source.m_Transform;
			GameObject go = new GameObject(source.objName, st.GetType());
			go.m_Active = source.m_Active;
			Transform t = go.m_Transform;
			t.localPosition = st.localPosition;
			t.localRotation = st.localRotation;
			t.localScale = st.localScale;
			map[source] = go;
			map[st] = t;
			foreach (Component c in source.components) {
				if (c is Transform || c.destroyed)
					continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				go.Attach(copy);
				map[c] = copy;
			}
			foreach (Transform child in st.children) {
				Transform ct = Build(child.gameObject, map).m_Transform;
				ct.m_Parent = t;
				t.children.Add(ct);
			}
			return go;
		}

		static void CopyFields(object from, object to, Dictionary<object, object> map) {
			Assembly engine = typeof(Object).Assembly;
			for (Type type = from.GetType(); type != typeof(Object) && type != typeof(Component) && type != typeof(MonoBehaviour) && type != typeof(object); type = type.BaseType) {
				foreach (FieldInfo f in type.GetFields(Declared)) {
					if (f.IsNotSerialized || (type.Assembly != engine && !Serialized(f)))
						continue;
					f.SetValue(to, Copy(f.GetValue(from), map));
				}
			}
		}

		// Public or [SerializeField], not readonly, of a type Unity serializes.
		static bool Serialized(FieldInfo f) {
			return !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && SerializedType(f.FieldType);
		}

		static bool SerializedType(Type t) {
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
				return true;
			if (t.IsArray)
				return t.GetArrayRank() == 1 && SerializedType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return SerializedType(t.GetGenericArguments()[0]);
			// Unity also copies fields whose type is a [Serializable] class or struct from the
			// game's own code; this stub skips them, so the copy keeps what its constructor gave.
			return t.IsValueType && t.Assembly == typeof(Object).Assembly;
		}

		// Engine objects are remapped into the copy; arrays and lists are new.
		static object Copy(object v, Dictionary<object, object> map) {
			object mapped;
			if (v is Object)
				return map.TryGetValue(v, out mapped) ? mapped : v;
			if (v is Array && ((Array)v).Rank == 1) {
				Array a = (Array)v;
				Array b = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
					b.SetValue(Copy(a.GetValue(i), map), i);
				return b;
			}
			if (v is IList && v.GetType().IsGenericType) {
				IList b = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in (IList)v)
					b.Add(Copy(e, map));
				return b;
			}
			return v;
		}
	}
}
