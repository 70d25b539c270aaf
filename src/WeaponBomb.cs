/*
 * A thrown bomb that falls under gravity and explodes when it enters a map cell with a solid chip
 * or when its hit test reports a hit. The explosion strikes a wide area, clears blocks in its cell
 * and the cell above, spawns effects and removes itself; a bomb falling below the bottom is just
 * removed. The static count rises in Create and falls in OnDestroy, which caps live bombs at two.
 */
using UnityEngine;
public class WeaponBomb : GameBehaviour
{
	private Vector3 transP;
	private Vector2 transV;
	private float radius;
	private int ix;
	private int iy;
	private static int count = 0;
	private static int limit = 2;
	public static WeaponBomb Create (float x, float y, Vector2 v)
	{
		// Returns null at the cap, so callers must check the result.
		if (count >= limit) {
			return null;
		}
		count++;
		WeaponBomb ret = ((GameObject)Instantiate (Resources.Load ("Prefab/WeaponBomb", typeof(GameObject)))).GetComponent<WeaponBomb> ();
		ret.Init (x, y, v);
		return ret;
	}
	private 
	void Init (float x, float y, Vector2 v)
	{
		transP.Set (x, y, transform.position.z);
		transV = v;
		transform.position = transP;
		this.radius = 6f * transform.localScale.x;
		SoundManager.I.SoundPlay (24, 0.6f);
	}
	private 
	void OnDestroy ()
	{
		count--;
	}
	void Start ()
	{
	}
	public override void GameUpdate ()
	{
		transV.y -= 0.2f;
		transP += (Vector3)transV;
		int x;
		int y;
		Map.maps [0].IndexByPosition (out x, out y, transP);
		// Map collision is tested only when the cell changes, with the cell index taken from the
		// first map's grid.
		if (ix != x || iy != y) {
			ix = x;
			iy = y;
			for( int mi = 0; mi < Map.maps.Count; mi++ ) {
				Map l = Map.maps [mi];
				if (l.Collision (transP) != Map.Chip.None) {
					Explosion ();
					return;
				}
			}
		}
		transform.position = transP;
		if (AttackManager.This.Attack (transP, this.radius, 4, delegate(Vector2 p) {})) {
			Explosion ();
		} else {
			// Removed once it lies wholly below y 0.
			if (transP.y < -this.radius) {
				Destroy (gameObject);
			}
		}
	}
	private 
	void Explosion ()
	{
		AttackManager.This.Attack (transP, 56f, 12, delegate(Vector2 p) {});
		// Cell origins in world units at 16 per cell: pA is the bomb's cell and pB the one above
		// it.
		Vector2 pA = new Vector2 (ix * 16f, iy * 16f);
		Vector2 pB = new Vector2 (ix * 16f, (iy + 1) * 16f);
		for( int mi = 0; mi < Map.maps.Count; mi++ ) {
			Map l = Map.maps [mi];
			l.DestroyBlocks(pA, 1f, delegate(Map.Chip chip) {
				// The narrow pass spares empty cells and every chip from ExBox0Coin onward in enum
				// order.
				if (chip == Map.Chip.None || chip >= Map.Chip.ExBox0Coin) {
					return false;
				}
				return true;
			}, 4);
			// The wider pass above spares floor and box chips and breaks everything else.
			l.DestroyBlocks(pB, 12f, delegate(Map.Chip chip) {
				switch (chip) {
				case Map.Chip.Floor:
				case Map.Chip.ExBox:
				case Map.Chip.XXExBoxHop:
				case Map.Chip.XXExBox0Coin:
				case Map.Chip.XXExBox1Banana:
				case Map.Chip.XXExBox2Berry:
				case Map.Chip.XXExBox3:
				case Map.Chip.XXExBox4:
				case Map.Chip.XXExBox5:
				case Map.Chip.XXExBox6:
				case Map.Chip.XXExBox7:
					return false;
				default:
					return true;
				}
			}, 4);
		}
		EffectFlash.Create (transP.x, transP.y, 112f);
		EffectBomb.Create (transP.x, transP.y, 84f, 1f, 4);
		for (int i = 0; i < 6; i++) {
			EffectBlock.Create (transP.x, transP.y);
		}
		SoundManager.I.SoundPlay (21, 0.65f);
		Destroy (gameObject);
	}
}
