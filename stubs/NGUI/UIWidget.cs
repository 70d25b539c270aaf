// Stand-in for NGUI: UIWidget, the base of the drawn widgets (only the tint that the game sets).
using UnityEngine;

public class UIWidget : MonoBehaviour {
	public Color color = Color.white;
}
