/*
 * Ship spawned from a pipe. It rises 3 units per frame and damages the runner whenever their
 * centres are closer than the runner's radius plus 7, with no hit-once limit. It is destroyed on
 * reaching y 168; transP is the position it tracks and writes to the transform.
 */
using UnityEngine;

public class PipeGenShip : GameBehaviour {
	protected Vector3 transP;

	// 生成 //
	public static PipeGenShip Create( float x, float y ) {
		GameObject prefab = Resources.Load("Prefab/PipeGenShip", typeof(GameObject)) as GameObject;
		PipeGenShip com = Instantiate(prefab).GetComponent<PipeGenShip>();
		com.Init( x, y );
		return com;
	}

	protected void Init( float x, float y ) {
		transP = new Vector3( x, y, transform.position.z );
		transform.position = transP;
		stateMethod = StateRise;
	}

	//-- GameUpdate --//
	public override void GameUpdate() {
		stateMethod();
	}


	// せり上がり //
	void StateRise() {
		transP.y += 3;
		transform.position = transP;

		CheckHitRunner();

		if ( transP.y >= 24*7 ) {
			Destroy( gameObject );
		}
	}

	// Runnerへのヒット判定 //
	protected void CheckHitRunner() {
		if ( ((Vector2)Runner.Position() - (Vector2)transP).sqrMagnitude < ExMath.Sqr(Runner.Radius()+7) ) {
			Runner.This.SetDamage();
		}
	}


}
