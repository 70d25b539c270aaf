/*
 * A walking enemy with full gravity whose horizontal speed starts at 1/12 per frame and climbs
 * every frame toward a cap of 3 per frame.
 */
using UnityEngine;

public class CloneTee : EnemyWalkBase
{
	public static CloneTee Create( float x, float y )
	{
		GameObject obj = Instantiate( Resources.Load( "Prefab/CloneTee", typeof( GameObject ) ) ) as GameObject;
		CloneTee enemy = obj.GetComponent<CloneTee>();
		enemy.Init( x, y );
		return enemy;
	}

	protected void Init( float x, float y )
	{
		// These must be set before base.Init, because base.Init uses speedX for the starting
		// velocity.
		gravityCo = 1.0f;
		speedX = 10.0f / 120.0f;

		base.Init( x, y );
		stateMethod = StateAccelRun;
	}

	protected void StateAccelRun()
	{
		// The step is the smaller of the gap to the cap and 1/12. From 1/12, the speed reaches
		// exactly 3 after 35 frames.
		speedX += ExMath.ClampMax( 180.0f / 60.0f - speedX, 10.0f / 120.0f );

		StateMove();
		Util.SetSX( transform, -transform.localScale.x );
		animator.SetBool( "landing", landing );
		animator.speed = 3.0f;
	}
}
