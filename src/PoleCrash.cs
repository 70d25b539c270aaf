/*
 * A pole that collapses when the runner reaches it. On the first trigger, StateStand destroys the
 * pole sprites, tells the flag spike to fall, scatters fragments up the pole and plays music 6.
 * Because step becomes nonzero, the trigger fires once, while CheckScreenOut still runs every
 * update.
 */
using UnityEngine;

public class PoleCrash : EnemyWalkBase {
	public GameObject pole;
	public GameObject poleHead;
	public GameObject poleFlagSpike;
	public static PoleCrash Create( float x, float y )
	{
		GameObject obj = Instantiate( Resources.Load( "Prefab/PoleCrash", typeof(GameObject ) )) as GameObject;
		PoleCrash inst = obj.GetComponent< PoleCrash >();
		inst.Init( x, y );
		return inst;
	}
	protected void Init( float x, float y )
	{
		transP.Set( x, y, transform.position.z );
		transform.position = transP;
		transV.Set( -speedX, 0f );
		stateMethod = StateStand;
	}
	void StateStand()
	{
		if( step == 0 ){
			Vector2 test = (Vector2)Runner.Position() - (Vector2)transP;
			// The runner must be within Radius horizontally and no more than 112 (7*16) above the
			// base; there is no lower bound on test.y.
			if( ExMath.Sqr( test.x ) <= ExMath.Sqr( Runner.Radius() ) && test.y <= 7*16 ){
				step++;
				Destroy( pole );
				pole = null;
				Destroy( poleHead );
				poleHead = null;
				poleFlagSpike.GetComponent<PoleFlagSpike>().SetFall();
				const int NUM = 32;
				// i runs from 0 to NUM inclusive, giving 33 fragments 3 units apart, starting 12
				// above the base.
				for( int i = 0; i <= NUM; i++ ){
					PoleFragment.Create( transP.x, transP.y + 3*4 + i*3 );
				}
				SoundManager.I.MusicPlay( 6, false, 0.7f );
			}
		}
		CheckScreenOut();
	}
}
