/*
 * A pole enemy that stands in a map chip until triggered, then erases that chip, shows its legs
 * and runs. The plain variant wakes in StateSleep when the runner comes near. The rolling variant
 * in StatePoleRoll tilts toward a nearby runner and bolts after the runner has passed and turns
 * back. StateRun eases to the running speed, stays ahead of the runner and levels the pole.
 */
using UnityEngine;

public class PoleRunaway : EnemyWalkBase {
	public GameObject cube;
	public GameObject legs;
	public GameObject poleNode;
	Map map;
	int chipX;
	int chipY;
	bool roll;
	float poleAngle;
	public static PoleRunaway Create( Map map, float x, float y, bool poleRoll )
	{
		GameObject obj = Instantiate( Resources.Load( "Prefab/PoleRunaway", typeof(GameObject ) ) ) as GameObject;
		PoleRunaway inst = obj.GetComponent< PoleRunaway >();
		inst.Init( map, x, y, poleRoll );
		return inst;
	}
	protected void Init( Map m, float x, float y, bool poleRoll )
	{
		animator = legs.GetComponent< Animator >();
		spRender = legs.GetComponent< SpriteRenderer >();
		transP.Set( x, y, transform.position.z );
		transform.position = transP;
		transV.Set( -speedX, 0f );
		map = m;
		// The chip cell is stored so the chip can be erased when the pole starts running.
		map.IndexByPosition( out chipX, out chipY, transP );
		roll = poleRoll;
		animator.SetBool( "landing", true );
		if( roll == false ){
			stateMethod = StateSleep;
		} else {
			stateMethod = StatePoleRoll;
		}
		// The legs stay hidden until running starts.
		spRender.enabled = false;
	}
	void StateSleep()
	{
		// Wakes when the runner's right edge comes within 24 (1.5*16) of the pole's x.
		if( Runner.Position().x + Runner.Radius() + 1.5f*16 >= transP.x ){
			stateMethod = StateRun;
			map.EraseChip( chipX, chipY );
			spRender.enabled = true;
			// StateRun is called right away so movement begins on the wake-up update.
			StateRun();
		}
	}
	void StateRun()
	{
		float targetVX = legs.transform.localScale.x > 0 ? 1.75f : -1.75f;
		// Velocity covers 1/8 of the gap to ±1.75 each update; from 0 that gives 0.21875 after one
		// update.
		transV.x += ( targetVX - transV.x ) * 0.125f;
		transV.y += Game.GravityDelta( transV.y, gravityCo );
		transP += (Vector3)transV;
		ProcessRestrict();
		if( legs.transform.localScale.x > 0 ){
			// The pole is held at least Radius + 16 past the runner in its running direction, so
			// the runner cannot get ahead of it.
			transP.x = ExMath.ClampMin( transP.x, Runner.Position().x + Runner.Radius() + 1*16 );
		} else {
			transP.x = ExMath.ClampMax( transP.x, Runner.Position().x - Runner.Radius() - 1*16 );
		}
		// step caps at 5 and lifts only the drawn position by up to 5 units; transP is unchanged.
		if( step < 5 ){
			step++;
		}
		transform.position = new Vector3( transP.x, transP.y + step, transP.z );
		animator.speed = 3.0f;
		// The tilt decays 1/8 per update toward upright.
		poleAngle += ExMath.DeltaRadian( 0 - poleAngle ) * 0.125f;
		poleNode.transform.rotation = Quaternion.Euler( 0, 0, poleAngle * Mathf.Rad2Deg );
		CheckScreenOut();
	}
	void StatePoleRoll()
	{
		Vector2 vec = (Vector2)Runner.Position() - (Vector2)transP;
		// The pole only tracks the runner within 64 units horizontally; otherwise it eases back
		// upright at 1/16 per update.
		if( ExMath.Sqr( vec.x ) <= ExMath.Sqr( 4*16 ) ){
			// Adding PI/2 makes angle 0 mean the runner is straight above, and the tilt turns at
			// most PI/32 per update.
			float rad = Mathf.Atan2( vec.y, vec.x ) + Mathf.PI/2;
			float rv = Mathf.PI/32;
			rad = ExMath.DeltaRadian( rad - poleAngle );
			poleAngle += Mathf.Clamp( rad, -rv, rv );
			poleAngle = ExMath.DeltaRadian( poleAngle );
			poleNode.transform.rotation = Quaternion.Euler( 0, 0, poleAngle * Mathf.Rad2Deg );
			// The pole bolts once the runner is at least Radius + 16 to its right and moving left;
			// the legs are flipped to face away.
			if( vec.x - Runner.Radius() >= 1*16 && Runner.This.transV.x < 0f ){
				stateMethod = StateRun;
				map.EraseChip( chipX, chipY );
				Util.SetSX( legs.transform, -legs.transform.localScale.x );
				spRender.enabled = true;
				return;
			}
		}else{
			poleAngle += ExMath.DeltaRadian( 0 - poleAngle ) * 0.0625f;
			poleNode.transform.rotation = Quaternion.Euler( 0, 0, poleAngle * Mathf.Rad2Deg );
		}
	}
}
