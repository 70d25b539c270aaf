/*
 * The shared frame logic for walking enemies. Init places the object, scales its radius and
 * registers an attack target, and GameUpdate calls whatever stateMethod is set. StateMove applies
 * gravity and speed, pushes out of map collisions, checks runner contact and damage, then syncs
 * position and facing and culls off-screen objects. A stomp, a hit on the runner, or zero hit
 * points all go through TransitStatePress, which removes the attack target and hands control to
 * StatePress, a 20-frame blink before destruction.
 */
using UnityEngine;

public abstract class EnemyWalkBase : GameBehaviour
{
	public const float pressYXco = 4.0f / 64.0f;

	protected float radius = 8.0f;
	protected float gravityCo = 0.5f;
	protected Animator animator;
	protected SpriteRenderer spRender;
	protected Vector3 transP;
	protected Vector2 transV;

	[SerializeField]
	protected float speedX = 0.25f;
	protected bool landing;
	protected AtTarget atTarget;

	protected void Init( float x, float y )
	{
		animator = GetComponent<Animator>();
		spRender = GetComponent<SpriteRenderer>();
		float scaleRatio = Mathf.Abs( transform.localScale.x );
		// Raising y by the radius growth keeps a scaled enemy's bottom where an unscaled one would
		// sit. For example, scale 2 raises y by 8 and gives a radius of 16.
		y += (scaleRatio - 1.0f) * radius;
		radius *= scaleRatio;

		transP.Set( x, y, transform.position.z );
		transform.position = transP;
		transV.Set( -speedX, 0.0f );

		atTarget = AttackManager.This.AppendAtTarget( transP, radius, 1 );
		stateMethod = StateMove;
	}

	void OnDestroy()
	{
		if( atTarget != null )
		{
			AttackManager.This.RemoveAtTarget( atTarget );
		}
	}

	public override void GameUpdate()
	{
		stateMethod();
	}

	protected void StateMove()
	{
		ProcessMove();
		ProcessRestrict();
		ProcessHitPlayer();
		ProcessDamage();

		transform.position = transP;
		Util.SetSX( transform, Mathf.Abs( transform.localScale.x ) * (transV.x < 0.0f ? 1.0f : -1.0f) );
		CheckScreenOut();
	}

	protected void ProcessMove()
	{
		transV.y += Game.GravityDelta( transV.y, gravityCo );
		// Only the sign of transV.x is kept, so a collision that reverses x turns the enemy around
		// at full speed.
		transV.x = transV.x < 0.0f ? -speedX : speedX;
		transP += (Vector3)transV;
	}

	protected void ProcessRestrict()
	{
		Vector2 pv; Vector2 movement; Vector2 normal;
		landing = false;
		// Two passes over every map let a push out of one contact be resolved against another.
		for( int i = 0; i < 2; i ++ )
		{
			foreach( Map map in Map.maps )
			{
				if( map && map.CollisionSphere( transP, radius, transV, out pv, out movement, out normal, 1.0f ) != Map.Chip.None )
				{
					transP += (Vector3)pv;
					movement.x *= 0.99f;
					movement.y *= 0.50f;
					transV += movement;
					// Landing is set if any pushout in either pass moved the enemy upward.
					landing |= movement.y > 0.0f;
				}
			}
		}
	}

	protected bool ProcessHitPlayer()
	{
		if( Runner.This )
		{
			Vector2 toRunner = (Vector2)Runner.Position() - (Vector2)transP;
			// Contact needs an overlap of more than 3 units.
			if( toRunner.sqrMagnitude <= ExMath.Sqr( Runner.Radius() + radius - 3.0f ) )
			{
				// A stomp needs the runner above at a rise of at least 1/16 of the horizontal gap.
				// For example, dx 32 needs dy of at least 2.
				if( toRunner.y >= Mathf.Abs( toRunner.x ) * pressYXco )
				{
					TransitStatePress( true, toRunner );
					AttackManager.This.RemoveAtTarget( atTarget );
					atTarget = null;
				}
				else if( Runner.This.SetDamage() )
				{
					TransitStatePress( false, toRunner );
					AttackManager.This.RemoveAtTarget( atTarget );
					atTarget = null;
				}
				// This returns true on any contact, even when SetDamage refused and nothing
				// changed.
				return true;
			}
		}
		return false;
	}

	protected bool ProcessDamage()
	{
		if( (atTarget != null) )
		{
			// Keeping the target at the current position each frame lets attacks hit where the
			// enemy is now.
			atTarget.position = transP;
			if( atTarget.hitPoint <= 0 )
			{
				TransitStatePress( false, Vector2.zero );
				AttackManager.This.RemoveAtTarget( atTarget );
				atTarget = null;
				return true;
			}
		}
		return false;
	}

	protected bool CheckScreenOut()
	{
		// The enemy is removed once it falls below -radius or gets more than 360 units
		// horizontally from the camera.
		if( transP.y < -radius || ExMath.Sqr( CameraUtil.mainP.x - transP.x ) > ExMath.Sqr( 360.0f ) )
		{
			Destroy( gameObject );
			return true;
		}

		return false;
	}

	protected void StateFreeze()
	{
	}

	protected virtual void TransitStatePress( bool byRunner, Vector2 toPlayerV )
	{
		if( byRunner )
		{
			Runner.This.SetPop();
		}
		Game.score += 50;

		SoundManager.I.SoundPlay( 4, 0.8f );
		stateMethod = StatePress;
		step = 0;
		// Dropping y by 0.75 of the radius keeps the flattened sprite on the ground while the
		// scale becomes 1.25 by 0.25.
		transP.y -= radius * 0.75f;
		Vector3 s = transform.localScale;
		transform.localScale = new Vector3( s.x * 1.25f, s.y * 0.25f, s.z );
	}

	protected void StatePress()
	{
		++step;
		// Bit 1 of step flips every 2 frames, so the renderer blinks on and off until step 20.
		gameObject.GetComponent<Renderer>().enabled = (step & 2) == 0;
		if( step >= 20 )
		{
			Destroy( gameObject );
		}
	}
}
