// Stand-in for the Unity engine: Texture, Texture2D and Sprite, all blank (nothing is drawn).
namespace UnityEngine {
	public class Texture : Object {
	}

	public class Texture2D : Texture {
		public Texture2D(int width, int height) {
		}
	}

	public sealed class Sprite : Object {
	}
}
