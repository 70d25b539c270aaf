/*
 * A ghost that leaps up from y = 0 on a parabola timed to peak at the given point. If feint is
 * set, it pauses at the peak for a closed Hermite loop before falling. Init derives the launch
 * velocity, StateJump applies gravity of 1/15 per frame, and StateFeint resumes the jump using the
 * loop's last displacement as velocity.
 */
using UnityEngine;

public class GhostPuku : Ghost
{
	bool feint;
	Vector2 p0;
	Vector2 p1;
	Vector2 v0;
	Vector2 v1;
	float t;	//0f - 1f

	public static GhostPuku Create( float x, float y, bool feint )
	{
		GameObject obj = Instantiate( Resources.Load( "Prefab/GhostPuku", typeof( GameObject ) ) ) as GameObject;
		GhostPuku enemy = obj.GetComponent<GhostPuku>();
		enemy.Init( x, y, feint );
		return enemy;
	}

	protected void Init( float x, float y, bool f )
	{
		animator = GetComponent<Animator>();

		float gravity = 4.0f / 60.0f;
		// From y = g·t²/2, the rise takes sqrt(2y/g) frames. For y = 64, that is about 43.8
		// frames, giving a launch speed of about 2.92.
		float frame = Mathf.Sqrt( y / (gravity * 0.5f) );
		float[] vxs = { -16.0f, -8.0f, 8.0f, 16.0f, 24.0f, 32.0f };
		// Position selects the horizontal speed: x + y = 64 gives 4·5 + 1 = 21, and 21 % 6 = 3, so
		// the speed is 16/16 = 1 per frame.
		int ix = (int)((x + y) * 0.0625f) * 5 + 1;
		transV.Set( vxs[ix % vxs.Length] / 16.0f, gravity * frame );

		//y = 0
		transP.Set( x - transV.x * frame, 0.0f, transform.position.z );
		transform.position = transP;
		if( transV.x >= 0.0f )
		{
			Util.SetSY( transform, -transform.localScale.y );
		}

		feint = f;
		atTarget = AttackManager.This.AppendAtTarget( transP, radius, 1 );
		stateMethod = StateJump;
		step = 0;
	}

	void StateJump()
	{
		transV.y -= 4.0f / 60.0f;
		transP += (Vector3)transV;
		transform.position = transP;

		if( transV.y <= 0.0f && feint )
		{
			stateMethod = StateFeint;
			feint = false;
			p0 = transP;
			// With p0 equal to p1, the curve is a loop that returns to the peak point.
			p1 = transP;
			v0.x = transV.x < 0.0f ? -4.0f * 16.0f : 4.0f * 16.0f;
			v1 = new Vector2( v0.x * 0.2f, Mathf.Abs( v0.x ) * 1.0f );
		}

		ProcessHitPlayer();
		ProcessDamage();
		if( transV.y < 0.0f )
		{
			CheckScreenOut();
		}
	}

	void StateFeint()
	{
		// The step is 1/45, so the loop lasts 45 frames.
		t += 16.0f / 60.0f / 12.0f;
		Vector2 p = ExMath.Hermite( p0, p1, v0, v1, t );
		if( t >= 1.0f )
		{
			stateMethod = StateJump;
			// Using the last frame's displacement as velocity carries the curve's motion smoothly
			// into the fall.
			transV = p - (Vector2)transP;
		}
		transP.x = p.x; transP.y = p.y;
		transform.position = transP;

		ProcessHitPlayer();
		ProcessDamage();
	}
}
