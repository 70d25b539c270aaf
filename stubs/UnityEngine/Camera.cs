// Stand-in for the Unity engine: Camera. Nothing is drawn; the main camera is the first live one.
namespace UnityEngine {
	public class Camera : Behaviour {
		float m_OrthographicSize = 80f;		// half the height of the game's 240x160 view
		Rect m_Rect = new Rect(0f, 0f, 1f, 1f);

		public static Camera main {
			get {
				foreach (Camera c in EngineHost.cameras) {
					if (c.enabled && EngineHost.Live(c))
						return c;
				}
				return null;
			}
		}

		public float orthographicSize {
			get { return m_OrthographicSize; }
			set { m_OrthographicSize = value; }
		}

		public Rect rect {
			get { return m_Rect; }
			set { m_Rect = value; }
		}
	}
}
