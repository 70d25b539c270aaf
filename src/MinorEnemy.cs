/*--------------------------------------------------------------------

	MinorEnemy
		
  --------------------------------------------------------------------*/
using UnityEngine;
using Enemy;

#region 敵

#region 忍者

/// <summary>
/// Walks along any surface by turning to match it, and throws a shuriken on a fixed timer.
/// </summary>
public class Ninja : EnemyWalkBase {
	/// <summary>
	/// Frames between throws; the kun variant scales this by 0.4, giving 240 frames.
	/// </summary>
	int			shotInterval = 600;
	int			shotFrame;

	// 生成
	public static Ninja Create(float x, float y, bool upsideDown, bool kun) {
		GameObject	obj;
		if (kun == false)
			obj = Instantiate(Resources.Load("Prefab/Ninja", typeof(GameObject))) as GameObject;
		else
			obj = Instantiate(Resources.Load("Prefab/NinjaKun", typeof(GameObject))) as GameObject;
		Ninja inst = obj.GetComponent<Ninja>();
		inst.Init( x, y, upsideDown, kun );
		return inst;
	}

	// 初期化
	protected void Init( float x, float y, bool upsideDown, bool hard ) {
		animator = GetComponent<Animator>();
		spRender = GetComponent<SpriteRenderer>();

		transP = new Vector3( x, y, transform.position.z );
		transform.position = transP;
		atTarget = AttackManager.This.AppendAtTarget( transP, radius );

		if ( upsideDown ) {
			transform.rotation = Quaternion.Euler( 0, 0, 180 );
			// Upside-down variant: rotated 180 degrees so its local down points up, and mirrored
			// in x.
			transform.localScale = new Vector3( -1, 1, 1 );
		}

		if ( hard )
			shotInterval = (int)( shotInterval * 0.4f );
		shotFrame = shotInterval;

		stateMethod = StateMove;
	}

	#region 移動中

	// 移動処理
	protected void StateMove() {
		ProcessMove();
		ProcessRestrict();
		ProcessHitPlayer();
		ProcessDamage();

		transform.position = transP;

		// During the last 40 frames before a throw it blinks orange every 4 frames as a warning.
		if ( --shotFrame <= 40 ) {
			spRender.color = ( shotFrame & 4 ) != 0 ? new Color( 1, 0.25f, 0 ) : Color.white;
			if ( shotFrame <= 0 ) {
				shotFrame = shotInterval;
				// Direction follows the local right axis and the sign of the x scale, so rotation
				// and mirroring both carry over to the throw.
				Vector2 v = transform.right * ( -transform.localScale.x * 1.5f );
				Shuriken.Create( transP, v, 1 );
				SoundManager.I.SoundPlay( (int)SoundManager.Se.NinjaShot, 0.8f );
			}
		}
		CheckScreenOut();
	}

	// 移動処理
	protected void ProcessMove() {
		// Always pushed along its local down so it presses into its surface. It moves along local
		// right only while landed.
		transV = transform.up * -speedX;
		if ( landing )
			transV += (Vector2)transform.right * speedX;
		transP += (Vector3)transV;
	}

	// 制限処理
	protected void ProcessRestrict() {
		Vector2	tp, reflect, slideV = Vector2.zero, rv;
		landing = false;
		// Two passes let a push-out from one map be rechecked against the others after the
		// position moves.
		for ( int i = 0; i < 2; ++i ) {
			foreach ( Map map in Map.maps ) {
				if ( map == null )
					continue;
				// Each contact pushes the ninja out by tp and adds its reflect vector to slideV.
				if ( map.CollisionSphere( transP, 8, transV, out tp, out reflect, out rv ) != Map.Chip.None ) {
					transP += (Vector3)tp;
					slideV += reflect;
					landing = true;
				}
			}
		}
		if ( landing ) {
			Vector3	prevD = transform.up;
			// Turns up only part of the way toward the summed reflect direction. The target is
			// that unit vector plus twice the current up, so orientation follows slopes and walls
			// over several frames.
			Quaternion	rot = Quaternion.FromToRotation( prevD, (Vector3)slideV.normalized + prevD * 2 );
			transform.rotation *= rot;
		}
	}
	#endregion

	#region 踏みつけられた

	// 踏みつけられた
	protected override void TransitStatePress( bool byRunner, Vector2 toPlayerV ) {
		if ( byRunner )
			Runner.This.SetPop();
		Game.score += 50;
		SoundManager.I.SoundPlay( (int)SoundManager.Se.PressNinja, 0.8f );
		stateMethod = StateFallout;
		step = 0;
		// Knocked away from the runner at 2 per frame; a runner directly above sends it right.
		transV.x = toPlayerV.x <= 0 ? 2 : -2;
		transV.y = 2;
		animator.speed = 0;
	}

	// 落下中
	protected void StateFallout() {
		transV.y += Game.GravityDelta( transV.y, 0.5f );
		transP += (Vector3)transV;
		transform.position = transP;
		transform.Rotate( new Vector3( 0, 0, 720 * Time.deltaTime ) );
		CheckScreenOut();
	}

	#endregion
}

#endregion

#region パック

public class Pac : EnemyWalkBase {
	// 生成
	public static Pac Create( float x, float y, float scale = 1 ) {
		GameObject	obj = Instantiate( Resources.Load( "Prefab/Pac", typeof( GameObject ) ) ) as GameObject;
		obj.transform.localScale *= scale;
		Pac	inst = obj.GetComponent<Pac>();
		inst.Init( x, y );
		return inst;
	}
}

#endregion

#region パックダッシュ

public class PacDash : EnemyWalkBase {
	/// <summary>
	/// The runner triggers the dash within 112 units ahead.
	/// </summary>
	const float	dashRange = 128 - 16;
	/// <summary>
	/// Speed multiplier, applied once when the dash starts.
	/// </summary>
	const float dashMulti = 6;

	// 生成
	public static PacDash Create( float x, float y ) {
		GameObject	obj = Instantiate( Resources.Load( "Prefab/PacDash", typeof( GameObject ) ) ) as GameObject;
		PacDash	inst = obj.GetComponent<PacDash>();
		inst.Init( x, y );
		return inst;
	}

	// 初期化
	protected void Init( float x, float y ) {
		base.Init( x, y );
		stateMethod = StateMove;
	}

	// 移動処理
	protected void StateMove() {
		float	dash = Runner.Position().x - transP.x;
		// The runner must be ahead in the direction of travel, for example 50 units to the left
		// while moving left. A runner behind never triggers the dash.
		if ( ( transV.x < 0 && dash < 0 && dash >= -dashRange ) || ( transV.x > 0 && dash > 0 && dash <= dashRange ) ) {
			speedX *= dashMulti;
			animator.speed = 3;
			stateMethod = StateDash;
		}
		base.StateMove();
	}

	// ダッシュ中
	protected void StateDash() {
		// No range check here, so speedX keeps its multiplied value.
		base.StateMove();
	}
}

#endregion

#region パックライオン

public class PacLion : EnemyWalkBase {
	// 生成
	public static PacLion Create( float x, float y, Vector2 v ) {
		GameObject	obj = Instantiate( Resources.Load( "Prefab/PacLion", typeof( GameObject ) ) ) as GameObject;
		PacLion	inst = obj.GetComponent<PacLion>();
		inst.Init( x, y, v );
		return inst;
	}
	// 初期化
	void Init( float x, float y, Vector2 v ) {
		Init( x, y );
		transV = v;
		// Uniform scale of 1.125.
		Util.SetS( transform, 1.5f * 0.75f );
	}
}

#endregion

#region パック植物

/// <summary>
/// Pipe enemy that rises, waits, sinks and repeats on a 360-frame cycle. The paclion variant may
/// instead turn into a PacLion.
/// </summary>
public class PipeFlower : GameBehaviour {
	public GameObject	flowerObject;
	protected SpriteRenderer	spRender;
	protected Vector3		baseP;
	protected Vector3		transP;
	protected Vector2		transV;
	protected AtTarget		atTarget;
	bool					paclion;
	/// <summary>
	/// Pseudo-random state seeded from position and Game.oneGameKey, so a given flower repeats its
	/// choice within one game.
	/// </summary>
	int						randKey;
	protected float			radius = 8;

	// 生成
	public static PipeFlower Create( float x, float y, bool paclion ) {
		GameObject		obj = Instantiate( Resources.Load( "Prefab/PipeFlower", typeof( GameObject ) ) ) as GameObject;
		PipeFlower	inst = obj.GetComponent<PipeFlower>();
		inst.Init( x, y, paclion );
		return inst;
	}

	// 初期化
	protected void Init( float x, float y, bool pac ) {
		spRender = GetComponent<SpriteRenderer>();
		// Anchor at the center of a 16 by 32 cell; the flower starts 32 below it, hidden.
		baseP = new Vector3( x + 16 / 2, y + 32 / 2, transform.position.z );
		transP = baseP;
		transP.y -= 32;
		transform.position = transP;

		paclion = pac;
		randKey = (int)( baseP.x + baseP.y / 16 ) + (int)Game.oneGameKey;

		atTarget = AttackManager.This.AppendAtTarget( transP, radius );
		stateMethod = StateCycle;
		step = 0;
	}

	// 削除時処理
	void OnDestroy() {
		// Unregisters from AttackManager if it is destroyed while still a target.
		if ( atTarget != null )
			AttackManager.This.RemoveAtTarget( atTarget );
	}

	// GameBehaviour のUpdate
	public override void GameUpdate() {
		stateMethod();
	}

	#region 上下する中

	// 上下する動作中
	void StateCycle() {
		++step;
		if ( step <= 60 ) {
			float	p = ( 60 - step ) / 60.0f;
			// Frames 1 to 60 rise: step 30 gives p of 0.5, which is 16 below the anchor, and step
			// 60 reaches the anchor.
			transP.y = baseP.y - 32 * p;
		}
		if ( paclion && step == 60 + 15 ) {
			// Linear congruential step; the spawn happens when bit 2 of the new key is clear.
			randKey = randKey * 5 + 1;
			if ( ( randKey & 0x04 ) == 0 ) {
				// Launched upward at 3.5, with a small sideways drift away from the runner.
				Vector2	v = new Vector2( Runner.Position().x - transP.x > 0 ? -0.5f : 0.5f, 3.5f );
				PacLion.Create( transP.x, transP.y, v );
				SoundManager.I.SoundPlay( (int)SoundManager.Se.PacLion, 0.5f );
				Destroy( gameObject );
				return;
			}
		}
		// Frames 180 to 240 sink back down. It stays hidden until 360, when the cycle restarts.
		if ( step >= 60 * 3 && step <= 60 * 4 ) {
			float	p = ( step - 60 * 3 ) / 60.0f;
			transP.y = baseP.y - 32 * p;
		}
		if ( step >= 60 * 6 )
			step = 0;
		transform.position = transP;

		// Contact and damage only count while the flower is more than 1 unit above its hidden
		// depth.
		if ( transP.y > baseP.y - 32 + 1 ) {
			CheckHitRunner();
			ProcessDamage();
		} else {
			// While hidden, hit points are reset to 1 every frame, so hits taken there never
			// accumulate.
			atTarget.hitPoint = 1;
		}

		CheckScreenOut();
	}

	// ヒットチェック
	protected bool CheckHitRunner() {
		Vector2	dv = Runner.Position() - transP;
		if ( dv.sqrMagnitude <= ExMath.Sqr( Runner.Radius() + 6 ) ) {
			// The runner counts as stomping when it is above by at least a sixteenth of the
			// horizontal offset. For example, dv (8, 0.5) qualifies and (8, 0.4) does not.
			if ( dv.y >= ( Mathf.Abs( dv.x ) / 16 ) )
				TransitStatePress( true, dv );
			else if ( Runner.This.SetDamage() )
				TransitStatePress( false, dv );
			return true;
		}

		// A second check 16 units below covers the stem. It only damages the runner, and the
		// method still returns false.
		dv.y += 16;
		if ( dv.sqrMagnitude <= ExMath.Sqr( Runner.Radius() + 6 ) )
			Runner.This.SetDamage();
		return false;
	}

	// ダメージ判定.
	protected bool ProcessDamage( int hp = 0 ) {
		if ( atTarget != null ) {
			atTarget.position = transP;
			// Once attacks use up its hit points, it is pressed without a runner bounce.
			if ( atTarget.hitPoint <= 0 ) {
				TransitStatePress( false, Vector2.zero );
				AttackManager.This.RemoveAtTarget( atTarget );
				atTarget = null;
				return true;
			}
		}
		return false;
	}

	// 踏みつけられた
	protected void TransitStatePress( bool byRunner, Vector2 toPlayerV ) {
		if ( byRunner )
			Runner.This.SetPop();
		Game.score += 50;
		SoundManager.I.SoundPlay( (int)SoundManager.Se.PressFlower, 0.8f );
		stateMethod = StateFall;
		transP.z = -1;
		transV = toPlayerV.normalized * -1f;
		// The separate flower object is removed, while this object falls away in StateFall.
		Destroy( flowerObject );
		// A pressed flower is no longer a target.
		AttackManager.This.RemoveAtTarget( atTarget );
		atTarget = null;
	}

	// 落下処理
	protected void StateFall() {
		transV.y += Game.GravityDelta( transV.y, 0.5f );
		transP += (Vector3)transV;
		transform.position = transP;
		transform.Rotate( new Vector3( 0, 0, 360 * Time.deltaTime ) );
		if ( transP.y < -8 )
			Destroy( gameObject );
	}

	// 画面外処理
	protected bool CheckScreenOut() {
		// Removed below y = -8 or when more than 240 units horizontally from the camera center.
		if ( transP.y < -8 || ExMath.Sqr( CameraUtil.mainP.x - transP.x ) > ExMath.Sqr( 240 ) ) {
			Destroy( gameObject );
			return true;
		}
		return false;
	}

	#endregion
}

#endregion
#endregion
