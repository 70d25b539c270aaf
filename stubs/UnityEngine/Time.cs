// Stand-in for the Unity engine: Time. Every frame lasts 1/60 s; the clock is the frame count.
namespace UnityEngine {
	public static class Time {
		public static float deltaTime {
			get { return EngineHost.FrameTime; }
		}

		public static float time {
			get { return (float)EngineHost.now; }
		}

		public static float timeSinceLevelLoad {
			get { return (float)(EngineHost.now - EngineHost.levelStart); }
		}

		public static float realtimeSinceStartup {
			get { return (float)EngineHost.now; }
		}

		public static int frameCount {
			get { return EngineHost.frame; }
		}
	}
}
