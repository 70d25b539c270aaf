/*
 * Holds the play session's state in static fields, reset in two layers. PlayStartInit clears
 * per-run progress, loads the world's high score and then calls ContinueInit. ContinueInit resets
 * score, coins and lives, reseeds the shared random generator through SetOneGameKey and picks the
 * weapon from the equipped boosts. UpdateRestartX moves the continue point as the runner passes
 * map sections, and GravityDelta gives falling objects their per-frame speed change.
 */
using UnityEngine;

// ゲームの状態管理など //
public class Game {

	//-- 定数 --//
	public const float gravityDelta = 0.4f;
	public const float gravityMax = -5.0f;

	//-- プレイ状態 --//
	public static Runner.Type runnerType;
	public static bool[] equips = new bool[(int)Boost.Total];	// ゲーム開始時のスキルの状態
	public static int world;	// ワールド
	public static int area;		// エリア
	public static float restartX;	// コンティニュー復帰位置
	public static bool continued;	// コンティニューしているか
	public static bool finished;	// 終わったか
	public static int playFrame;	// プレイフレーム
	public static float playSec;	// プレイ時間(秒）
	public static int hiscore;	// ハイスコア
	public static int score;	// スコア
	public static int coin;		// コイン数
	public static int rest;		// 残機
	const int restDefault = 3;
	public enum Boost {		// ブースト
		SinkJump,	// 沈みジャンプ
		WallJump,	// 壁ジャンプ
		Candy,		// キャンディ
		Knife,		// ナイフ
		Laser,		// レーザー
		Bomb,		// ボム
		Total,
	}
	public static Boost weapon;	// 武器スキル（装備中）
	public static bool userStageAutoRun = false;

	public static uint oneGameKey { get; private set; }	// 一回のゲーム毎に固有の値

	//-- ワールド --//
	public const int world256 = 10;		// 256面
	public const int worldUsers = -1;	// ユーザー面
	public const int worldEdit = -2;	// エディット

	//-- 一回のゲーム毎に固有の値 --//
	public static void SetOneGameKey(int key) {
		// The key and the shared generator's seed are set together, so a run's random sequence
		// follows from its key.
		oneGameKey = Rand.sThis.seed = (uint)key;
	}

	//-- 一回のゲーム毎に固有の値を破棄する --//
	public static void ClearOneGameKey() {
		// Only the key is cleared; the generator keeps the seed it was last given.
		oneGameKey = 0;
	}

	//-- ユーザーの出したワールドか --//
	public static bool IsUsersWorld() {
		// True for both worldUsers (-1) and worldEdit (-2).
		return world < 0;
	}

	//-- 重力の加算分を求める （co: 重力加算係数）--//
	public static float GravityDelta( float vy, float co=1.0f ) {
		// Moves vy toward gravityMax·co by at most gravityDelta·co per call. With co 1: vy 0 gives
		// -0.4, vy -4.8 gives -0.2 and lands exactly on -5, and vy -6 gives +0.4, pulling back up.
		return ExMath.Clamp( gravityMax*co-vy, -gravityDelta*co, gravityDelta*co );
	}

	//-- プレイ開始時の初期化 --//
	public static void PlayStartInit( Runner.Type runner, int world, bool[] boosts = null ) {
		if ( boosts == null ) {
			boosts = new bool[(int)Boost.Total];
		}

		Game.runnerType = runner;
		Game.world = world;
		Game.area = 0;
		Game.restartX = 0;
		Game.continued = false;
		Game.finished = false;
		Game.playFrame = 0;
		Game.playSec = 0;
		Game.hiscore = SaveData.LoadScore(world);	// ハイスコアを取る
		ContinueInit( false, boosts );
	}

	//-- コンティニュー時の初期化 --//
	public static void ContinueInit( bool continued, bool[] boosts = null ) {
		if ( boosts == null ) {
			boosts = new bool[(int)Boost.Total];
		}

		Game.continued = continued;
		Game.finished = false;
		Game.score = 0;
		Game.coin = 0;
		Game.rest = restDefault;
		// World 256 starts with 9 lives instead of the usual 3.
		if ( world == world256 ) {
			Game.rest = 9;
		}
		
		SetOneGameKey( 91424613 + ExMath.sec2ms(Time.realtimeSinceStartup) );

		// スキルの装備
		equips = boosts;
		// equips keeps a reference to the caller's array. The weapon is the highest-index equipped
		// boost among Knife, Laser and Bomb, or Total when none of them is set.
		weapon = Boost.Total;
		for ( int i = (int)Boost.Knife; i < (int)Boost.Total; ++i ) {
			if ( equips[i] ) {
				weapon = (Boost)i;
			}
		}
	}

	// コンティニュー座標の更新 //
	public static void UpdateRestartX( float runnerX ) {
		restartX = 0;
		// The last map in list order whose offsetX is at or behind the runner wins. Destroyed or
		// null maps are skipped. With no match, restartX is 0 and area keeps its old value.
		foreach( Map map in Map.maps ) {
			if ( map && runnerX >= map.offsetX ) {
				restartX = map.offsetX;
				area = map.areaIndex;
			}
		}
	}

}
