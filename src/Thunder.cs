/*
 * Lightning column that lasts 60 frames. Init stacks child chips downward from its top. Each frame
 * it damages the runner at most once and jitters the whole column vertically.
 */
using UnityEngine;

public class Thunder : GameBehaviour {
	Vector3 transP;
	bool hit;
	float oy;
	float vy;

	// 生成 //
	public static Thunder Create( float x, float y ) {
		GameObject prefab = Resources.Load("Prefab/Thunder", typeof(GameObject)) as GameObject;
		Thunder com = Instantiate(prefab).GetComponent<Thunder>();
		com.Init( x, y );
		return com;
	}

	protected void Init( float x, float y ) {
		transP.Set( x, y, transform.position.z );
		transform.position = transP;

		y = transP.y - 8;
		// Chips are placed every 16 units from y-8 while above -16: y 40 gives chips at 32, 16 and
		// 0.
		while ( y > -16 ) {
			ThunderChip.Create( transP.x, y ).transform.parent = transform;
			y -= 16;
		}
	}

	//-- GameUpdate --//
	public override void GameUpdate() {
		if ( !hit ) {
			Vector2 v = (Vector2)Runner.Position() - (Vector2)transP;
			// Hits when the runner is horizontally within its radius and anywhere below the top
			// point. The hit flag limits damage to once per bolt.
			if ( ExMath.Sqr(v.x) <= ExMath.Sqr(Runner.Radius()) && v.y < 0 ) {
				hit = true;
				Runner.This.SetDamage();
			}
		}

		if ( (step & 7) == 0 ) {
			vy = Rand.FS() * 2;
		}
		oy += vy;

		// The offset wraps into -8..8 by adding or removing 16, the chip spacing, so the column
		// looks continuous while it shakes.
		if ( oy > 8 ) {
			oy -= 16;
		}
		if ( oy < -8 ) {
			oy += 16;
		}
		transform.position = new Vector3( transP.x, transP.y + oy, transP.z );

		if ( ++step >= 60 ) {
			Destroy(gameObject);
		}
	}

}
