/*
 * Spawns a plain walking enemy from its prefab, with all behaviour inherited from EnemyWalkBase.
 */
using UnityEngine;

public class Slyme : EnemyWalkBase {
	
	// 生成 //
	public static Slyme Create( float x, float y ) {
		GameObject prefab = Resources.Load("Prefab/Slyme", typeof(GameObject)) as GameObject;
		Slyme com = Instantiate(prefab).GetComponent<Slyme>();
		com.Init( x, y );
		return com;
	}
}
