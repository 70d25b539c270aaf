/*
 * Pause toggle: a press on a touch area twice the sprite's size flips the pause state, updates the
 * pause UI and darkens the sprite, which then fades back to white.
 */
using UnityEngine;

public class UIButtonPause : MonoBehaviour
{
	SpriteRenderer sr;
	UITouch.TouchArea touchArea;


	void Start()
	{
		sr = GetComponent<SpriteRenderer> ();
		touchArea = UITouch.Create().AddTouchArea(transform.localPosition, GetComponent<Renderer> ().bounds.size.x * 2, GetComponent<Renderer> ().bounds.size.y * 2);
	}

	void LateUpdate ()
	{
		sr.color += (Color.white - sr.color) * 0.125f;

		// The first map's version decides when presses count: from 140 only while unpaused, at 134
		// always, otherwise only while the runner is alive.
		if (Map.maps [0].mapVersion >= 140) {
			if (!GameBehaviour.pause)
				CheckClick ();
		} else if (Map.maps [0].mapVersion != 134) {
			if (!Runner.This.IsDead ())
				CheckClick ();
		} else
			CheckClick ();
	}
	
	bool CheckClick()
	{
		if (touchArea.Press())
		{
			GameBehaviour.SetPause (!GameBehaviour.pause);
			sr.color = new Color(0.25f, 0.25f, 0.25f);
			PlaySceneUI.This.PauseUIActive (GameBehaviour.pause);
			return true;
		}
		return false;
	}
}
