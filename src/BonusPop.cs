/*
 * Spawns a floating score popup. Create loads the prefab chosen by the enum, and Init places it
 * and adds the matching bonus to Game.score. GameUpdate then drifts it upward until it destroys
 * itself.
 */
using UnityEngine;

public class BonusPop : GameBehaviour {
	/// <summary>
	/// Indexed by (int)Type, in parallel with prefabName, so both arrays and the enum must keep the
	/// same order; p50 adds 50.
	/// </summary>
	int[] bonus = new int[]{
		10,
		20,
		30,
		50,
		100,
	};
	static string[] prefabName = new string[]{
		"BonusPop10",
		"BonusPop20",
		"BonusPop30",
		"BonusPop50",
		"BonusPop100",
	};
	public enum Type {
		p10,
		p20,
		p30,
		p50,
		p100,
	}
	public static BonusPop Create( float x, float y, Type type )
	{
		GameObject obj = Instantiate( Resources.Load( "Prefab/BonusPop/" + prefabName[ (int)type ], typeof(GameObject ) ) ) as GameObject;
		BonusPop inst = obj.GetComponent< BonusPop >();
		inst.Init( x, y, type );
		return inst;
	}
	void Init( float x, float y, Type type )
	{
		transform.position = new Vector3( x, y, transform.position.z );
		Game.score += bonus[ (int)type ];
	}
	public override void GameUpdate ()
	{
		// The popup lives for 60 updates and calls Util.AddPY with 0.5 on each of the first 59.
		if( ++step >= 60 ){
			Destroy( gameObject );
		} else {
			Util.AddPY( transform, 0.5f );
		}
	}
}
