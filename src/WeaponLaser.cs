/*
 * A laser beam that follows a muzzle transform, drawn as an eight-vertex strip along its local x
 * axis. Each update it pushes a target forward by speed, eases the head toward it and the tail far
 * more slowly toward the head, runs a capsule hit test from tail to head every other update, and
 * shrinks a flash effect over the first ten updates. It removes itself once the tail leaves a
 * window around the camera.
 */
using UnityEngine;
public class WeaponLaser : GameBehaviour
{
	public GameObject effect;
	private Transform muzzle;
	private Vector3 transP;
	private float speed;
	private float radian;
	private float target;
	private float head;
	private float tail;
	private float radius;
	private Mesh mesh;
	private MeshFilter meshFilter;
	private Vector3[] vtx;
	/// <summary>
	/// Three quads built from vertex pairs 0-1, 2-3, 4-5 and 6-7, two triangles each.
	/// </summary>
	private static int[] triangles = new int[] {
		0,
		1,
		2,
		3,
		2,
		1,
		2,
		3,
		4,
		5,
		4,
		3,
		4,
		5,
		6,
		7,
		6,
		5
	};
	/// <summary>
	/// U is 0 at the tail cap, 0.5 along the body and 1 at the head cap, so only the texture's
	/// middle column stretches.
	/// </summary>
	private static Vector2[] uvs = new Vector2[] {
		new Vector2 (0f, 0f),
		new Vector2 (0f, 1f),
		new Vector2 (0.5f, 0f),
		new Vector2 (0.5f, 1f),
		new Vector2 (0.5f, 0f),
		new Vector2 (0.5f, 1f),
		new Vector2 (1f, 0f),
		new Vector2 (1f, 1f)
	};
	public static WeaponLaser Create (Transform muzzle, float speed, float radian)
	{
		WeaponLaser ret = ((GameObject)Instantiate (Resources.Load ("Prefab/WeaponLaser", typeof(GameObject)))).GetComponent<WeaponLaser> ();
		ret.Init (muzzle, speed, radian);
		return ret;
	}
	private 
	void Init (Transform muzz, float spd, float rad)
	{
		this.muzzle = muzz;
		this.speed = spd;
		this.radian = rad;
		transP.Set (muzzle.position.x, muzzle.position.y, transform.position.z);
		transform.position = transP;
		transform.rotation = Quaternion.Euler (0f, 0f, Mathf.Rad2Deg * radian);
		// The tail starts 10 units out, scaled by the size of the muzzle's x scale.
		tail = 10f * ExMath.Abs (muzzle.transform.localScale.x);
		head = tail + speed;
		target = head;
		radius = 10f;
		effect.transform.localPosition = new Vector3 (tail, 0f, 0f);
		effect.transform.localRotation = Quaternion.Euler (0f, 0f, 45f);
		mesh = new Mesh ();
		mesh.name = "WeaponLaser";
		meshFilter = (MeshFilter)GetComponent ("MeshFilter");
		vtx = new Vector3[8];
		mesh.vertices = vtx;
		mesh.triangles = triangles;
		mesh.uv = uvs;
		mesh.RecalculateBounds ();
		meshFilter.mesh = mesh;
		SoundManager.I.SoundPlay (18, 0.8f);
	}
	void Start ()
	{
	}
	// A mesh made at run time is not freed with the object, so it goes with it here.
	void OnDestroy ()
	{
		Destroy (mesh);
	}
	public override void GameUpdate ()
	{
		transP.Set (muzzle.position.x, muzzle.position.y, transform.position.z);
		transform.position = transP;
		target += speed;
		// The head closes a quarter of its gap each update and the tail only 1/48, so the beam
		// grows long and then trails.
		head += (target - head) * 0.25f;
		tail += (head - tail) * 0.020833334f;
		Vector2 dir = transform.TransformDirection (Vector3.right);
		Vector2 posH = (Vector2)transP + dir * head;
		Vector2 posT = (Vector2)transP + dir * tail;
		// Squared distances, so this tests 120 units across and 80 up or down.
		if ((posT.x - CameraUtil.mainP.x).Sqr () >= 14400f || (posT.y - CameraUtil.mainP.y).Sqr () >= 6400f) {
			Destroy (gameObject);
		} else {
			++step;
			// Odd step counts only, so the hit test runs every other update.
			if ((step & 1) == 1 && AttackManager.This.AttackCapsule (posT, posH - posT, this.radius, 1, delegate(Vector2 p) {
				})) {
				SoundManager.I.SoundPlay (22, 0.5f);
			}
			if (this.step <= 10) {
				// The flash scale shrinks and flickers with odd steps doubled: step 1 gives 9*3*2
				// = 54, step 2 gives 8*3 = 24, step 10 gives 0.
				Util.SetS (effect.transform, (10 - this.step) * 3 * (1 + (this.step & 1)));
				effect.transform.position = new Vector3 (posT.x, posT.y, transform.position.z);
				if (this.step == 10) {
					Destroy (effect);
					effect = null;
				}
			}
			// Half-width 2; the end caps reach d past the tail and the head.
			float d = 2f;
			vtx [0].Set (tail - d, d, 0f);
			vtx [1].Set (tail - d, -d, 0f);
			vtx [2].Set (tail, d, 0f);
			vtx [3].Set (tail, -d, 0f);
			vtx [4].Set (head, d, 0f);
			vtx [5].Set (head, -d, 0f);
			vtx [6].Set (head + d, d, 0f);
			vtx [7].Set (head + d, -d, 0f);
			mesh.vertices = vtx;
			mesh.RecalculateBounds ();
		}
	}
}
