/*
 * A row of cube sprites that falls when the runner approaches. It waits until the runner's x
 * passes watchP.x minus range. It then clears the map blocks under the row and falls under
 * gravity, breaking each child cube with effects when that cube enters a map block. The children
 * ride along as transform children of the moving parent. A live cube pops the runner when hit from
 * above and damages it otherwise. The looks flag tints the cubes, watches from the left end
 * instead of the centre, and uses lower gravity.
 */
using UnityEngine;

public class FallCube : GameBehaviour
{
	protected Vector2 watchP;
	protected Vector3 baseP;
	protected Vector3 transP;

	Map map;
	int count;
	bool looks;
	float range;
	Color color;

	float vy;
	GameObject[] childs;

	public static FallCube Create( float x, float y, int count, bool looks, float range, Map map )
	{
		GameObject obj = Instantiate( Resources.Load( "Prefab/Chip/FallCube", typeof( GameObject ) ) ) as GameObject;
		FallCube fallCube = obj.GetComponent<FallCube>();
		fallCube.Init( x, y, count, looks, range, map );
		return fallCube;
	}

	protected void Init( float x, float y, int cnt, bool lk, float rg, Map mp )
	{
		map = mp;
		count = cnt;
		looks = lk;
		range = rg;
		color = looks ? new Color( 0.9f, 0.7f, 0.7f, 1.0f ) : Color.white;

		vy = 0.0f;
		childs = new GameObject[count];

		// The parent sits at the centre of the row. For count 3, the offset is 16, the children
		// are at x, x+16 and x+32, and the parent is at x+16.
		float offset = (count - 1) * 0.5f * 16.0f;
		baseP = new Vector3( x + offset, y, transform.position.z );
		watchP = looks ? new Vector2( x, y ) : (Vector2)baseP;
		transP = baseP;
		transform.position = transP;
		for( int i = 0; i < count; i ++ )
		{
			GameObject obj = GameObject.Instantiate( MapEnv.This.prefabCube );
			obj.transform.position = new Vector3( x + i * 16.0f, baseP.y, baseP.z );
			obj.transform.parent = transform;
			obj.GetComponent<SpriteRenderer>().color = color;
			childs[i] = obj;
		}

		stateMethod = StateWatch;
	}

	public override void GameUpdate()
	{
		stateMethod();
	}

	void StateWatch()
	{
		// This is also true when the runner is already past the watch point.
		if( watchP.x - Runner.Position().x < range )
		{
			stateMethod = StateFalling;
			step = 0;
			SoundManager.I.SoundPlay( 2, 0.5f );
			int li, ti;
			// The left end is recomputed to find the map index of the first cube. DestroyBlocks
			// then covers count columns in that one row, and its predicate accepts every chip.
			float offset = (count - 1) * 0.5f * 16.0f;
			Vector2 stP = (Vector2)baseP;
			stP.x -= offset;
			map.IndexByPosition( out li, out ti, stP );
			//周囲のブロックを破裂させる
			map.DestroyBlocks( li, li + (count - 1), ti, ti, delegate( Map.Chip chip ){ return true; }, 10 );
		}
		CheckScreenOut();
	}

	void StateFalling()
	{
		// Gravity is 0.75 with looks and 1.25 without.
		vy += Game.GravityDelta( vy, looks ? 0.75f : 1.25f );
		transP.y += vy;
		transform.position = transP;

		//ブロックの生成から落下開始まで、わずかな時間差が発生するので、自身は地面との判定をしない
		//取りに行った parent も生きているかわからないので、map の物を使う
		map.Collision( transP );

		for( int i = 0; i < count; i ++ )
		{
			if( childs[i] )
			{
				Vector2 pos = (Vector2)childs[i].transform.position;
				var collision = map.Collision( pos );
				// Each child is tested at its own position, so breaking one leaves the rest
				// falling.
				if( Map.IsBlock( collision ) )
				{
					Destroy( childs[i] );
					childs[i] = null;
					for( int c = 0; c < 6; c ++ ) EffectBlock.Create( pos.x, pos.y );
					EffectFlash.Create( pos.x, pos.y, 3.0f * 16.0f );
					SoundManager.I.SoundPlay( 7, 0.8f );
				}
			}
		}

		CheckHitRunner();
		CheckScreenOut();
	}

	void CheckHitRunner()
	{
		for( int i = 0; i < count; i ++ )
		{
			if( childs[i] )
			{
				Vector2 toRunner = (Vector2)Runner.Position() - (Vector2)childs[i].transform.position;
				// The hit radius is the runner radius plus 4, checked only against cubes that
				// still exist.
				if( toRunner.sqrMagnitude < ExMath.Sqr( Runner.Radius() + 16.0f / 4.0f ) )
				{
					if( toRunner.y > 0.0f ) Runner.This.SetPop(); else Runner.This.SetDamage();
				}
			}
		}
	}

	protected bool CheckScreenOut()
	{
		// The test uses the parent's centre: the row is removed below -16 or more than 240 units
		// horizontally from the camera.
		if( transP.y < -16.0f || ExMath.Sqr( CameraUtil.mainP.x - transP.x ) > ExMath.Sqr( 15.0f * 16.0f ) )
		{
			Destroy( gameObject );
			return true;
		}

		return false;
	}
}
