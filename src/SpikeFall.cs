/*
 * Row of falling spikes. The parent object watches the runner; once it drops, every frame applies
 * gravity, and each child that meets a map block breaks with debris while the rest keep falling.
 * Each child damages the runner on its own, and the parent's attack target can destroy the whole
 * row, children included.
 */
using UnityEngine;

public class SpikeFall : Spike {
	Map map;
	protected Vector2 watchP;
	int count;
	bool looks;
	float range;
	Color color;
	float vy;
	GameObject[] childs;
	
	// 生成 //
	public static SpikeFall Create( float x, float y, int count, bool looks, float range, Map map ) {
		GameObject prefab = Resources.Load("Prefab/SpikeFall", typeof(GameObject)) as GameObject;
		SpikeFall com = Instantiate(prefab).GetComponent<SpikeFall>();
		com.Init( x, y, count, looks, range, map );
		return com;
	}

	protected void Init( float x, float y, int cnt, bool lk, float rg, Map mp ) {
		map 	= mp;
		count 	= cnt;
		looks 	= lk;
		range	= rg;
		color 	= looks ? new Color(1,1,0.5f) : Color.white;
		vy 		= 0;
		childs 	= new GameObject[count];

		// Centres the parent over the row: count 3 gives adjustX 16, so the children sit at x,
		// x+16 and x+32, and the parent sits at x+16.
		float adjustX = (count-1) * 0.5f * 16;
		baseP = new Vector3( x + adjustX, y, transform.position.z );
		// Tinted rows watch from the first child's point instead of the row's centre.
		watchP = looks ? new Vector2(x, y) : (Vector2)baseP;
		transP = baseP;
		transform.position = transP;

		for ( int i = 0; i < count; ++i ) {
			GameObject obj = Instantiate(Resources.Load("Prefab/SpikeFallChild", typeof(GameObject))) as GameObject;
			obj.transform.position = new Vector3( x + i * 16, baseP.y, baseP.z );
			obj.transform.parent = transform;
			obj.GetComponent<SpriteRenderer>().color = color;
			childs[i] = obj;
		}

		// Spike.Init is not run here, so radius keeps 0. The effects in ProcessDamage therefore
		// have zero size, and CheckScreenOut removes the row once its centre drops below y 0.
		atTarget = AttackManager.This.AppendAtTarget( transP, 8, 1 );
		stateMethod = StateWatch;
	}

	// 監視中 //
	void StateWatch(){
		// Triggers when the runner is right of the watch point or less than range to its left.
		// With watchP.x 300 and range 48, any runner x above 252 triggers.
		if ( watchP.x - Runner.Position().x < range ) {
			stateMethod = StateFalling;
			step = 0;
			SoundManager.I.SoundPlay(2,0.5f);
		}

		CheckHitRunner();
		ProcessDamage();
		CheckScreenOut();
	}

	// 落下中 //
	void StateFalling() {
		// Tinted rows fall at up to 0.3 per frame toward -3.75; others fall at up to 0.5 per frame
		// toward -6.25.
		vy += Game.GravityDelta(vy, looks ? 0.75f : 1.25f);
		transP.y += vy;
		transform.position = transP;
		map.Collision( transP );

		// 子の衝突判定 //
		for ( int i = 0; i < count; ++i ) if ( childs[i] ) {
			// Children follow the falling parent as its transform children. A broken child is set
			// to null, so later checks skip it.
			Vector2 v = childs[i].transform.position;
			if ( Map.IsBlock( map.Collision(v)) ) {
				Destroy( childs[i] );
				childs[i] = null;
				for ( int j = 0; j < 4; ++j ) {
					EffectBlock.Create( v.x, v.y, color );
				}
				for ( int j = 0; j < 4; ++j ) {
					EffectBlock.Create( v.x, v.y, new Color(0.30f,0.30f,0.30f));
				}
				EffectFlash.Create( v.x, v.y );
				SoundManager.I.SoundPlay(7,0.8f);
			}
		}	
		
		CheckHitRunner();
		ProcessDamage();
		CheckScreenOut();
	}

	// Runnerへのヒット判定 //
	new void CheckHitRunner() {
		// Each surviving child is a circle of radius 4. Two overlapping children can call
		// SetDamage twice in one frame.
		for ( int i = 0; i < count; ++i ) if ( childs[i] ) {
			if ( ((Vector2)Runner.Position() - (Vector2)childs[i].transform.position).sqrMagnitude < ExMath.Sqr(Runner.Radius()+4) ) {
				Runner.This.SetDamage();
			}
		}	
	}


}
