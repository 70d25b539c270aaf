/*--------------------------------------------------------------------

	MediumEnemy
		
  --------------------------------------------------------------------*/
using UnityEngine;
using System.Collections;
using Enemy;

#region 敵

#region ゴーストレッド

/// <summary>
/// Hovers like Invador but sways sideways. Once near the camera it cycles a short charge and a
/// three-bullet volley aimed at the runner, and bullet picks the volley speeds and reload time.
/// </summary>
public class GhostRed : Invador {
	public enum BulletType {
		Speed,	//高速弾
		Rapid	//複数弾
	}

	BulletType	bullet;
	/// <summary>
	/// Shot timer. At 0 the ghost waits for its trigger; otherwise the timer counts down each frame
	/// and the volley fires at 0. It then reloads to a nonzero value, so the trigger check never
	/// runs again.
	/// </summary>
	int			bulletFrame;

	// 生成
	public static GhostRed Create( float x, float y, BulletType bullet ) {
		GhostRed	inst = Instantiate( Resources.Load( "Prefab/GhostRed", typeof( GhostRed ) ) ) as GhostRed;
		inst.Init( x, y, bullet );
		return inst;
	}

	// 初期化
	protected void Init( float x, float y, BulletType bt ) {
		animator = GetComponent<Animator>();
		transP.Set( x, y, transform.position.z );
		transform.position = transP;
		atTarget = AttackManager.This.AppendAtTarget( transP, radius );
		baseP = transP;
		// Horizontal sway of ±24 units, instead of Invador's vertical bob.
		hoverV.Set( 48.0f / 2, 0 );
		// The hover phase comes from the global frame counter, so ghosts created on the same frame
		// sway together.
		step = Game.playFrame % 256;
		bullet = bt;

		stateMethod = StateHoverShot;
	}

	// 踏みつけられた
	protected override void TransitStatePress( bool byRunner, Vector2 toPlayerV ) {
		if ( byRunner )
			Runner.This.SetPop();
		Game.score += 50;
		SoundManager.I.SoundPlay( (int)SoundManager.Se.PressGhost, 0.8f );
		stateMethod = StateFall;
		step = 0;
		// Unit velocity pointing away from the runner. Unlike Invador's press, no flash is made
		// and z is left unchanged.
		transV = toPlayerV.normalized * -1f;
		animator.speed = 3;
	}

	#region 浮遊中

	// 移動処理
	protected void StateHoverShot() {
		StateHover();
		// The 20-frame charge starts once the ghost is no more than 104 units right of the camera
		// center, including anywhere left of it.
		if ( bulletFrame == 0 ) {
			if ( ( transP.x - CameraUtil.mainP.x ) <= 104 )
				bulletFrame = 20;
		} else {
			switch ( bullet ) {
				case BulletType.Speed:		ProcessSpeedShot();		break;
				case BulletType.Rapid:		ProcessRapidShot();		break;
			}
		}
	}

	// 発弾処理 速い弾
	void ProcessSpeedShot() {
		--bulletFrame;
		// The energy effect runs every frame of the last 20 before a shot. After a reload to 210
		// it pauses for 190 frames, while the timer counts 209 down to 20.
		if ( bulletFrame < 20 )
			EffectEnergy.Create( transform, 0.75f, 0.92f );
		if ( bulletFrame == 3 )
			EffectCharge.Create( transP.x, transP.y, 48, 3, 0.75f );
		if ( bulletFrame <= 0 ) {
			bulletFrame = 210;
			Vector2 v = (Vector2)Runner.Position() - (Vector2)transP;
			// The shot is skipped when the runner is within 32 units (128/4). The timer still
			// reloads, so the next try waits a full cycle.
			if ( v.sqrMagnitude > ExMath.Sqr( 128 / 4.0f ) ) {
				v.Normalize();
				StartCoroutine( Shoot0( v ) );
			}
		}
	}

	/// <summary>
	/// Three bullets two frames apart, each made at the ghost's position at that moment. All share
	/// the direction captured at fire time, with speeds rising 1.5, 1.75 and 2.
	/// </summary>
	IEnumerator Shoot0( Vector2 v ) {
		Bullet.Create( new Vector2( transP.x, transP.y ), v * 1.5f, 0.75f );
		yield return null;
		yield return null;
		Bullet.Create( new Vector2( transP.x, transP.y ), v * 1.75f, 0.75f );
		yield return null;
		yield return null;
		Bullet.Create( new Vector2( transP.x, transP.y ), v * 2, 0.75f );
	}

	// 発弾処理 耐久型
	void ProcessRapidShot() {
		--bulletFrame;
		if ( bulletFrame < 20 )
			EffectEnergy.Create( transform, 0.75f, 0.92f );
		if ( bulletFrame == 3 )
			EffectCharge.Create( transP.x, transP.y, 48, 3, 0.75f );
		if ( bulletFrame <= 0 ) {
			// Shorter 90-frame reload: the energy effect runs from 19 down to 0, then pauses for
			// 70 frames.
			bulletFrame = 90;
			Vector2 v = (Vector2)Runner.Position() - (Vector2)transP;
			if ( v.sqrMagnitude > ExMath.Sqr( 128 / 4.0f ) ) {
				v.Normalize();
				StartCoroutine( Shoot1( v ) );
			}
		}
	}

	/// <summary>
	/// Same two-frame spacing as Shoot0, but with faster speeds of 2, 2.5 and 3.
	/// </summary>
	IEnumerator Shoot1( Vector2 v ) {
		Bullet.Create( new Vector2( transP.x, transP.y ), v * 2, 0.75f );
		yield return null;
		yield return null;
		Bullet.Create( new Vector2( transP.x, transP.y ), v * 2.5f, 0.75f );
		yield return null;
		yield return null;
		Bullet.Create( new Vector2( transP.x, transP.y ), v * 3, 0.75f );
	}

	#endregion
}

#endregion

#region ヘルメット

public class Helmet : EnemyWalkBase {
	// 生成
	public static Helmet Create( float x, float y ) {
		GameObject	obj = Instantiate( Resources.Load( "Prefab/Helmet", typeof( GameObject ) ) ) as GameObject;
		Helmet		inst = obj.GetComponent<Helmet>();
		inst.Init( x, y );
		return inst;
	}

	// 踏みつけられた
	protected override void TransitStatePress( bool byRunner, Vector2 toPlayerV ) {
		if ( byRunner )
			Runner.This.SetPop();
		Game.score += 50;
		SoundManager.I.SoundPlay( (int)SoundManager.Se.PressHelmet, 0.8f );
		stateMethod = StateKicked;
		step = 0;
		// Knocked away from the runner at 2 units per frame. A toPlayerV.x of 0, with the runner
		// directly above, sends it right.
		transV.x = toPlayerV.x <= 0 ? 2 : -2;
		transV.y = 2;
		// Animation stays frozen while it tumbles.
		animator.speed = 0;
		animator.SetBool( "freeze", true );
	}

	#region キックされてる最中

	// 移動処理
	protected void StateKicked() {
		transV.y += Game.GravityDelta( transV.y, 0.5f );
		transP += (Vector3)transV;
		transform.position = transP;
		// Spins 720 degrees per second, and only leaving the screen removes it in this state.
		transform.Rotate( new Vector3( 0, 0, 720 * Time.deltaTime ) );
		CheckScreenOut();
	}

	#endregion
}

#endregion

#region の基礎

/// <summary>
/// Base for floating enemies. It holds a fixed anchor and oscillates around it each frame, then
/// tumbles off after being pressed.
/// </summary>
public class Invador : EnemyWalkBase {
	/// <summary>
	/// Anchor point that the hover offset is added to each frame.
	/// </summary>
	protected Vector3	baseP;
	/// <summary>
	/// Amplitude vector; each frame's offset is hoverV times a sine.
	/// </summary>
	protected Vector2	hoverV;

	// 生成
	public static Invador Create( float x, float y ) {
		GameObject	obj = Instantiate( Resources.Load( "Prefab/InvadorB", typeof( GameObject ) ) ) as GameObject;
		Invador		inst = obj.GetComponent<Invador>();
		inst.Init( x, y );
		return inst;
	}

	// 初期化
	protected void Init( float x, float y ) {
		animator = GetComponent<Animator>();
		transP.Set( x, y, transform.position.z );
		transform.position = transP;
		atTarget = AttackManager.This.AppendAtTarget( transP, radius );
		baseP = transP;
		// Vertical bob of ±24 units.
		hoverV.Set( 0, 48.0f / 2 );

		stateMethod = StateHover;
		step = Game.playFrame;
	}

	#region 浮遊中

	// 移動処理
	protected void StateHover() {
		step++;
		// sin(pi*step/256) has a 512-frame period. For example, step 128 gives the full +24 offset
		// and step 384 gives -24.
		float s = Mathf.Sin( Mathf.PI * step * ( 2.0f / 512 ) );
		// Position is recomputed from the anchor rather than accumulated, so the oscillation
		// cannot drift.
		transP = baseP + (Vector3)( hoverV * s );

		// Hit and damage checks run before the transform update, so they use this frame's computed
		// position.
		ProcessHitPlayer();
		ProcessDamage();
		transform.position = transP;
		CheckScreenOut();
	}

	#endregion

	#region 踏みつけられた

	// 踏みつけられた
	protected override void TransitStatePress( bool byRunner, Vector2 toPlayerV ) {
		if ( byRunner )
			Runner.This.SetPop();
		Game.score += 50;
		SoundManager.I.SoundPlay( (int)SoundManager.Se.PressEnemy, 0.8f );
		EffectFlash.Create( transP.x, transP.y, 48 );
		stateMethod = StateFall;
		step = 0;
		transP.z = -1;
		// Thrown one unit per frame away from the runner, then pulled down by gravity in
		// StateFall.
		transV = toPlayerV.normalized * -1f;
		animator.speed = 0;
	}

	// 落下処理
	protected void StateFall() {
		++step;
		transV.y += Game.GravityDelta( transV.y, 0.5f );
		transP += (Vector3)transV;
		transform.position = transP;
		transform.Rotate( new Vector3( 0, 0, 360 * Time.deltaTime ) );
		// Removed once it falls below y = -8; CheckScreenOut is not called in this state.
		if ( transP.y < -8 )
			Destroy( gameObject );
	}

	#endregion
}

#endregion

#region の弾バージョン

/// <summary>
/// Stationary shooter with 4 hit points. It waits until near the camera, then stays in one of three
/// firing patterns chosen at creation.
/// </summary>
public class InvadorBullet : Invador {
	public enum BulletType {
		Shot,	//通常狙い
		Ways,	//複数狙い
		Radiate	//放射状
	}
	BulletType	bullet;
	int			bulletFrame;
	const int	hp = 4;

	// 生成
	public static InvadorBullet Create( float x, float y, BulletType bullet ) {
		GameObject		obj = Instantiate( Resources.Load( "Prefab/InvadorBullet", typeof( GameObject ) ) ) as GameObject;
		InvadorBullet	inst = obj.GetComponent<InvadorBullet>();
		inst.Init( x, y, bullet );
		return inst;
	}

	// 初期化
	protected void Init( float x, float y, BulletType bt ) {
		animator = GetComponent<Animator>();
		transP.Set( x, y, transform.position.z );
		transform.position = transP;
		bullet = bt;
		atTarget = AttackManager.This.AppendAtTarget( transP, radius, hp );
		// Stays in StateWatch until within 96 units of the camera center, and the switch to a
		// firing state is permanent.
		stateMethod = StateWatch;
	}

	// 見張り中
	void StateWatch() {
		if ( ( transP.x - CameraUtil.mainP.x ) <= 96 ) {
			switch ( bullet ) {
				case BulletType.Shot:		stateMethod = StateShot;		break;
				case BulletType.Ways:		stateMethod = StateWays;		break;
				case BulletType.Radiate:	stateMethod = StateRadiate;		break;
			}
		}

		ProcessHitPlayer();
		ProcessDamage();
	}

	// 発弾中
	void StateShot() {
		// Fires when the countdown reaches zero or below, then reloads for 240 frames.
		if ( --step <= 0 ) {
			step = 240;
			Vector2 v = (Vector2)Runner.Position() - (Vector2)transP;
			// A runner closer than 32 units skips the shot, but the full reload still applies.
			if ( v.sqrMagnitude > ExMath.Sqr( 128 / 4.0f ) ) {
				v.Normalize();
				// Two bullets in the same aimed direction at speeds 1.2 and 1.5, so they spread
				// apart as they travel.
				Bullet.Create( new Vector2( transP.x, transP.y ), v * 1.2f, 1 );
				Bullet.Create( new Vector2( transP.x, transP.y ), v * 1.5f, 1 );
			}
		}
		ProcessHitPlayer();
		ProcessDamage();
		CheckScreenOut();
	}

	// 扇方位
	void StateWays() {
		if ( --step <= 0 ) {
			step = 240;
			Vector2 v = (Vector2)Runner.Position() - (Vector2)transP;
			if ( v.sqrMagnitude > ExMath.Sqr( 128 / 4.0f ) ) {
				float t = Mathf.Atan2( v.y, v.x );
				// Five bullets 35 degrees apart, centered on the runner's direction, covering ±70
				// degrees.
				for ( int i = -2; i <= 2; ++i ) {
					float s = t + i * Mathf.Deg2Rad * 35;
					v.Set( Mathf.Cos( s ), Mathf.Sin( s ) );
					Bullet.Create( new Vector2( transP.x, transP.y ), v * 1.2f, 1 );
				}
			}
		}
		ProcessHitPlayer();
		ProcessDamage();
		CheckScreenOut();
	}

	// 放射
	void StateRadiate() {
		++step;
		// Bursts on every 8th step below 120 within a 360-frame cycle. After a reset that is steps
		// 8, 16, ... 112: 14 bursts followed by a quiet spell.
		if ( step < 120 && ( step & 7 ) == 0 ) {
			// Runner distance only gates the burst. The aimed direction is overwritten, since the
			// ring covers every angle.
			Vector2 v = (Vector2)Runner.Position() - (Vector2)transP;
			if ( v.sqrMagnitude > ExMath.Sqr( 128 / 4.0f ) ) {
				// Alternate bursts rotate by half the 11.25-degree spacing, so rings interleave.
				// Step 8 has bit 8 set and gets 5.625 degrees; step 16 gets 0.
				float t = (step & 8) == 0 ? 0 : 5.625f * Mathf.Deg2Rad;
				// 32 bullets at 11.25 degrees apart make a full 360-degree ring.
				for ( int i = -16; i <= 15; ++i ) {
					float s = t + i * Mathf.Deg2Rad * 11.25f;
					v.Set( Mathf.Cos( s ), Mathf.Sin( s ) );
					// Each bullet spawns 8 units out from the center along its direction and moves
					// at speed 1.
					Bullet.Create( new Vector2( transP.x, transP.y ) + v * 8, v, 0.75f );
				}
			}
		}
		if ( step >= 360 )
			step = 0;
		ProcessHitPlayer();
		ProcessDamage();
		CheckScreenOut();
	}
}

#endregion

#region UFO

/// <summary>
/// Flies left in a straight line, optionally dropping bullets straight down at even distances.
/// </summary>
public class InvadorUfo : Invador {
	/// <summary>
	/// Frames between drops; 0 disables dropping.
	/// </summary>
	int		bulletFrame;

	// 生成
	public static InvadorUfo Create( float x, float y, bool bullet ) {
		GameObject	obj = Instantiate( Resources.Load( "Prefab/InvadorUfo", typeof( GameObject ) ) ) as GameObject;
		InvadorUfo	inst = obj.GetComponent<InvadorUfo>();
		inst.Init( x, y, bullet );
		return inst;
	}

	// 初期化
	protected void Init( float x, float y, bool bullet ) {
		animator = GetComponent<Animator>();
		transP.Set( x, y, transform.position.z );
		transform.position = transP;
		transV.x = -speedX;
		atTarget = AttackManager.This.AppendAtTarget( transP, radius );
		stateMethod = StateUfo;
		step = 0;
		// One drop per 32 units travelled: speedX 2 gives 16 frames. A speedX above 32 casts to 0,
		// which disables drops.
		bulletFrame = (int)( 32 / speedX );
		if ( bullet == false ) {
			// Non-shooting UFOs move at half speed.
			transV.x *= 0.5f;
			// step becomes 1 or more after its first increment, so it never equals 0 and nothing
			// is dropped.
			bulletFrame = 0;
		}
	}

	#region 中

	// 移動処理
	void StateUfo() {
		transP += (Vector3)transV;
		transform.position = transP;

		if ( ++step == bulletFrame ) {
			step = 0;
			Vector2	v = new Vector2( 0, -1.5f );
			// Released 8 units below the center, falling at 1.5 per frame.
			Bullet.Create( new Vector2( transP.x, transP.y - 8 ), v, 1 );
		}

		ProcessHitPlayer();
		ProcessDamage();
		CheckScreenOut();
	}

	#endregion
}

#endregion

#region マスク

/// <summary>
/// Helmet behaviour, including the kicked tumble, with its own prefab and an optional uniform
/// scale.
/// </summary>
public class Mask : Helmet {
	// 生成
	public static Mask Create( float x, float y, float scale = 1 ) {
		GameObject	obj = Instantiate( Resources.Load( "Prefab/Mask", typeof( GameObject ) ) ) as GameObject;
		obj.transform.localScale *= scale;
		Mask	inst = obj.GetComponent<Mask>();
		inst.Init( x, y );
		return inst;
	}
}

#endregion

#endregion
