/*
 * Spike that slides out and back on a shared 120-frame cycle driven by Game.playFrame, so every
 * cycling spike moves in step. The hit, damage and screen-out checks follow its current position.
 */
using UnityEngine;

public class SpikeCycle : Spike {
	
	// 生成 //
	public static SpikeCycle Create( float x, float y, Map.Dir dir ) {
		GameObject prefab = Resources.Load("Prefab/SpikeCycle", typeof(GameObject)) as GameObject;
		SpikeCycle com = Instantiate(prefab).GetComponent<SpikeCycle>();
		com.Init( x, y, dir );
		return com;
	}

	new protected void Init( float x, float y, Map.Dir dir ) {
		base.Init( x, y, dir );
		stateMethod = StateCycle;
	}

	// 停止中 //
	void StateCycle() {
		// Frames 0–9 extend the spike from 12 units inside to 1.2. Frames 10–59 hold it fully out.
		// Frames 60–69 retract it, and frames 70–119 hold it 12 units inside.
		int step = Game.playFrame % 120;
		float sin;
		if ( step < 60 ) {
			sin = 0;
			if ( step < 10 ) {
				sin = 1 - step * 0.1f;
			}
		} else {
			sin = 1;
			if ( step < 70 ) {
				sin = (step-60) * 0.1f;
			}
		}
		// sin is the retraction fraction along cycleV: at frame 65 it is 0.5, so the spike sits 6
		// units toward its base.
		transP = baseP + (Vector3)(cycleV * (sin * 12));
		transform.position = transP;

		CheckHitRunner();
		ProcessDamage();
		CheckScreenOut();
	}

}
