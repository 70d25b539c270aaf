// Stand-in for NGUI: UIPanel, the widget container (held in a field only).
using UnityEngine;

public class UIPanel : MonoBehaviour {
}
