/*
 * A flag spike that does nothing until SetFall. It then tumbles under gravity down to y 32,
 * flashes while aiming at the runner, and flies along that aim. In attack it damages the runner on
 * contact and is destroyed once off screen.
 */
using UnityEngine;

public class PoleFlagSpike : GameBehaviour {
	protected SpriteRenderer spRender;
	protected Vector3 transP;
	protected Vector2 transV;
	float r;
	float rv;
	void Awake()
	{
		spRender = GetComponent< SpriteRenderer >();
		stateMethod = StateNone;
	}
	public override void GameUpdate ()
	{
		stateMethod();
	}
	public void SetFall()
	{
		stateMethod = StateFall;
		step = 0;
		transP = transform.position;
		// rv drives the spin on all three axes in StateFall.
		rv = 10 + Rand.FS()*3;
		transV.Set( 0.6f, 0.25f );
	}
	void StateFall()
	{
		transV.y += Game.GravityDelta( transV.y, 0.4f );
		transP += (Vector3)transV;
		transform.position = transP;
		transform.Rotate( new Vector3(rv*0.5f, rv*-0.2f, rv) );
		// At y 32 (2*16) the spike stops falling, plays the drop sound and restarts step for the
		// attack.
		if( transP.y <= 2*16 ){
			stateMethod = StateAttack;
			step = 0;
			SoundManager.I.SoundPlay( SoundManager.ID.s19_Drop, 0.8f );
		}
	}
	void StateAttack()
	{
		step++;
		// Alternates yellow and white every 4 updates as a warning flash.
		spRender.color = ( (step & 0x04 ) == 0x00 ) ? new Color(1f,0.9f,0.2f) : new Color(1,1,1);
		// The aim at the runner is refreshed only during attack steps 1 to 5, then held. Movement
		// starts at step 12, so the flash comes before the launch.
		if( step < 6 ){
			transV = (Vector2)Runner.Position() - (Vector2)transP;
			transV *= ExMath.Normalizer(transV) * 7f;
			// The sprite's z rotation is set to the direction of transV.
			r = Mathf.Atan2( transV.y, transV.x );
			transform.rotation = Quaternion.Euler( 0, 0, r * Mathf.Rad2Deg );
		}
		if( step >= 12 ){
			transP += (Vector3)transV;
			transform.position = transP;
		}
		CheckHitRunner();
		CheckScreenOut();
	}
	protected void CheckHitRunner()
	{
		// The hit radius is the runner's radius plus 12, and SetDamage is called on every update
		// of overlap.
		if( ( (Vector2)Runner.Position() - (Vector2)transP ).sqrMagnitude < ExMath.Sqr( Runner.Radius() + 12 ) ){
			Runner.This.SetDamage();
		}
	}
	protected bool CheckScreenOut()
	{
		// Destroyed when below y -24 or more than 240 units horizontally from the camera.
		if( transP.y < -1.5f*16 || ExMath.Sqr( (CameraUtil.mainP.x - transP.x) ) > ExMath.Sqr( 15f*16 ) ){
			Destroy( gameObject );
			return true;
		}
		return false;
	}
}
