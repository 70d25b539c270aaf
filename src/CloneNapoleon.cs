/*
 * An enemy that walks, reacts to the runner's horizontal distance, and then makes one boosted
 * jump. Init sets the jump values and starts StateRun, which moves through steps as the gap
 * closes: 96 units starts the walk, 64 reverses direction, and 48 triggers StateJump. StateJump
 * adds upward push while rising and returns to StateRun at step 3 on landing. Step 3 makes no
 * further transitions, so the enemy never jumps again.
 */
using UnityEngine;

public class CloneNapoleon : EnemyWalkBase
{
	const float jumpRange = 64.0f;

	float jumpPower;
	float liftPower;

	public static CloneNapoleon Create( float x, float y )
	{
		GameObject obj = Instantiate( Resources.Load( "Prefab/CloneNapoleon", typeof( GameObject ) ) ) as GameObject;
		CloneNapoleon enemy = obj.GetComponent<CloneNapoleon>();
		enemy.Init( x, y );
		return enemy;
	}

	protected void Init( float x, float y )
	{
		base.Init( x, y );
		jumpPower = 3.75f;
		liftPower = 3.0f / 16.0f;
		gravityCo = 0.682f;

		stateMethod = StateRun;
	}

	protected void StateRun()
	{
		float dx = Runner.Position().x - transP.x;

		switch( step )
		{
		default:	break;

		case 0:
			// Comparing squares tests |dx| <= 96 without a square root or a sign check.
			if( ExMath.Sqr( dx ) <= ExMath.Sqr( 96.0f ) )
			{
				step ++;
				transV.x = speedX;
				SoundManager.I.SoundPlay( 12, 0.8f );
			}
			break;

		case 1:
			if( ExMath.Sqr( dx ) <= ExMath.Sqr( jumpRange ) )
			{
				step ++;
				transV.x = -speedX;
			}
			break;

		case 2:
			if( ExMath.Sqr( dx ) <= ExMath.Sqr( 48.0f ) )
			{
				stateMethod = StateJump;
				step = 0;
				transV.y = jumpPower;
				SoundManager.I.SoundPlay( 25, 0.8f );
			}
			break;

		case 3:
			break;
		}

		StateMove();
		// StateMove sets the X scale from the direction of travel; negating it afterwards makes
		// this sprite face the opposite way from the base convention.
		Util.SetSX( transform, -transform.localScale.x );
		animator.SetBool( "landing", landing );
		animator.speed = 3.0f;
	}

	protected void StateJump()
	{
		// While rising, the 3/16 push is added on top of StateMove's gravity, which stretches the
		// ascent. For example, the first frame goes from 3.75 to 3.9375 before gravity applies.
		if( transV.y > 0.0f ) transV.y += liftPower;

		StateMove();
		if( transV.y <= 0.0f && landing )
		{
			stateMethod = StateRun;
			step = 3;
		}

		Util.SetSX( transform, -transform.localScale.x );
		animator.SetBool( "landing", landing );
	}
}
