/*
 * Pickup that is collected on touching the runner, drawn toward it inside the runner's magnet
 * radius, and removed once the camera has moved 240 units past it. With no runner present, nothing
 * runs at all.
 */
using UnityEngine;

public class Coin : GameBehaviour {
	
	// 生成 //
	public static Coin Create( float x, float y ) {
		GameObject prefab = Resources.Load("Prefab/Coin", typeof(GameObject)) as GameObject;
		Coin com = Instantiate(prefab).GetComponent<Coin>();
		com.Init( x, y );
		return com;
	}

	void Init( float x, float y ) {
		transform.position = new Vector3(x, y, transform.position.z);
	}

	//-- GameUpdate --//
	public override void GameUpdate() {
		if ( Runner.This == null ) {
			return;
		}
		Vector2 v = (Vector2)Runner.Position()-(Vector2)transform.position;
		float sqr = v.sqrMagnitude;
		if ( sqr <= ExMath.Sqr(Runner.Radius()*2) ) {
			Game.score += 10;
			++Game.coin;
			SoundManager.I.SoundPlay(SoundManager.ID.s05_Coin,0.4f);
			Destroy(gameObject);
			return;
		}

		float r = Runner.This.magnetRadius;
		if ( r > 0 && sqr <= ExMath.Sqr(r) ) {
			// Steps 8·k units straight at the runner, with k falling from 1 at zero distance to 0
			// at the magnet edge: r 80 and distance 40 give a 4-unit step. Zero distance was
			// already collected above, so sqrt is not zero here.
			float sqrt = Mathf.Sqrt(sqr);
			float k = (r-sqrt)/r;
			transform.position = transform.position + (Vector3)(v * (k*8/sqrt));
		}

		if ( CameraUtil.mainP.x >= transform.position.x + 24*10 ) {
			Destroy( gameObject );
		}
	}
}
