/*
 * A thrown knife that flies straight and removes itself on a hit, on entering a solid map cell, or
 * on leaving a window around the camera. A combo count shared by all knives grows with each hit
 * the hit test reports and resets when a knife strikes a wall or leaves view; from the second hit
 * on it pops a bonus. As with the bomb, at most two exist at once.
 */
using UnityEngine;
public class WeaponKnife : GameBehaviour
{
	private Vector3 transP;
	private Vector2 transV;
	private float radius;
	private int ix;
	private int iy;
	private static int count = 0;
	private static int limit = 2;
	private static int combo = 0;
	public static WeaponKnife Create (float x, float y, Vector2 v)
	{
		if (count >= limit) {
			return null;
		}
		count++;
		WeaponKnife ret = ((GameObject)Instantiate (Resources.Load ("Prefab/WeaponKnife", typeof(GameObject)))).GetComponent<WeaponKnife> ();
		ret.Init (x, y, v);
		return ret;
	}
	private 
	void Init (float x, float y, Vector2 v)
	{
		transP.Set (x, y, transform.position.z);
		transV.Set (v.x, v.y);
		transform.position = transP;
		this.radius = 8f * transform.localScale.x;
		// Mirrors the sprite for leftward throws.
		if (v.x < 0f) {
			Util.SetSX (transform, -transform.localScale.x);
		}
		SoundManager.I.SoundPlay (28, 0.5f);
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
		// The hit test runs before moving, so it checks the position from the last update.
		if (AttackManager.This.Attack (transP, this.radius, 4, delegate(Vector2 p) {
			if (++combo >= 2) {
				// The bonus type rises every five hits and stops at 2: combo 2 to 6 gives 0, 7 to
				// 11 gives 1, 12 and up gives 2.
				int sc = ((combo - 2) / 5).ClampMax(2);
				BonusPop.Create (p.x, p.y, (BonusPop.Type)sc);
			}
		})) {
			EffectFlash.Create (transP.x, transP.y, this.radius * 2f + 8f);
			Destroy (gameObject);
		} else {
			transP += (Vector3)transV;
			int x;
			int y;
			Map.maps [0].IndexByPosition (out x, out y, transP);
			if (ix != x || iy != y) {
				ix = x;
				iy = y;
				for( int mi = 0; mi < Map.maps.Count; mi++ ) {
					Map l = Map.maps [mi];
					if (l.Collision (transP) != Map.Chip.None) {
						EffectFlash.Create (transP.x, transP.y, this.radius * 2f);
						SoundManager.I.SoundPlay (13, 0.6f);
						combo = 0;
						Destroy (gameObject);
						return;
					}
				}
			}
			transform.position = transP;
			// Leaves when more than 120 + radius across or 80 + radius up or down from the camera
			// centre.
			if ((transP.x - CameraUtil.mainP.x).Sqr () > (120f + this.radius).Sqr () || (transP.y - CameraUtil.mainP.y).Sqr () > (80f + this.radius).Sqr ()) {
				combo = 0;
				Destroy (gameObject);
			}
		}
	}
	/// <summary>
	/// Lets outside code reset the shared combo.
	/// </summary>
	public static void initCombo() {
		combo = 0;
	}
}
