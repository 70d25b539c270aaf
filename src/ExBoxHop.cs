/*
 * An item block that, when the runner comes up beneath it while not falling, moves its chip two
 * cells up in the parent map and eases to the new height, still giving its item when knocked.
 */
using UnityEngine;
public class ExBoxHop : ExBox
{
	public static ExBoxHop Create (float x, float y)
	{
		GameObject go;
		if (MapEnv.This != null) {
			go = GameObject.Instantiate (MapEnv.This.prefabExBox);
		} else {
			go = (GameObject)GameObject.Instantiate (Resources.Load ("Prefab/Chip/ExBox", typeof(GameObject)));
		}
		// The shared prefab carries a plain ExBox, which is swapped out for this subclass.
		Destroy (go.GetComponent<ExBox> ());
		ExBoxHop ret = go.AddComponent<ExBoxHop> ();
		ret.Init (x, y);
		return ret;
	}
	protected void Init (float x, float y)
	{
		Init (x, y, Item.Type.Total);
		stateMethod = StateStay;
	}
	private 
	void StateStay ()
	{
		Vector2 dst = (Vector2)Runner.Position () - (Vector2)transP;
		if (Runner.This.transV.y >= 0f && dst.sqrMagnitude < (Runner.Radius () + 20f).Sqr () && dst.y < 0f) {
			stateMethod = StateHop;
			Map map = transform.parent.GetComponent<Map> ();
			int x = (int)((baseP.x - map.offsetX) * 0.0625f);
			int y = (int)(baseP.y * 0.0625f);
			int px = x;
			// Two cells up, clamped to the top row: row 5 in a 7-row map goes to 6.
			int py = (y + 2).ClampMax (map.high - 1);
			map.MoveChip (x, y, px, py);
			baseP.y = py * 16f;
		}
	}
	private 
	void StateHop ()
	{
		// After a knock GameUpdate already eases the block, so this skips it to avoid easing
		// twice.
		if (!knock) {
			AdjustP (0.25f);
		}
	}
}
