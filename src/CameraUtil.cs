/*
 * Letterboxes or pillarboxes the listed cameras to a fixed 240:160 aspect on Awake and records the
 * main camera's resting position. Shake sets a power that LateUpdate lowers by the damper each
 * frame while it offsets the main camera from that resting position. SetMainP moves the resting
 * position. The static methods need an instance whose Awake has already run.
 */
using UnityEngine;

public class CameraUtil : MonoBehaviour {

	public static float resolutionScale = -1;
	public static Vector3 mainP { get; private set; }

	public Camera[] fixedCamera;
	private int fixWidth = 240;//240
	private int fixHeight = 160;//160

	private static CameraUtil This;
	private float shakePower;
	private float shakeDamper;
	private Vector2 shakeP;

	private void Awake()
	{
		var units = fixWidth;//240;
		var height = fixHeight;//160;
		if (fixedCamera != null) {
			var rect = calc_aspect(units, height, out resolutionScale);
			foreach (var c in fixedCamera) {
				c.rect = rect;
			}
		}
		This = this;
		mainP = Camera.main.transform.position;
	}

	private Rect calc_aspect(float width, float height, out float res_scale)
	{
		float target_aspect = width / height;
		
		float window_aspect = (float)Screen.width / (float)Screen.height;

		// Example: a 1920x1080 window has aspect 1.78 against the 1.5 target, so scale_height is
		// about 1.19. Because that is above 1, it is inverted to 0.84, which gives a centred
		// viewport 0.84 wide starting at x 0.08 and res_scale 1080/160 = 6.75.
		float scale_height = window_aspect / target_aspect;

		var rect = new Rect(0,0,1,1);

		if (1.0f > scale_height) {
			rect.x = 0.0f;
			rect.width = 1.0f;
			rect.y = (1.0f - scale_height) / 2.0f;
			rect.height = scale_height;
			res_scale = Screen.width / width;
		} else {
			scale_height = 1.0f / scale_height;
			rect.x = (1.0f - scale_height) / 2.0f;
			rect.width = scale_height;
			rect.y = 0.0f;
			rect.height = 1.0f;
			res_scale = Screen.height / height;
		}
		return rect;
	}
	private void LateUpdate()
	{
		if (shakePower > 0) {
			// Halving the previous offset before adding new noise keeps past offsets from building
			// up.
			shakeP *= 0.5f;
			shakeP += new Vector2(Rand.FS() * shakePower, Rand.FS() * shakePower);
			shakePower -= shakeDamper;
			Camera.main.transform.position = mainP + (Vector3)shakeP;
		}
	}

	public static void SetMainP(Vector3 p)
	{
		Camera.main.transform.position = mainP = p;
	}

	public static void SetMainP(Vector2 p2)
	{
		SetMainP(new Vector3(p2.x, p2.y, mainP.z));
	}

	public static void Shake(float power = 2.0f, float damper = 0.125f)
	{
		This.shakePower = power;
		This.shakeDamper = damper;
	}
	public static void ShakeM()
	{
		Shake(4.0f, 0.1875f);
	}
	public static void ShakeL()
	{
		Shake(8.0f, 0.25f);
	}
}
