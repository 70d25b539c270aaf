// Stand-in for the Unity engine: UnityEngine.UI.Text, a UI label (nothing is drawn).
namespace UnityEngine.UI {
	public class Text : Graphic {
		string m_Text = "";

		public virtual string text {
			get { return m_Text; }
			set { m_Text = value ?? ""; }
		}
	}
}
