/*
 * A ghost built on Invador. Create sets hoverV to (24, 0) after Init and reduces step modulo 256.
 * When pressed, it scores 50, freezes its animation and enters StateFall instead of being
 * squashed.
 */
using UnityEngine;

public class Ghost : Invador
{
	public static Ghost Create( float x, float y )
	{
		Ghost enemy = (Instantiate( Resources.Load( "Prefab/Ghost", typeof( GameObject ) ) ) as GameObject).GetComponent<Ghost>();
		enemy.Init( x, y );
		enemy.hoverV = new Vector2( 1.5f * 16.0f, 0.0f );
		enemy.step = enemy.step % 256;
		return enemy;
	}

	protected override void TransitStatePress( bool byRunner, Vector2 toPlayerV )
	{
		if( byRunner )
		{
			Runner.This.SetPop();
		}
		Game.score += 50;

		SoundManager.I.SoundPlay( (int)SoundManager.Se.PressGhost, 0.8f );
		stateMethod = StateFall;
		step = 0;
		// The ghost moves away from the runner at speed 1. Damage passes Vector2.zero, whose
		// normalized value is zero, so a ghost killed that way gets no velocity.
		transV = toPlayerV.normalized * -1.0f;
		animator.speed = 0.0f;
	}
}
