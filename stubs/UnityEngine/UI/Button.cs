// Stand-in for the Unity engine: UnityEngine.UI.Button (its handlers are wired in the scene, not in code).
namespace UnityEngine.UI {
	public class Button : Selectable {}
}
