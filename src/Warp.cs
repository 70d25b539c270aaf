/*
 * A warp point. Create loads WarpA or WarpB by typeAB (0 or 1), and Init places it and turns it
 * toward target. Each update, a touching runner is warped there and the sprite pops to scale 2 and
 * eases back. The warp is destroyed once the camera is 240 past it.
 */
using UnityEngine;

public class Warp : GameBehaviour {
	protected const float hitRadius = 2f;
	protected SpriteRenderer spRender;
	protected Vector2 target;
	protected int typeAB;
	protected int effect;
	public static Warp Create( Vector2 p, Vector2 target, int typeAB )
	{
		GameObject obj = Instantiate( Resources.Load( new string[]{"Prefab/Object/WarpA", "Prefab/Object/WarpB"}[typeAB], typeof(GameObject ) )) as GameObject;
		Warp inst = obj.GetComponent< Warp >();
		inst.Init( p, target, typeAB );
		return inst;
	}
	protected void Init( Vector2 p, Vector2 target, int typeAB )
	{
		spRender = GetComponent< SpriteRenderer >();
		transform.position = new Vector3( p.x, p.y, transform.position.z );
		stateMethod = StateStay;
		this.target = target;
		this.typeAB = typeAB;
		// A target.x of 0 skips the rotation. Otherwise subtracting PI/2 turns the sprite's up
		// axis toward target.
		if( target.x != 0f ){
			Vector2 v = target - p;
			float r = Mathf.Atan2( v.y, v.x );
			transform.rotation = Quaternion.Euler( 0, 0, (r - Mathf.PI/2) * Mathf.Rad2Deg );
		}
	}
	public override void GameUpdate ()
	{
		stateMethod();
	}
	protected void StateStay()
	{
		if( Runner.This == null ){
			return;
		}
		if( ((Vector2)Runner.Position() - (Vector2)transform.position).sqrMagnitude <= ExMath.Sqr( Runner.Radius() + hitRadius ) ){
			// The warp is skipped while touchLeft exists and its Touch() returns true.
			if( Runner.This.touchLeft == null || !Runner.This.touchLeft.Touch() ){
				Runner.This.SetWarp( target );
				Util.SetS( transform, 2.0f );
			}
		}

		// Hide.
		{
			float s = transform.localScale.x;
			// Scale covers 1/8 of the gap back to 1 each update: 2, then 1.875, then about 1.766.
			Util.SetS( transform, s + (1f - s)*0.125f );
			if( CameraUtil.mainP.x >= transform.position.x + 15f*16 ){
				Destroy( gameObject );
			}
		}
	}
}
