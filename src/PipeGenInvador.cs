/*
 * Invader spawned from a pipe. Once created, it rises 1 unit per frame, runs the inherited
 * player-hit and damage checks, and is destroyed on reaching y 168.
 */
using UnityEngine;

public class PipeGenInvador : Invador {
	
	// 生成 //
	public static PipeGenInvador Create( float x, float y ) {
		GameObject prefab = Resources.Load("Prefab/PipeGenInvador", typeof(GameObject)) as GameObject;
		PipeGenInvador com = Instantiate(prefab).GetComponent<PipeGenInvador>();
		com.Init( x, y );
		return com;
	}

	new void Init( float x, float y ) {
		base.Init( x, y );
		// Set after base.Init so that this rising state replaces whatever the base assigned.
		stateMethod = StateRise;
	}

	// せり上がり //
	void StateRise() {
		++transP.y;
		transform.position = transP;

		ProcessHitPlayer();
		ProcessDamage();

		if ( transP.y >= 24*7 ) {
			Destroy( gameObject );
		}
	}

}
