/*
 * A ghost parented to the camera that flies a chain of Hermite segments in camera-local space.
 * Each segment advances t by td per frame until t reaches 1. The next segment then starts from the
 * current position, chosen by the incremented step. After case 6, the default branch resets step
 * to 0, so the route repeats the default segment followed by cases 1 to 6. Runner contact and
 * damage run every frame with the refreshed world position.
 */
using UnityEngine;

public class GhostArima : Ghost
{
	Vector2 p0;
	Vector2 p1;
	Vector2 v0;
	Vector2 v1;
	float t;	//0f - 1f
	float td;
	Vector3 localP;

	public static GhostArima Create( float x, float y )
	{
		GameObject obj = Instantiate( Resources.Load( "Prefab/GhostArima", typeof( GameObject ) ) ) as GameObject;
		GhostArima enemy = obj.GetComponent<GhostArima>();
		enemy.Init( x, y );
		return enemy;
	}

	protected void Init( float x, float y )
	{
		animator = GetComponent<Animator>();
		transP.Set( x, y, transform.position.z );
		transform.position = transP;

		transform.parent = Camera.main.transform;
		localP = transform.localPosition;
		transP = transform.position;
		// The third argument is 12 here, where the other enemies pass 1.
		atTarget = AttackManager.This.AppendAtTarget( transP, radius, 12 );
		stateMethod = StateRound;
		step = 0;

		p0 = localP;
		p1 = new Vector2( 6.75f * 16.0f, 4.5f * 16.0f );
		v0 = new Vector2( -4.0f * 16.0f, 0.0f );
		v1 = new Vector2( 0.0f, 4.0f * 16.0f );
		t = 0.0f;
		// A td of 1/60 makes a segment last 60 frames; elsewhere 1/120 gives 120 frames and 1/80
		// gives 80.
		td = 1.0f / 60.0f;
	}

	void StateRound()
	{
		t += td;
		// t can pass 1 slightly. Because each new p0 is the position actually reached, the path
		// stays continuous.
		Vector2 p = ExMath.Hermite( p0, p1, v0, v1, t );
		localP.x = p.x;
		localP.y = p.y;
		transform.localPosition = localP;

		if( t >= 1.0f )
		{
			switch( ++step )
			{
			default:
				step = 0;

				p0 = localP;
				p1 = new Vector2( 5.25f * 16.0f, 4.0f * 16.0f );
				v0 = new Vector2( -4.0f * 16.0f, 0.0f );
				v1 = new Vector2( 0.0f, 4.0f * 16.0f );

				t = 0.0f;
				td = 1.0f / 120.0f;
				break;

			case 1:
				p0 = localP;
				p1 = new Vector2( 6.0f * 16.0f, 3.5f * 16.0f );
				v0 = new Vector2( -4.0f * 16.0f, 0.0f );
				v1 = new Vector2( 0.0f, -4.0f * 16.0f );

				t = 0.0f;
				td = 1.0f / 120.0f;
				break;

			case 2:
				p0 = localP;
				p1 = new Vector2( 3.0f * 16.0f, -2.5f * 16.0f );
				v0 = new Vector2( 0.0f, 0.0f );
				v1 = new Vector2( -8.0f * 16.0f, 0.0f );

				t = 0.0f;
				td = 1.0f / 60.0f;
				break;

			case 3:
				p0 = localP;
				p1 = new Vector2( -6.75f * 16.0f, 4.0f * 16.0f );
				v0 = new Vector2( -16.0f * 16.0f, 0.0f );
				v1 = new Vector2( 0.0f, 16.0f * 16.0f );

				t = 0.0f;
				td = 1.0f / 80.0f;
				break;

			case 4:
				p0 = localP;
				p1 = new Vector2( -6.75f * 16.0f, 4.0f * 16.0f );
				v0 = new Vector2( 4.0f * 16.0f, 0.0f );
				v1 = new Vector2( 0.0f, 4.0f * 16.0f );

				t = 0.0f;
				td = 1.0f / 120.0f;
				break;

			case 5:
				p0 = localP;
				p1 = new Vector2( -6.0f * 16.0f, -1.0f * 16.0f );
				v0 = new Vector2( 0.0f, 0.0f );
				v1 = new Vector2( 0.0f, 0.0f );

				t = 0.0f;
				td = 1.0f / 120.0f;
				break;

			case 6:
				p0 = localP;
				p1 = new Vector2( 6.0f * 16.0f, 4.0f * 16.0f );
				v0 = new Vector2( 0.0f, 0.0f );
				v1 = new Vector2( 0.0f, 24.0f * 16.0f );

				t = 0.0f;
				td = 1.0f / 120.0f;
				break;
			}
		}

		// The camera moves this object, so the world position is re-read before the contact
		// checks.
		transP = transform.position;

		ProcessHitPlayer();
		ProcessDamage();
	}
}
