using UnityEngine;

/// <summary>
/// Projectile that moves in a straight line and lives sec seconds at 60 frames per second.
/// </summary>
public class Shuriken : GameBehaviour {
	Vector3 transP;
	Vector2 transV;
	int frame;

	// 生成 //
	public static Shuriken Create( Vector2 p, Vector2 v, float sec ) {
		GameObject prefab = Resources.Load("Prefab/Shuriken", typeof(GameObject)) as GameObject;
		Shuriken com = Instantiate(prefab).GetComponent<Shuriken>();
		com.Init( p, v, sec );
		return com;
	}

	protected void Init( Vector2 p, Vector2 v, float sec ) {
		transP.Set( p.x, p.y, transform.position.z );
		transform.position = transP;
		transV = v;
		// E.g. sec 1.5 gives 90 frames.
		frame = (int)(60*sec);
	}

	//-- GameUpdate --//
	public override void GameUpdate() {
		transP += (Vector3)transV;
		transform.position = transP;
		if ( ((Vector2)Runner.Position() - (Vector2)transP).sqrMagnitude <= ExMath.Sqr(Runner.Radius()) ) {
			Runner.This.SetDamage();
			// Stays alive after hitting the runner, so it can hit again next frame, while its time
			// runs on.
		}
		if ( --frame <= 0 ) {
			Destroy(gameObject);
		}
	}

}
