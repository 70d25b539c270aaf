// Stand-in for the Unity engine: Texture and Texture2D, blank (nothing is drawn).
namespace UnityEngine {
	public class Texture : Object {
	}

	public class Texture2D : Texture {
		public Texture2D(int width, int height) {
		}
	}
}
