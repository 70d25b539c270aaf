/*
 * A cloud that sleeps until the runner passes beneath it, then falls straight down at a constant
 * speed. The trigger needs horizontal overlap of the two radii and the runner more than 32 units
 * below. Contact detection from CloudEnemy keeps running in both states and can switch the cloud
 * to StateAwake mid-fall.
 */
using UnityEngine;

public class CloudDrop : CloudEnemy
{
	public static CloudDrop Create( float x, float y )
	{
		GameObject obj = Instantiate( Resources.Load( "Prefab/CloudDrop", typeof( GameObject ) ) ) as GameObject;
		CloudDrop enemy = obj.GetComponent<CloudDrop>();
		enemy.Init( x, y );
		return enemy;
	}

	protected void Init( float x, float y )
	{
		base.Init( x, y );
		stateMethod = StateSleep;
	}

	protected void StateSleep()
	{
		if( GameBehaviour.pause ) return;

		if( Runner.This )
		{
			Vector2 dv = (Vector2)Runner.Position() - (Vector2)transP;
			// Only the horizontal gap is compared with the summed radii. dv.y < -32 requires the
			// runner to be well below the cloud.
			if( ExMath.Sqr( dv.x ) <= ExMath.Sqr( Runner.Radius() + radius ) && dv.y < -2.0f * 16.0f )
			{
				stateMethod = StateDrop;
				transV.y = -4.0f;

				animator.SetBool( "awake", true );
				Util.SetS( transform, baseScale * 1.25f );
				SoundManager.I.SoundPlay( 27, 1.0f );
			}
		}

		ProceDetectPlayer();
		CheckScreenOut();
	}

	protected void StateDrop()
	{
		if( GameBehaviour.pause ) return;

		// No gravity is applied here, so the fall stays at 4 units per frame.
		transP += (Vector3)transV;
		transform.position = transP;

		ProceDetectPlayer();
		CheckScreenOut();
	}
}
