/*
 * Invader that flies straight until it comes within 80 units of the runner horizontally. It then
 * turns once onto a diagonal and keeps that heading until it leaves the screen or is stomped.
 */
using UnityEngine;

public class ShipCurve : Invador {
	private float turnSign;
	
	// 生成 //
	public static ShipCurve Create( float x, float y, float vx ) {
		GameObject prefab = Resources.Load("Prefab/ShipCurve", typeof(GameObject)) as GameObject;
		ShipCurve com = Instantiate(prefab).GetComponent<ShipCurve>();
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

		step = 0;
		// Alternates by 16-unit row: y 32 gives row 2, an even row, and turnSign 1; y 48 gives row
		// 3, an odd row, and turnSign -1.
		turnSign = ((int)y/16 & 1) == 0 ? 1 : -1;
	}

	//-- State --//
	protected void StateCannonBall() {
		if ( step == 0 ) {
			// step stays 1 after the turn, so this branch can fire only once per flight.
			if ( ExMath.Sqr(transP.x - Runner.Position().x) <= ExMath.Sqr(80) ) {
				step = 1;
				// The vertical speed is half the horizontal one. With vx -2 and turnSign 1, vy
				// becomes 1, so the ship climbs to the left.
				transV.y = transV.x * -0.5f * turnSign;
				float rad = Mathf.Atan2( transV.y, transV.x );
				// The sprite is turned to face the new heading plus 180°. For (-2, 1), atan2 gives
				// about 153.4°, so the rotation is about 333.4°.
				transform.rotation = Quaternion.Euler( 0,0,(rad+Mathf.PI)*Mathf.Rad2Deg );
			}
		}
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
		transV = toPlayerV.normalized * -1;
		animator.speed = 0;
	}
}
