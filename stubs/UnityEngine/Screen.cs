// Stand-in for the Unity engine: Screen, a fixed 480x320 display.
namespace UnityEngine {
	public static class Screen {
		public static int width {
			get { return 480; }
		}

		public static int height {
			get { return 320; }
		}
	}
}
