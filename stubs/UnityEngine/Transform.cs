// Stand-in for the Unity engine: UnityEngine.Transform, position, rotation and scale in a parent-child
// hierarchy. Local values are kept; world values are worked out through the parents.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class Transform : Component, IEnumerable {
		internal Transform m_Parent;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 m_LocalPosition;
		Quaternion m_LocalRotation = Quaternion.identity;
		Vector3 m_LocalScale = Vector3.one;

		internal Transform() {
		}

		public Vector3 localPosition {
			get { return m_LocalPosition; }
			set { m_LocalPosition = value; }
		}

		public Quaternion localRotation {
			get { return m_LocalRotation; }
			set { m_LocalRotation = value; }
		}

		public Vector3 localScale {
			get { return m_LocalScale; }
			set { m_LocalScale = value; }
		}

		public Vector3 position {
			get { return (object)m_Parent == null ? m_LocalPosition : m_Parent.LocalToWorld(m_LocalPosition); }
			set { m_LocalPosition = (object)m_Parent == null ? value : m_Parent.WorldToLocal(value); }
		}

		public Quaternion rotation {
			get { return (object)m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { m_LocalRotation = (object)m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}

		internal Vector3 lossyScale {
			get { return (object)m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
		}

		public Vector3 up {
			get { return rotation * Vector3.up; }
		}

		public Vector3 right {
			get { return rotation * Vector3.right; }
		}

		public Vector3 TransformDirection(Vector3 direction) {
			return rotation * direction;
		}

		// Turns by Euler angles in local space.
		public void Rotate(Vector3 eulers) {
			Rotate(eulers.x, eulers.y, eulers.z);
		}

		public void Rotate(float xAngle, float yAngle, float zAngle) {
			Quaternion q = m_LocalRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
			float n = Mathf.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
			m_LocalRotation = new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
		}

		// A point in this transform's space, in world space.
		internal Vector3 LocalToWorld(Vector3 p) {
			Vector3 q = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
			return (object)m_Parent == null ? q : m_Parent.LocalToWorld(q);
		}

		internal Vector3 WorldToLocal(Vector3 p) {
			Vector3 q = Quaternion.Inverse(m_LocalRotation) * (((object)m_Parent == null ? p : m_Parent.WorldToLocal(p)) - m_LocalPosition);
			return new Vector3(Div(q.x, m_LocalScale.x), Div(q.y, m_LocalScale.y), Div(q.z, m_LocalScale.z));
		}

		static float Div(float a, float b) {
			return b == 0f ? a : a / b;
		}

		// Keeps the world position, rotation and scale.
		public Transform parent {
			get { return m_Parent; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform p) {
			SetParent(p, true);
		}

		// With worldPositionStays false the local values are kept.
		public void SetParent(Transform p, bool worldPositionStays) {
			if (IsNull(p))
				p = null;
			if (ReferenceEquals(p, m_Parent))
				return;
			Vector3 wp = position;
			Quaternion wr = rotation;
			Vector3 ws = lossyScale;
			if ((object)m_Parent != null)
				m_Parent.children.Remove(this);
			m_Parent = p;
			if ((object)p != null)
				p.children.Add(this);
			if (worldPositionStays) {
				position = wp;
				rotation = wr;
				Vector3 ps = (object)p == null ? Vector3.one : p.lossyScale;
				m_LocalScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
			}
			EngineHost.AwakeTree(gameObject);
		}

		internal Transform root {
			get {
				Transform t = this;
				while ((object)t.m_Parent != null)
					t = t.m_Parent;
				return t;
			}
		}

		// The children as they are now; destroying them while looping is safe.
		public IEnumerator GetEnumerator() {
			return children.ToArray().GetEnumerator();
		}

		// Takes this transform's place on its GameObject and in the hierarchy (AddComponent<RectTransform>).
		internal void ReplaceWith(Transform t) {
			GameObject go = m_GameObject;
			t.m_LocalPosition = m_LocalPosition;
			t.m_LocalRotation = m_LocalRotation;
			t.m_LocalScale = m_LocalScale;
			t.m_Parent = m_Parent;
			if ((object)m_Parent != null)
				m_Parent.children[m_Parent.children.IndexOf(this)] = t;
			foreach (Transform c in children) {
				c.m_Parent = t;
				t.children.Add(c);
			}
			children.Clear();
			m_Parent = null;
			t.m_GameObject = go;
			go.components[go.components.IndexOf(this)] = t;
			EngineHost.components.Add(t);
			go.m_Transform = t;
			destroyed = true;
		}
	}

	public class RectTransform : Transform {
		internal RectTransform() {
		}
	}
}
