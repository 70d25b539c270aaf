/*
 * Invader that flies straight at a fixed velocity, checking player hits and damage each frame
 * until it leaves the screen. When stomped, it scores 50, flashes and falls away from the player.
 */
using UnityEngine;

public class Ship : Invador {
	
	// 生成 //
	public static Ship Create( float x, float y, float vx ) {
		GameObject prefab = Resources.Load("Prefab/Ship", typeof(GameObject)) as GameObject;
		Ship com = Instantiate(prefab).GetComponent<Ship>();
		com.Init( x, y, vx );
		return com;
	}

	new protected void Init( float x, float y, float vx ) {
		animator = GetComponent<Animator>();
		transP.Set( x, y, transform.position.z );
		transform.position = transP;
		transV.Set( vx, 0 );
		atTarget = AttackManager.This.AppendAtTarget( transP, radius, 1 );

		stateMethod = StateCannonBall;

		// A rightward ship is moved 256 units left of its spawn point and mirrored, so it enters
		// from that side.
		if ( vx > 0 ) {
			transP.x -= 24 * 10 + 16;
			transform.position = transP;
			Util.SetSX( transform, -transform.localScale.x );
		}
	}

	//-- State --//
	protected void StateCannonBall() {
		transP += (Vector3)transV;

		ProcessHitPlayer();
		ProcessDamage();

		transform.position = transP;

		CheckScreenOut();
	}	

	// 状態遷移(プレイヤー踏みつけ） //
	protected override void TransitStatePress( bool byRunner, Vector2 toPlayerV ) {
		if ( byRunner ) {
			Runner.This.SetPop();
		}
		Game.score = Game.score + 50;
		SoundManager.I.SoundPlay(3,0.8f);

		EffectFlash.Create( transP.x, transP.y );
		stateMethod = StateFall;
		step = 0;
		// Falls at unit speed directly away from the player. Unity's normalized gives a zero
		// vector for a near-zero input.
		transV = toPlayerV.normalized * -1;
		animator.speed = 0;
	}
}
