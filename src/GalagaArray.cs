/*
 * A chain of ships parented to the camera that fly scripted waypoints in camera-local space.
 * Create(count) makes one ship, and on its tenth frame that ship creates the next with count - 1,
 * so count ships follow each other ten frames apart. Each ship turns toward targetP at a capped
 * rate and moves to the next waypoint after it has closed in and starts pulling away. It holds 120
 * frames at its formation slot and destroys itself at waypoint 9.
 */
using UnityEngine;

public class GalagaArray : Ship
{
	int arrayIndex;
	int arrayFrame;
	Vector3 localP;
	Vector2 targetP;
	float speed;
	float angle;
	float angleDelta;
	bool close;
	int wait;

	public static GalagaArray Create( int count )
	{
		GameObject obj = Instantiate( Resources.Load( "Prefab/GalagaArray", typeof( GameObject ) ) ) as GameObject;
		GalagaArray enemy = obj.GetComponent<GalagaArray>();
		enemy.Init( count );
		return enemy;
	}

	protected void Init( int count )
	{
		animator = GetComponent<Animator>();

		// The ship with arrayIndex 0 spawns no follower. The index also sets the formation slot:
		// index 0 goes to x 88, and index 2 goes to x 40.
		arrayIndex = count - 1;

		transform.parent = Camera.main.transform;
		atTarget = AttackManager.This.AppendAtTarget( transP, radius, 1 );
		stateMethod = StateHoming;
		step = 0;
		SetTarget( step );

		// The ship starts 16 units right of waypoint 0, heading down.
		localP.x = targetP.x + 16.0f;
		localP.y = targetP.y;
		localP.z = transform.localPosition.z;
		transform.localPosition = localP;
		transP = transform.position;

		speed = 3.0f;
		angle = -Mathf.PI * 0.5f;
		angleDelta = Mathf.PI / 32.0f;
	}

	void StateHoming()
	{
		// arrayFrame only equals 10 once, so each ship spawns at most one follower.
		if( ++ arrayFrame == 10 && arrayIndex > 0 )
		{
			GalagaArray.Create( arrayIndex );
		}

		if( wait == 0 )
		{
			Vector2 toTarget = (targetP - (Vector2)localP);
			float atan = Mathf.Atan2( toTarget.y, toTarget.x );
			// The wrapped heading difference is clamped to π/32 per frame, so at speed 3 the ship
			// flies arcs rather than sharp turns.
			angle += Mathf.Clamp( ExMath.DeltaRadian( atan - angle ), -angleDelta, angleDelta );
			angle = ExMath.DeltaRadian( angle );
			transV.x = Mathf.Cos( angle ) * speed;
			transV.y = Mathf.Sin( angle ) * speed;
			localP += (Vector3)transV;

			// close latches once the distance shrinks. A later frame where the distance grows
			// means the ship has passed its nearest point, which advances the waypoint.
			float dodBefore = toTarget.sqrMagnitude;
			float dodDuring = (targetP - (Vector2)localP).sqrMagnitude;
			if( !close )
			{
				close = (dodDuring < dodBefore);
			}
			else if( dodDuring > dodBefore )
			{
				SetTarget( ++step );
			}
		}
		else
		{
			// While waiting, the heading turns toward π/2 and the position eases 1/32 of the
			// remaining gap each frame. When the wait reaches 0, step 6 starts the exit.
			float goalAngle = Mathf.PI * 0.5f;
			angle += Mathf.Clamp( ExMath.DeltaRadian( goalAngle - angle ), -angleDelta, angleDelta );
			angle = ExMath.DeltaRadian( angle );
			localP.x += (targetP.x - localP.x) * 0.5f / 16.0f;
			localP.y += (targetP.y - localP.y) * 0.5f / 16.0f;
			if( --wait == 0)
			{
				SetTarget( ++step );
			}
		}

		transform.localPosition = localP;
		transP = transform.position;
		// The sprite is rotated by the heading plus 180 degrees.
		transform.rotation = Quaternion.Euler( 0.0f, 0.0f, (angle + Mathf.PI) * Mathf.Rad2Deg );

		ProcessHitPlayer();
		ProcessDamage();
	}

	void SetTarget( int tid )
	{
		close = false;
		switch( tid )
		{
		default:
			break;

		case 0:	//見えてないスタート位置へ補正
			targetP.Set( 8.25f * 16.0f, -16.0f );
			angle = -Mathf.PI * 0.5f;
			break;

		case 1:	//1段
			targetP.Set( 24.0f, 0.0f );
			SoundManager.I.SoundPlay( 2, 0.5f );
			break;

		case 2:
			targetP.Set( 24.0f, 8.0f );
			break;

		case 3:
			targetP.Set( 25.0f, 0.0f );
			break;

		case 4:	//旋廻開始
			// Steps 4 and 5 share a slot, so the ship passes it once and then holds there for the
			// wait.
			targetP.Set( (5.5f - arrayIndex * 1.5f) * 16.0f, 3.5f * 16.0f );
			break;

		case 5:	//旋廻中
			targetP.Set( (5.5f - arrayIndex * 1.5f) * 16.0f, 3.5f * 16.0f );
			wait = 120;	//2s
			break;

		case 6:	//退場へ
			targetP.Set( 6.75f * 16.0f, -2.5f * 16.0f );
			SoundManager.I.SoundPlay( 2, 0.5f );
			break;

		case 7:	//退場
			targetP.Set( 2.25f * 16.0f, -1.5f * 16.0f );
			break;

		case 8:	//退場
			targetP.Set( -8.25f * 16.0f, -2.0f * 16.0f + arrayIndex * 1.5f * 16.0f );
			break;

		case 9:	//削除
			Destroy( gameObject );
			break;
		}
	}
}
