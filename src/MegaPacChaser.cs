/*--------------------------------------------------------------------

	MidBossEnemy
		
  --------------------------------------------------------------------*/
using UnityEngine;
using GameData;
using Enemy;

#region 敵

#region メガパックチェイサー

/// <summary>
/// Boss that enters from the left edge of the view and tears through blocks. It closes in behind
/// the runner, then dashes.
/// </summary>
public class MegaPacChaser : EnemyWalkBase {
	// 生成
	public static MegaPacChaser Create( float x, float y ) {
		GameObject		obj = Instantiate( Resources.Load( "Prefab/MegaPacChaser", typeof( GameObject ) ) ) as GameObject;
		MegaPacChaser	inst = obj.GetComponent<MegaPacChaser>();
		inst.Init( x, y );
		return inst;
	}

	// 初期化
	protected void Init( float x, float y ) {
		base.Init( x, y );
		// Replaces the hit points registered by base.Init.
		atTarget.hitPoint = 32;
		// Spawns 120 + radius left of the camera center, inside the 124 + radius limit of
		// CheckScreenOut, so it is not removed on its first frame.
		transP.x = CameraUtil.mainP.x - 120 - radius;
		transform.position = transP;
		transV.Set( speedX, 0 );

		stateMethod = StateChase1;
		step = 0;
		// Clears blocks overlapping the spawn spot. Setting landing to true lets CommonProcess cut
		// ahead from the first frame.
		DestroyBlocks( transP, radius - 1 );
		landing = true;
	}

	#region ブロックを破壊しながら追跡中１

	// 移動処理
	void StateChase1() {
		if ( ( step % 20 ) == 0 )
			SoundManager.I.SoundPlay( (int)SoundManager.Se.BossMove, 0.8f );
		++step;

		transV.x = speedX;
		transP.x += transV.x;
		float	cameraP = CameraUtil.mainP.x - 120 - radius;
		float	playerP = Runner.Position().x - radius - 16;
		// The minimum x moves linearly from the spawn line to radius+16 behind the runner over 180
		// frames. At step 90 it is halfway, and a lagging boss is dragged up to it.
		float	tp = cameraP + ( playerP - cameraP ) * ( step / 180.0f );
		if ( transP.x < tp )
			transP.x = tp;

		CommonProcess();
		// If the collision step leaves the x velocity negative, the boss goes straight to the dash
		// in that direction.
		if ( transV.x < 0 )
			stateMethod = StateDash;
		else if ( step >= 180 ) {
			stateMethod = StateChase2;
			step = 0;
		}
	}
	#endregion

	#region ブロックを破壊しながら追跡中２

	// 移動処理
	void StateChase2() {
		if ( ( step % 20 ) == 0 )
			SoundManager.I.SoundPlay( (int)SoundManager.Se.BossMove, 0.8f );
		++step;

		transV.x = speedX;
		transP.x += transV.x;
		float	startP = Runner.Position().x - radius - 16;
		float	playerP = Runner.Position().x - radius - 32;
		// The minimum x closes from radius+16 to radius+32 behind the runner over 90 frames.
		float	tp = startP + ( playerP - startP ) * ( step / 90.0f );
		if ( transP.x < tp )
			transP.x = tp;

		CommonProcess();
		if ( transV.x < 0 )
			stateMethod = StateDash;
		else if ( step >= 96 ) {
			stateMethod = StateDash;
			step = 0;
			// speedX rises to 4 and stays there for the rest of the boss's life.
			speedX = 4; //dash
		}
	}
	#endregion

	#region ブロックを破壊しながら追跡中 重複

	// 移動処理
	void StateDash() {
		if ( ( step % 12 ) == 0 )
			SoundManager.I.SoundPlay( (int)SoundManager.Se.BossMove, 0.8f );
		++step;

		// Keeps its current direction at dash speed.
		transV.x = transV.x < 0 ? -speedX : speedX;
		transP.x += transV.x;
		CommonProcess();
	}
	void CommonProcess() {
		//ブロック破壊
		if ( landing )
			DestroyBlocks( new Vector2( transP.x + transV.x * 2, transP.y), radius - 1 );

		//落下
		transV.y += Game.GravityDelta( transV.y, 1 );
		transP.y += transV.y;

		ProcessRestrict();
		CheckHitPlayer();
		ProcessDamage();

		transform.position = transP;

		// Sprite faces the direction of travel: a positive x scale when moving left, negative
		// otherwise.
		Util.SetSX( transform, Mathf.Abs( transform.localScale.x ) * ( transV.x < 0 ? 1 : -1 ) );
		CheckScreenOut();
	}

	// ブロック破壊
	void DestroyBlocks( Vector2 p, float r ) {
		foreach ( Map map in Map.maps ) {
			if ( map == null )
				continue;
			map.DestroyBlocks( p, r, (chip) => {
				// Every chip type except CubeMetal is destroyed.
				return chip != Map.Chip.CubeMetal;
			}, 10 );
		}
	}

	// プレイヤーと当たり判定
	bool CheckHitPlayer() {
		// Contact only damages the runner, since this check has no stomp case. The overlap
		// distance is 3 units tighter than the radii sum.
		Vector2 dv = Runner.Position() - transP;
		if ( dv.sqrMagnitude <= ExMath.Sqr( Runner.Radius() + radius - 3 ) ) {
			Runner.This.SetDamage();
			return true;
		}
		return false;
	}

	// 画面外処理
	protected bool CheckScreenOut() {
		if ( transP.y < -radius || ExMath.Sqr( CameraUtil.mainP.x - transP.x ) > ExMath.Sqr( 120 + radius + 4 ) ) {
			Destroy( gameObject );
			return true;
		}
		return false;
	}

	#endregion
}

#endregion

#endregion
