// Stand-in for the Unity engine: UnityEngine.UI.Image, a UI picture (nothing is drawn).
namespace UnityEngine.UI {
	public class Image : Graphic {}
}
