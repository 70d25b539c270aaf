// Stand-in for the Unity engine: Input. The keys and the mouse are what the host set (EngineHost.SetKey,
// EngineHost.SetMouse); the mouse position is in pixels with (0,0) at the bottom left.
using System.Collections.Generic;

namespace UnityEngine {
	public static class Input {
		internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
		internal static bool mouse;
		internal static Vector3 mouseAt;

		public static bool GetKey(KeyCode key) {
			return keys.Contains(key);
		}

		public static bool GetMouseButton(int button) {
			return button == 0 && mouse;
		}

		public static Vector3 mousePosition {
			get { return mouseAt; }
		}
	}
}
