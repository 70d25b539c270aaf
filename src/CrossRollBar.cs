/*
 * A spinning spawner with no movement of its own. Every frame it advances its angle and emits
 * divdir ShurikenBar shots evenly spaced around it. Each shot's lifetime comes from the bar
 * length, so it travels about shotRange before expiring. Only the screen-out check removes the
 * spawner.
 */
using UnityEngine;

public class CrossRollBar : EnemyWalkBase
{
	const float shotSpeed = 8.0f;

	float rollSpeed;
	float shotRange;
	int divdir;
	float angleZ;

	public static CrossRollBar Create( float x, float y, bool rollLeft, bool longBar, int divdir )
	{
		// Loading by the component type lets Instantiate return the CrossRollBar directly, without
		// a GetComponent call.
		CrossRollBar enemy = Instantiate( Resources.Load( "Prefab/CrossRollBar", typeof( CrossRollBar ) ) ) as CrossRollBar;
		enemy.Init( x, y, rollLeft, longBar, divdir );
		return enemy;
	}

	protected void Init( float x, float y, bool rollLeft, bool longBar, int ddir )
	{
		rollSpeed = (rollLeft ? -1.0f : 1.0f) * 1.0f;
		// A long bar is 96 units and a short bar is 64.
		shotRange = longBar ? (3.0f * 32.0f) : (2.0f * 32.0f);
		divdir = ddir;
		angleZ = 45.0f;

		animator = GetComponent<Animator>();
		spRender = GetComponent<SpriteRenderer>();
		transP = new Vector3( x, y, transform.position.z );
		transform.position = transP;

		stateMethod = StateRoll;
	}

	protected void StateRoll()
	{
		angleZ += rollSpeed;

		// For a long bar, 96 / 8 gives 12 frames of travel, and dividing by 60 gives 0.2.
		float barLifeTime = shotRange / shotSpeed / 60.0f;
		// The low four bits of playFrame cycle the scale from 0.6 to 1.0 every 16 frames.
		float barScale = (Game.playFrame & 0x0f) / 15.0f * 0.4f + 0.6f;
		float angleRad = angleZ * Mathf.Deg2Rad;
		float ddA = 360.0f / divdir * Mathf.Deg2Rad;

		for( int i = 0; i < divdir; i++ )
		{
			// Sine drives x and cosine drives y, so angle 0 points straight up and increasing
			// angles turn toward +x. With divdir 4, the shots are 90 degrees apart.
			Vector2 bv = new Vector2( Mathf.Sin( angleRad ), Mathf.Cos( angleRad ) );
			Util.SetS( ShurikenBar.Create( (Vector2)transP, bv * shotSpeed, barLifeTime ).transform, barScale );

			angleRad += ddA;
		}

		CheckScreenOut();
	}
}
