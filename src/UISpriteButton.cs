/*
 * Sprite button kept under the main camera that registers a touch area and shows a darker tint
 * while touched.
 */
using UnityEngine;

public class UISpriteButton : MonoBehaviour
{
	public float wide = 0f;
	public float high = 0f;

	public int prio = 0;
	public UITouch.TouchArea area { get; private set; }

	SpriteRenderer sr;

	Color c0;
	Color c1;


	void Awake()
	{
		if (transform.parent != Camera.main.transform)
		{
			Vector3 p = transform.position;
			transform.parent = Camera.main.transform;
			transform.localPosition = p;
		}

		sr = GetComponent<SpriteRenderer> ();

		c0 = sr.color;
		// Raising each channel to the fourth power darkens it, so 0.8 becomes about 0.41.
		c1 = new Color(ExMath.Sqr(ExMath.Sqr(c0.r)), ExMath.Sqr(ExMath.Sqr(c0.g)), ExMath.Sqr(ExMath.Sqr(c0.b)), 1);

		// A zero size means the sprite bounds plus 16 units on that axis.
		if (wide == 0)
			wide = GetComponent<Renderer> ().bounds.size.x + 16;
		if (high == 0)
			high = GetComponent<Renderer> ().bounds.size.y + 16;
		
		if (UITouch.This == null)
			UITouch.Create ();

		// The touch area is placed at the local position relative to the camera, with the given
		// priority.
		area = UITouch.This.AddTouchArea(transform.localPosition, wide, high, prio);
	}

	void Update()
	{
		if (area.Touch ())
			sr.color = c1;
		else
			sr.color = c0;
	}
}
