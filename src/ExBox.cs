/*
 * A block at map coordinates that, on its first knock, jumps up 10 units, plays a sound and spawns
 * its item above itself, then eases back to its resting height each update. The item is either
 * given or picked from a short list by position and a per-game key.
 */
using UnityEngine;
public class ExBox : Block
{
	private static Item.Type[] itemBoxList = new Item.Type[] {
		Item.Type.Coin,
		Item.Type.Banana,
		Item.Type.Berry,
		Item.Type.Coin
	};
	protected Animator animator;
	protected bool knock;
	protected Item.Type item;
	protected Vector2 baseP;
	protected Vector3 transP;
	public static ExBox Create (float x, float y, Item.Type type = Item.Type.Total)
	{
		GameObject go;
		if (MapEnv.This != null) {
			go = GameObject.Instantiate (MapEnv.This.prefabExBox);
		} else {
			go = (GameObject)GameObject.Instantiate (Resources.Load ("Prefab/Chip/ExBox", typeof(GameObject)));
		}
		ExBox ret = go.GetComponent<ExBox> ();
		ret.Init (x, y, type);
		return ret;
	}
	protected void Init (float x, float y, Item.Type type)
	{
		this.animator = GetComponent<Animator> ();
		if (type == Item.Type.Total) {
			// With no type given and x+y = 40: 40*0.0625 = 2.5 truncates to 2, col = 11, index (11
			// + key) % 4.
			int col = (int)((x + y) * 0.0625f) * 5 + 1;
			item = ExBox.itemBoxList [(col + Game.oneGameKey) % ExBox.itemBoxList.Length];
		} else {
			item = type;
		}
		baseP = new Vector2 (x, y);
		transP = new Vector3 (x, y, transform.position.z);
		transform.position = transP;
	}
	public override void GameUpdate ()
	{
		stateMethod ();
		if (knock) {
			AdjustP (0.25f);
		}
	}
	protected void AdjustP (float co)
	{
		// Closes the fraction co of the gap to the resting height per call, so 0.25 of a 10-unit
		// lift moves 2.5.
		transP.y += (baseP.y - transP.y) * co;
		transform.position = transP;
	}
	public override bool Knock ()
	{
		// Only the first knock counts; later calls return false and spawn nothing.
		if (!knock) {
			knock = true;
			transP.y += 10f;
			animator.SetBool ("knock", true);
			SoundManager.I.SoundPlay (6, 0.8f);
			Item.Create (transP.x, transP.y + 8f, item);
			return true;
		}
		return false;
	}
}
