/*
 * Static spike hazard used as a base for moving variants. Init orients it, offsets it by size and
 * registers it as an attack target. Each frame it damages an overlapping runner, syncs its target
 * and explodes when the target's hitPoint reaches 0. It is destroyed off-screen, and OnDestroy
 * unregisters any target still held.
 */
using UnityEngine;

public class Spike : GameBehaviour {
	protected Vector3 baseP;
	protected Vector3 transP;
	protected Vector2 cycleV;
	protected float radius;
	protected AtTarget atTarget;

	// 生成 //
	public static Spike Create( float x, float y, Map.Dir dir ) {
		GameObject prefab = Resources.Load("Prefab/Spike", typeof(GameObject)) as GameObject;
		Spike com = Instantiate(prefab).GetComponent<Spike>();
		com.Init( x, y, dir );
		return com;
	}

	protected void Init( float x, float y, Map.Dir dir ) {
		Vector3 scale = transform.localScale;
		// radius scales with the prefab's x scale: scale 2 gives 16.
		radius = 8 * scale.x;

		// cycleV points from the tip toward the base. Any other direction leaves cycleV zero, so
		// there is no offset and the hit circle sits at the centre.
		switch ( dir ) {
			case Map.Dir.U:
				cycleV = new Vector3( 0, -1, 0 );
				break;
			case Map.Dir.D:
				cycleV = new Vector3( 0, 1, 0 );
				scale.y *= -1;
				break;
			case Map.Dir.R:
				cycleV = new Vector3( -1, 0, 0 );
				transform.Rotate(new Vector3(0, 0, -90));
				break;
			case Map.Dir.L:
				cycleV = new Vector3( 1, 0, 0 );
				scale.y *= -1;
				transform.Rotate(new Vector3(0, 0, -90));
				break;
		}

		baseP = new Vector3( x, y, transform.position.z );
		// Larger spikes are moved away from the base by radius minus 8. For an upward spike with
		// radius 16, baseP.y rises by 8.
		baseP -= (Vector3)(cycleV * (radius - 8));
		transP = baseP;
		transform.position = transP;
		transform.localScale = scale;

		atTarget = AttackManager.This.AppendAtTarget( transP, radius, 1 );
		stateMethod = StateStand;
	}

	//-- Destroy --//
	void OnDestroy() {
		// ProcessDamage sets atTarget to null after removing it, which keeps the target from being
		// removed twice.
		if ( atTarget != null ) {
			AttackManager.This.RemoveAtTarget( atTarget );
		}
	}

	//-- GameUpdate --//
	public override void GameUpdate() {
		stateMethod();
	}

	// 停止中 //
	void StateStand() {
		CheckHitRunner();
		ProcessDamage();
		CheckScreenOut();
	}

	// Runnerへのヒット判定 //
	protected void CheckHitRunner() {
		const float r = 0.5625f;

		// The hit circle sits toward the base, inside the spike's wide part: for radius 8 it is 3
		// units from the centre, with radius 4.5.
		Vector2 sp = (Vector2)transP + cycleV * (radius * 2 * (3f/16));
		// Scaled by size: for radius 16, the hit circle sits 6 units from the centre and has a
		// radius of 9.
		if ( ((Vector2)Runner.Position() - sp).sqrMagnitude < ExMath.Sqr(Runner.Radius()+radius*r) ) {
			Runner.This.SetDamage();
		}
	}

	// 攻撃による破壊 //
	protected bool ProcessDamage() {
		if ( atTarget != null ) {
			// The target follows transP every frame, so moving subclasses are hit where they are
			// drawn.
			atTarget.position = transP;
			if ( atTarget.hitPoint <= 0 ) {
				AttackManager.This.RemoveAtTarget( atTarget );
				atTarget = null;

				EffectFlash.Create( transP.x, transP.y, radius * 6 );
				EffectBomb.Create( transP.x, transP.y, radius*4, 1, 1 );
				SoundManager.I.SoundPlay(13,0.9f);
				Destroy( gameObject );
				return true;
			}
		}
		return false;
	}

	// 画面外 //
	protected bool CheckScreenOut() {
		if ( transP.y < radius * -2 ) {
			Destroy( gameObject );
			return true;
		} else if ( ExMath.Sqr( CameraUtil.mainP.x - transP.x ) > ExMath.Sqr(24*10) ) {
			Destroy( gameObject );
			return true;
		}
		return false;
	}
}
