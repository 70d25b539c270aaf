/*
 * Moves a background cloud 720 units ahead, at a new random height, once the camera passes 240
 * beyond it.
 */
using UnityEngine;
public class BGCloud : GameBehaviour
{
	public override void GameUpdate ()
	{
		while (CameraUtil.mainP.x > transform.position.x + 240f) {
			Vector3 p = transform.position;
			p.x += 720f;
			p.y = 128f + 32f * Rand.FU ();
			transform.position = p;
		}
	}
}
