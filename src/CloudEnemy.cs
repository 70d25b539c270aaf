/*
 * A stationary cloud enemy that other cloud types build on. Init places it and derives its radius
 * but does not call EnemyWalkBase.Init, so it registers no attack target. Update drives GameUpdate
 * every frame. While sleeping, it checks runner contact. Contact calls SetMiss(false) on the
 * runner, enlarges the cloud by 1.25 and switches to StateAwake, which blinks the awake animation
 * until the cloud leaves the screen.
 */
using UnityEngine;

public class CloudEnemy : EnemyWalkBase
{
	protected float baseScale;

	public static CloudEnemy Create( float x, float y )
	{
		GameObject obj = Instantiate( Resources.Load( "Prefab/CloudEnemy", typeof( GameObject ) ) ) as GameObject;
		CloudEnemy enemy = obj.GetComponent<CloudEnemy>();
		enemy.Init( x, y );
		return enemy;
	}

	protected void Init( float x, float y )
	{
		animator = GetComponent<Animator>();
		transP.Set( x, y, transform.position.z );
		transform.position = transP;

		// The radius is 16 times the X scale; for example, a scale of 1.5 gives 24.
		radius = 2.0f * 8.0f * transform.localScale.x;
		baseScale = transform.localScale.x;

		stateMethod = StateSleep;
	}

	public void Update()
	{
		GameUpdate();
	}

	protected void StateSleep()
	{
		if( GameBehaviour.pause ) return;

		ProceDetectPlayer();
		CheckScreenOut();
	}

	protected void StateAwake()
	{
		// Step counts frames, and bit 0x20 flips every 32 frames, so "awake" alternates between
		// true and false in 32-frame halves.
		animator.SetBool( "awake", ((++step) & 0x20) == 0 );	//32f: 0.53s

		CheckScreenOut();
	}

	protected bool ProceDetectPlayer()
	{
		if( Runner.This )
		{
			Vector2 dv = (Vector2)Runner.Position() - (Vector2)transP;
			// Subtracting 3.2 from the summed radii means the runner must overlap the cloud by 3.2
			// units before it counts as contact.
			if( dv.sqrMagnitude <= ExMath.Sqr( Runner.Radius() + radius - 1.6f * 16.0f / 8.0f ) )
			{
				dv = (Vector2)Runner.Position() - (Vector2)transP;
				Runner.This.SetMiss( false );
				stateMethod = StateAwake;

				animator.SetBool( "awake", true );
				Util.SetS( transform, baseScale * 1.25f );
				SoundManager.I.SoundPlay( 27, 1.0f );
				return true;
			}
		}
		return false;
	}
}
