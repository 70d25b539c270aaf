// Stand-in for NGUI: UILabel, a text widget (its text only; nothing is drawn).
public class UILabel : UIWidget {
	public string text = "";
}
