// Stand-in for the Unity engine: UnityEngine.Component and Behaviour, the parts attached to a GameObject.
namespace UnityEngine {
	public class Component : Object {
		internal GameObject m_GameObject;

		public GameObject gameObject {
			get { return m_GameObject; }
		}

		public Transform transform {
			get { return m_GameObject.m_Transform; }
		}

		public T GetComponent<T>() {
			return m_GameObject.GetComponent<T>();
		}

		public Component GetComponent(string type) {
			return m_GameObject.GetComponent(type);
		}
	}

	public class Behaviour : Component {
		bool m_Enabled = true;

		public bool enabled {
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		public bool isActiveAndEnabled {
			get { return m_Enabled && !IsNull(m_GameObject) && m_GameObject.activeInHierarchy; }
		}
	}
}
