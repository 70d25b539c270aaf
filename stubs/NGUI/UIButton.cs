// Stand-in for NGUI: UIButton. The game only switches its object on and off; taps reach the
// scenes' OnClick handlers by name.
using UnityEngine;

public class UIButton : MonoBehaviour {
}
