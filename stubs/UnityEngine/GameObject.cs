// Stand-in for the Unity engine: UnityEngine.GameObject, a named holder of components in the transform
// hierarchy. Awake runs when a component is added to an active scene object, or when its object
// becomes active; objects inside a prefab asset never wake.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_Active = true;
		internal bool asset;	// the root of a prefab asset
		internal bool keep;		// DontDestroyOnLoad

		public GameObject(string name) : this(name, typeof(Transform)) {
		}

		internal GameObject(string name, Type transformType) {
			objName = name;
			m_Transform = (Transform)Activator.CreateInstance(transformType, true);
			Attach(m_Transform);
			EngineHost.objects.Add(this);
		}

		public Transform transform {
			get { return m_Transform; }
		}

		public bool activeSelf {
			get { return m_Active; }
		}

		internal bool activeInHierarchy {
			get {
				for (Transform t = m_Transform; (object)t != null; t = t.m_Parent) {
					if (!t.gameObject.m_Active)
						return false;
				}
				return true;
			}
		}

		internal bool isAsset {
			get { return m_Transform.root.gameObject.asset; }
		}

		public void SetActive(bool value) {
			if (m_Active == value)
				return;
			m_Active = value;
			if (value)
				EngineHost.AwakeTree(this);
		}

		public static GameObject Find(string name) {
			foreach (GameObject go in EngineHost.objects) {
				if (go.objName == name && EngineHost.LiveObject(go))
					return go;
			}
			return null;
		}

		internal void Attach(Component c) {
			c.m_GameObject = this;
			components.Add(c);
			EngineHost.components.Add(c);
			if (c is Camera)
				EngineHost.cameras.Add((Camera)c);
		}

		public T GetComponent<T>() {
			foreach (Component c in components) {
				if (c is T && !c.destroyed)
					return (T)(object)c;
			}
			return default(T);
		}

		internal Component GetComponent(Type type) {
			foreach (Component c in components) {
				if (type.IsInstanceOfType(c) && !c.destroyed)
					return c;
			}
			return null;
		}

		public Component GetComponent(string type) {
			foreach (Component c in components) {
				for (Type t = c.GetType(); t != null; t = t.BaseType) {
					if (t.Name == type && !c.destroyed)
						return c;
				}
			}
			return null;
		}

		public T AddComponent<T>() where T : Component {
			return (T)AddComponent(typeof(T));
		}

		// Constructors may be private. Adding a RectTransform replaces the plain Transform.
		public Component AddComponent(Type componentType) {
			if (typeof(Transform).IsAssignableFrom(componentType)) {
				if (componentType == typeof(RectTransform) && !(m_Transform is RectTransform))
					m_Transform.ReplaceWith(new RectTransform());
				return componentType.IsInstanceOfType(m_Transform) ? m_Transform : null;
			}
			Component c = (Component)Activator.CreateInstance(componentType, true);
			Attach(c);
			if (EngineHost.LiveObject(this) && c is MonoBehaviour)
				EngineHost.Awake((MonoBehaviour)c);
			return c;
		}
	}
}
