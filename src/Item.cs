/*
 * Handles collected items. Create loads the prefab named by the type, and Init plays a sound,
 * applies the effect and picks the state method that GameUpdate runs each update. Coins add 10
 * coins and 50 points, then rise and vanish. Banana and Berry register with Runner, follow it for
 * 720 updates, blink near the end and then unregister. Cherry, Melon, Candy and MiniB trail the
 * runner at fixed offsets.
 */
using UnityEngine;

public class Item : GameBehaviour {
	public enum Type {
		Coin,
		Banana,
		Berry,
		Cherry,
		Melon,
		Candy,
		MiniB,
		Knife,
		Laser,
		Bomb,
		Total
	}
	/// <summary>
	/// Indexed by (int)Type, so the order must match the enum; Total has no entry.
	/// </summary>
	static string[] itemName = new string[]{
		"ItemCoin",
		"ItemBanana",
		"ItemBerry",
		"ItemCherry",
		"ItemMelon",
		"ItemCandy",
		"ItemMiniB",
		"ItemKnife",
		"ItemLaser",
		"ItemBomb",
	};
	SpriteRenderer spRender;
	Type type;
	Vector2 baseP;
	Vector3 transP;
	int frame;

	public static Item Create( float x, float y, Type type )
	{
		GameObject obj = Instantiate( Resources.Load("Prefab/" + itemName[ (int)type ], typeof(GameObject ) ) ) as GameObject;
		Item inst = obj.GetComponent< Item >();
		inst.Init( x, y, type );
		return inst;
	}
	void Init( float x, float y, Type t )
	{
		spRender = GetComponent< SpriteRenderer >();
		type = t;
		baseP.Set( x, y );
		transP.Set( x, y, transform.position.z );
		transform.position = transP;
		switch( type ){
		case Type.Coin:
			SoundManager.I.SoundPlay( SoundManager.ID.s05_Coin, 0.8f );
			Game.coin += 10;
			Game.score += 50;
			stateMethod = StateCoin;
			step = 0;
			break;
		case Type.Banana:
			SoundManager.I.SoundPlay( SoundManager.ID.s17_Itmf, 0.8f );
			Runner.This.AppendMagnet( this );
			stateMethod = StateOptionBanana;
			step = 0;
			// Lifetime of 60 * 12 updates, counted down in StateCommonItem.
			frame = 60 * 12;
			break;
		case Type.Berry:
			SoundManager.I.SoundPlay( SoundManager.ID.s16_Itmfj, 0.8f );
			Runner.This.AppendBig( this );
			stateMethod = StateOptionBerry;
			step = 0;
			frame = 60 * 12;
			break;
		case Type.Cherry:
			stateMethod = StateOptionCherry;
			break;
		case Type.Melon:
			stateMethod = StateOptionMelon;
			break;
		case Type.Candy:
			stateMethod = StateOptionCandy;
			break;
		case Type.MiniB:
			stateMethod = StateOptionMiniB;
			break;
		}
	}
	public override void GameUpdate ()
	{
		stateMethod();
	}
	void StateCoin()
	{
		step++;
		// The coin rises 1 unit per update from its spawn height and is destroyed at step 60, 60
		// units up.
		transP.y = baseP.y + step;
		transform.position = transP;

		if( step >= 60 ){
			Destroy( gameObject );
		}
	}
	void StateCommonItem( float angle, float radius )
	{
		step++;
		if( step <= 30 ){
			// During the first 30 updates the item also rises 1 per update before the pull, which
			// gives a short hop.
			transP.y++;
		}
		// Offset on a circle of the given radius around the runner, with angle 0 straight above;
		// ScaleLR mirrors x. For ScaleLR 1 and angle PI*0.3, the offset is about (-0.81r, 0.59r).
		Vector2 vec = new Vector2( Mathf.Sin(angle) * -radius * Runner.ScaleLR(), Mathf.Cos(angle) * radius );
		vec = (Vector2)Runner.Position() + vec - (Vector2)transP;
		// Eased pull: ct grows from 1/60 to 1 over 60 updates, and each update covers 0.25*ct² of
		// the gap. At step 30 that is 6.25%, and from step 60 onward it is 25%.
		float ct = Mathf.Clamp01( step*0.016666668f );
		transP += (Vector3)( vec * (ct*ct) * 0.25f );
		transform.position = transP;
		// Once frame is at or below 120, alpha toggles every 4 updates via bit 2 of frame, which
		// makes the item blink before it expires.
		if( --frame <= 120 ){
			spRender.color = new Color( 1f, 1f, 1f, ( frame & 0x04 )==0 ? 0 : 1 );
		}
	}
	void StateOptionBanana()
	{
		StateCommonItem( Mathf.PI*0.3f, Runner.Radius() + 8 );
		// frame reached 0 inside StateCommonItem in this same update, so the effect is removed
		// before the object is destroyed.
		if( frame <= 0 ){
			Runner.This.RemoveMagnet( this );
			Destroy( gameObject );
		}
	}
	void StateOptionBerry()
	{
		StateCommonItem( Mathf.PI*0.1f, Runner.Radius() + 8 );
		if( frame <= 0 ){
			Runner.This.RemoveBig( this );
			Destroy( gameObject );
		}
	}
	/// <summary>
	/// Unlike StateCommonItem, this moves a fixed fraction co of the gap each update, with no
	/// easing or lifetime.
	/// </summary>
	void StateCommonBoost( float angle, float radius, float co )
	{
		Vector2 vec = new Vector2( Mathf.Sin(angle) * -radius * Runner.ScaleLR(), Mathf.Cos(angle) * radius );
		vec = (Vector2)Runner.Position() + vec - (Vector2)transP;
		transP += (Vector3)( vec * co );
		transform.position = transP;
	}
	void StateOptionCherry()
	{
		// Cherry, Melon, Candy and MiniB use angles 0, PI/7, 2PI/7 and 3PI/7. Their radii drop by
		// 2 each and their pull gets weaker, so they form a trailing arc.
		StateCommonBoost( 0, Runner.Radius() + 28, 0.2f );
		// The sprite drops to alpha 0.1 on alternate 4-frame windows while the runner is at or
		// below y 8 and moving down.
		bool effect = Runner.This.transP.y <= 0.5f*16 && Runner.This.transV.y < 0 && (Game.playFrame & 0x04 ) == 0x00;
		spRender.color = new Color( 1f, 1f, 1f, effect ? 0.1f : 1f );
	}
	void StateOptionMelon()
	{
		StateCommonBoost( Mathf.PI/7, Runner.Radius() + 26, 0.16f );
	}
	void StateOptionCandy()
	{
		StateCommonBoost( Mathf.PI*2/7, Runner.Radius() + 24, 0.12f );
	}
	void StateOptionMiniB()
	{
		StateCommonBoost( Mathf.PI*3/7, Runner.Radius() + 22, 0.1f );
	}
}
