/*
 * Keeps a list of circular hit targets and tests attacks against them. Attack tests a circle and
 * AttackCapsule tests a circle swept along a segment. Each target that is hit loses the given
 * points, and onBeat is called for every hit target whose hit points are then zero or lower.
 * Initialize finds or creates the scene's component and stores it in This. Detect picks the target
 * nearest in x only, ignoring y.
 */
using UnityEngine;
using System.Collections.Generic;

public class AtTarget
{
	public Vector2 position;
	public float radius;
	public int hitPoint;
	public AtTarget(Vector2 p, float r, int hp)
	{
		position = p;
		radius = r;
		hitPoint = hp;
	}
}

public class AttackManager : GameBehaviour {

	public static AttackManager This { get; private set; }
	public static AttackManager Initialize()
	{
		This = FindObjectOfType(typeof(AttackManager)) as AttackManager;
		if (This == null) {
			This = new GameObject("AttackManager").AddComponent<AttackManager>();
			if (This == null) {
				Debug.LogError(This + " is none.");
			}
		}
		return This;
	}

	public delegate void OnBeat(Vector2 p);

	private List<AtTarget> atTargetList = new List<AtTarget>();

	private AttackManager()
	{

	}
	private void Start()
	{
		atTargetList.RemoveAll(s => {return true;});
	}
	public override void GameUpdate()
	{
	}
	public AtTarget AppendAtTarget(Vector2 p, float r, int hp = 1)
	{
		var atTarget = new AtTarget(p,r,hp);
		this.atTargetList.Add(atTarget);
		return atTarget;
	}
	public void RemoveAtTarget(AtTarget t)
	{
		this.atTargetList.Remove(t);
	}
	public bool Attack(Vector2 p, float r, int point, OnBeat onBeat)
	{
		var hit = false;
		foreach (var t in atTargetList) {
			// Circles overlap when the distance between centres is at most the sum of the radii,
			// and comparing squares avoids a square root. Example: radii 1 and 2 with centres 3
			// apart give 9 <= 9, a hit.
			if ((t.position - p).SqrMagnitude() <= ExMath.Sqr(t.radius + r)) {
				t.hitPoint -= point;
				hit = true;
				if (t.hitPoint <= 0) {
					onBeat(t.position);
				}
			}
		}
		return hit;
	}
	public bool AttackCapsule(Vector2 p, Vector2 v, float r, int point, OnBeat onBeat)
	{
		var hit = false;
		var vmag = v.magnitude;
		var vn = v / vmag;
		foreach (var t in atTargetList) {
			var dp = t.position - p;
			var t_n = Vector2.Dot(vn, dp);
			// Projects the target centre onto the segment from p to p+v and clamps it to the
			// segment's ends, which gives the closest point on the segment. Example: p at the
			// origin, v=(4,0) and a target at (6,1) give t_n 6, clamped to 4, so pj=(4,0).
			var pj = p + vn * Mathf.Clamp(t_n, 0, vmag);
			if ((t.position - pj).SqrMagnitude() <= ExMath.Sqr(t.radius + r)) {
				t.hitPoint -= point;
				hit = true;
				if (t.hitPoint <= 0) {
					onBeat(t.position);
				}
			}
		}
		return hit;
	}
	public AtTarget Detect(float x)
	{
		AtTarget result = null;
		var d = float.MaxValue;
		foreach (var t in atTargetList) {
			var dd = ExMath.Sqr(t.position.x - x);
			if (d > dd) {
				d = dd;
				result = t;
			}
		}
		return result;
	}
}
