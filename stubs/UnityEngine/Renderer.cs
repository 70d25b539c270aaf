// Stand-in for the Unity engine: Renderer and SpriteRenderer. Nothing is drawn; every sprite is a blank
// 16x16 units, so the bounds are 16x16 times the world scale.
using System;

namespace UnityEngine {
	public class Renderer : Component {
		bool m_Enabled = true;

		public bool enabled {
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		public Bounds bounds {
			get {
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.position, new Vector3(16f * Math.Abs(s.x), 16f * Math.Abs(s.y), 0f));
			}
		}
	}

	public class SpriteRenderer : Renderer {
		Color m_Color = Color.white;

		public Color color {
			get { return m_Color; }
			set { m_Color = value; }
		}
	}
}
