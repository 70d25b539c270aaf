/*
 * Spinning projectile that moves by a fixed velocity each frame and lives for 60·sec frames. It
 * damages the runner on every frame their centres are within the runner's radius.
 */
using UnityEngine;

public class ShurikenBar : GameBehaviour {
	Vector3 transP;
	Vector2 transV;
	int frame;

	// 生成 //
	public static ShurikenBar Create( Vector2 p, Vector2 v, float sec ) {
		ShurikenBar com = Instantiate(Resources.Load("Prefab/ShurikenBar", typeof(ShurikenBar))) as ShurikenBar;
		com.Init( p, v, sec );
		return com;
	}

	protected void Init( Vector2 p, Vector2 v, float sec ) {
		transP.Set( p.x, p.y, transform.position.z );
		transform.position = transP;
		// The starting angle comes from the shared play frame, at 2° per frame, so bars created on
		// the same frame line up.
		transform.localRotation = Quaternion.Euler(0, 0, Game.playFrame*2);
		transV = v;
		frame = (int)(60*sec);
	}

	//-- GameUpdate --//
	public override void GameUpdate() {
		// The lifetime check runs before the move: sec 0.5 gives 30 frames, but only 29 of them
		// move the bar.
		if ( --frame <= 0 ) {
			Destroy(gameObject);
			return;
		}

		transP += (Vector3)transV;
		transform.position = transP;
		if ( ((Vector2)Runner.Position() - (Vector2)transP).sqrMagnitude <= ExMath.Sqr(Runner.Radius()) ) {
			Runner.This.SetDamage();
		}
	}
}
