/*
 * Debris from a collapsing pole. Init gives it a random velocity, spin and y scale. Each update
 * applies gravity 0.4 and lets it bounce on the floor at y 32.
 */
using UnityEngine;

public class
PoleFragment : GameBehaviour {
	Vector3 transP;
	Vector2 transV;
	float rv;
	public static PoleFragment Create( float x, float y )
	{
		GameObject obj = Instantiate( Resources.Load( "Prefab/PoleFragment", typeof(GameObject ) ) ) as GameObject;
		PoleFragment inst = obj.GetComponent< PoleFragment >();
		inst.Init( x, y );
		return inst;
	}
	void Init( float x, float y )
	{
		transP = new Vector3( x, y, transform.position.z );
		transform.position = transP;
		transV = new Vector2( Rand.FS()*6f + 2f, Rand.FS()*6f + 2f );
		rv = Rand.FS() * 40f;
		Util.SetSY( transform, 3f + Rand.FU() * 9f );
	}
	public override void GameUpdate ()
	{
		transV.y -= 0.4f;
		transP += (Vector3)transV;
		transform.position = transP;
		transform.Rotate( new Vector3( 0, 0, rv) );
		// Hitting the floor clamps y to 32, reverses and halves the vertical speed, and picks a
		// new spin. The third bounce destroys the fragment.
		if( transP.y < 2*16 ){
			transP.y = 2*16;
			transV.y *= -0.5f;
			rv = Rand.FS() * 20f;
			if( ++step >= 3 ){
				Destroy( gameObject );
			}
		}
	}
}
