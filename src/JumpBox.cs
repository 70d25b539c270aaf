using UnityEngine;

/// <summary>
/// Spring box: the runner falling onto its top is launched with a big jump.
/// </summary>
public class JumpBox : GameBehaviour {
	public static JumpBox Create( float x, float y ) {
		GameObject obj = Instantiate( Resources.Load( "Prefab/JumpBox", typeof(GameObject) ) ) as GameObject;
		JumpBox inst = obj.GetComponent< JumpBox >();
		inst.Init( x, y );
		return inst;
	}

	void Init( float x, float y ) {
		transform.position = new Vector3( x, y, transform.position.z );
	}

	public override void GameUpdate() {
		if ( Runner.This == null || Runner.This.IsDead() || Runner.This.transV.y >= 0 ) {
			return;
		}
		// The box is a 16-unit cell; the falling runner lands once his lowest point reaches its
		// top (8 above the centre) while his centre is still above the top. The fall is at most
		// 5 a frame, less than his radius, so he cannot pass through.
		Vector2 d = (Vector2)Runner.Position() - (Vector2)transform.position;
		float r = Runner.Radius();
		if ( d.y >= 8 && d.y <= 8 + r && Mathf.Abs( d.x ) < 8 + r * 0.5f ) {
			Runner.This.SetTransformP( Runner.Position().x, transform.position.y + 8 + r );
			Runner.This.SetLanding();
			Runner.This.SetBigJump();
		}
	}
}
