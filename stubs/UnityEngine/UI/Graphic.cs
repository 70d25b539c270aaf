// Stand-in for the Unity engine: UnityEngine.UI.Graphic, a UI component that is drawn in a colour.
namespace UnityEngine.UI {
	public abstract class Graphic : UIBehaviour {
		Color m_Color = Color.white;

		public virtual Color color {
			get { return m_Color; }
			set { m_Color = value; }
		}
	}
}
