/*
 * Spike hidden 16 units into its base. It pops out only when the runner is nearly on top of its
 * resting point, then behaves like a static spike. While hidden, it can be destroyed but deals no
 * damage.
 */
using UnityEngine;

public class SpikeMurio : Spike {
	
	// 生成 //
	public static SpikeMurio Create( float x, float y, Map.Dir dir ) {
		GameObject prefab = Resources.Load("Prefab/SpikeMurio", typeof(GameObject)) as GameObject;
		SpikeMurio com = Instantiate(prefab).GetComponent<SpikeMurio>();
		com.Init( x, y, dir );
		return com;
	}

	new protected void Init( float x, float y, Map.Dir dir ) {
		base.Init( x, y, dir );
		stateMethod = StateHide;

		// The hide depth is a fixed 16 units, unlike SpikeHide's radius-based depth.
		transP = baseP + (Vector3)(cycleV * 16);
		transform.position = transP;
	}

	// 隠れ中 //
	void StateHide() {
		// Needs the runner within its radius plus 4 of baseP, much closer than SpikeHide's margin
		// of 16.
		if ( ((Vector2)Runner.Position() - (Vector2)baseP).sqrMagnitude < ExMath.Sqr(Runner.Radius()+4) ) {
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
