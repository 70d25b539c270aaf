// Stand-in for the Unity engine: UnityEngine.UI.Selectable, the base of the UI controls.
namespace UnityEngine.UI {
	public class Selectable : UIBehaviour {}
}
