/*
 * Walker that reacts to a nearby runner with a burst. It reverses direction and speeds up 8 times
 * for 30 frames, then walks at normal speed for 30 more before it can react again.
 */
using UnityEngine;

public class SlymeMetal : EnemyWalkBase {
	const float dashRange = 48;
	const float dashMulti = 8;
	
	// 生成 //
	public static SlymeMetal Create( float x, float y ) {
		GameObject prefab = Resources.Load("Prefab/SlymeMetal", typeof(GameObject)) as GameObject;
		SlymeMetal com = Instantiate(prefab).GetComponent<SlymeMetal>();
		com.Init( x, y );
		return com;
	}

	protected new void Init( float x, float y ) {
		base.Init( x, y );
		// StateMove here hides the base method with new, so it is reached only through this
		// delegate assignment.
		stateMethod = StateMove;
	}


	// 移動中 //
	protected new void StateMove() {
		float dx = Runner.Position().x - transP.x;
		// Fires when the walker is heading toward a runner within 48 units. For example, moving
		// left with the runner at dx -30 flips transV.x to rightward, away from the runner.
		if ( transV.x < 0 && -dashRange <= dx && dx < 0 || transV.x > 0 && 0 < dx && dx <= dashRange ) {
			transV.x *= -1;
			speedX *= dashMulti;
			animator.speed = 4;
			stateMethod = StateDash;
			step = 0;
			SoundManager.I.SoundPlay(20,0.8f);
		}
		base.StateMove();
	}

	// 加速 //
	protected void StateDash() {
		// At frame 30 the speed boost ends. Re-triggering is possible only after frame 60, when
		// the state returns to StateMove.
		if ( ++step == 30 ) {
			speedX /= dashMulti;
			animator.speed = 1;
		}
		if ( step == 60 ) {
			stateMethod = StateMove;
		}
		base.StateMove();
	}

}
