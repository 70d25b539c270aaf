// Stand-in for the Unity engine: UnityEngine.UI.InputField, a UI text box.
namespace UnityEngine.UI {
	public class InputField : Selectable {
		string m_Text = "";

		public string text {
			get { return m_Text; }
			set { m_Text = value ?? ""; }
		}
	}
}
