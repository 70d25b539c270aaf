/*
 * Spike that hides inside its base until the runner comes close, then snaps out and behaves like a
 * static spike. While hidden, it can still be destroyed but deals no damage. The mega flag only
 * swaps the prefab.
 */
using UnityEngine;

public class SpikeHide : Spike {
	
	// 生成 //
	public static SpikeHide Create( float x, float y, Map.Dir dir, bool mega = false ) {
		string path = mega ? "Prefab/SpikeHideMega" : "Prefab/SpikeHide";
		GameObject prefab = Resources.Load(path, typeof(GameObject)) as GameObject;
		SpikeHide com = Instantiate(prefab).GetComponent<SpikeHide>();
		com.Init( x, y, dir );
		return com;
	}

	new protected void Init( float x, float y, Map.Dir dir ) {
		base.Init( x, y, dir );
		stateMethod = StateHide;

		// Hidden 1.5 radii along cycleV: 12 units for radius 8, or 24 for radius 16.
		transP = baseP + (Vector3)(cycleV * radius * 2 * 0.75f);
		transform.position = transP;
	}

	// 隠れ中 //
	void StateHide() {
		// The trigger point is baseP for radius 8, or 8 units toward the base for radius 16. The
		// runner must come within its radius plus 16 of it.
		Vector2 sp = (Vector2)baseP + cycleV * (radius - 8);
		if ( ((Vector2)Runner.Position() - sp).sqrMagnitude < ExMath.Sqr(Runner.Radius()+16) ) {
			stateMethod = StateStand;
			step = 0;
			SoundManager.I.SoundPlay(14,0.8f);
			transform.position = transP = baseP;
		}

		ProcessDamage();
		CheckScreenOut();
	}

	// 停止中 //
	void StateStand() {
		CheckHitRunner();
		ProcessDamage();
		CheckScreenOut();
	}

}
