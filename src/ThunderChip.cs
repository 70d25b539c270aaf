/*
 * One segment of a lightning column. It keeps its prefab scale, randomly mirrors it on some
 * frames, and widens in and narrows out around a 50-frame lifetime before destroying itself.
 */
using UnityEngine;

public class ThunderChip : GameBehaviour {
	const int frames = 50;
	Vector3 scale;
	
	// 生成 //
	public static ThunderChip Create( float x, float y ) {
		GameObject prefab = Resources.Load("Prefab/ThunderChip", typeof(GameObject)) as GameObject;
		ThunderChip com = Instantiate(prefab).GetComponent<ThunderChip>();
		com.transform.position = new Vector3(x, y, com.transform.position.z);
		com.scale = com.transform.localScale;
		return com;
	}

	//-- GameUpdate --//
	public override void GameUpdate() {
		++step;

		int r = Rand.I();
		// A flip happens only when bits 4 and 5 of the random value are both zero. Bits 0 and 1
		// then choose whether x and y are mirrored.
		if ( (r & 0x30) == 0 ) {
			if ( (r & 1) == 0 ) {
				scale.x = -scale.x;
			}
			if ( (r & 2) == 0 ) {
				scale.y = -scale.y;
			}
		}

		Vector3 v = scale;
		// Width grows over the first 4 frames (step 1 gives 0.25) and shrinks over the last 8
		// (step 43 gives 7/8, step 49 gives 1/8).
		if ( step < 4 ) {
			v.x *= step / 4.0f;
		}
		if ( step > (frames-8) ) {
			v.x *= (frames - step) / 8.0f;
		}
		transform.localScale = v;

		if ( step >= frames ) {
			Destroy( gameObject );
		}
	}
}
