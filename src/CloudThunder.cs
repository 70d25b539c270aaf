/*
 * A cloud that spawns one Thunder at its own position the first time the runner comes within
 * runner radius plus 8 horizontally. The cloud then stays in StateSleep with its contact check
 * still active.
 */
using UnityEngine;

public class CloudThunder : CloudEnemy
{
	public static CloudThunder Create( float x, float y )
	{
		GameObject obj = Instantiate( Resources.Load( "Prefab/CloudThunder", typeof( GameObject ) ) ) as GameObject;
		CloudThunder enemy = obj.GetComponent<CloudThunder>();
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

		//ターゲッティング
		if( step == 0 && Runner.This && ExMath.Sqr( ((Vector2)Runner.Position() - (Vector2)transP).x ) <= ExMath.Sqr( Runner.Radius() + 8.0f ) )
		{
			// Setting step to 1 stops the condition above from ever firing again, so only one
			// Thunder is created.
			step = 1;
			animator.SetBool( "awake", true );
			Util.SetS( transform, baseScale * 1.25f );
			Thunder.Create( transP.x, transP.y );
			SoundManager.I.SoundPlay( 22, 1.0f );
		}

		ProceDetectPlayer();
		CheckScreenOut();
	}
}
