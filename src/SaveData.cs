/*
 * Holds the persistent save state in PlayerPrefs, mostly through EPlayerPrefs. Init runs a version
 * chain that seeds a fresh install or upgrades old saves step by step to version 9. Coins are
 * stored as two encoded, encrypted numbers that must agree; the key comes from a per-install
 * random id set by InitGuidKey. GameOverSave folds a finished game's coins, score and runner
 * progress into storage. The play count "exp" gates the daily login bonus.
 */
using UnityEngine;

public class SaveData
{
	public static void InitGuidKey()
	{
		string id = PlayerPrefs.GetString("id", null);

		if ( string.IsNullOrEmpty(id) )
		{
			// The "N" format gives 32 hex digits with no hyphens, so the 12-character prefix below
			// always exists.
			id = System.Guid.NewGuid().ToString("N");
			PlayerPrefs.SetString("id", id );
			PlayerPrefs.Save();
		}

		Debug.Log ( "id = " + id );

		// Twelve id characters plus a fixed four-character suffix give a 16-character key.
		Crypt.SetKey16( id.Substring( 0, 12 ) + "]rYq" );
	}



	public static void Init()
	{
		InitGuidKey();
		float version = EPlayerPrefs.GetFloat("version",0.0f);

		// A fresh install is written straight at version 9, so none of the upgrade blocks below
		// match it.
		if ( version <= 0.0f )
		{
		    EPlayerPrefs.SetFloat("version", 9.0f );

		    // Ticks divided by 10,000,000 gives whole seconds since year 1; the logs below
		    // multiply back by 10^7 to rebuild a DateTime.
		    long dt = System.DateTime.UtcNow.Ticks / 10000000;

		    EPlayerPrefs.SetString("datetime", dt.ToString() );
		    EPlayerPrefs.SetInt ("dtcc", 0 );
		    EPlayerPrefs.SetInt ("life", 2 );
		    EPlayerPrefs.SetInt ("loginExp", 0 );
		    SaveData.SetCoinSave( startCoins );
		    EPlayerPrefs.SetInt ("exp", 0 );
		    EPlayerPrefs.SetInt ("review", 0 );
		    EPlayerPrefs.SetInt (Runner.saveKeys[0], 1 );
		    EPlayerPrefs.SetInt (Runner.saveKeys[1], 0 );
		    EPlayerPrefs.SetInt (Runner.saveKeys[2], 0 );
		    EPlayerPrefs.SetInt (Runner.saveKeys[3], 0 );
		    EPlayerPrefs.SetInt (Runner.saveKeys[4], 0 );
		    EPlayerPrefs.SetInt (Runner.saveKeys[5], 0 );
		    EPlayerPrefs.SetInt (Runner.saveKeys[6], 0 );
		    EPlayerPrefs.SetInt ("score0", 73500 );
		    EPlayerPrefs.SetInt ("score1", 73500 );
		    EPlayerPrefs.SetInt ("score2", 73500 );
		    EPlayerPrefs.SetInt ("score3", 73500 );
		    EPlayerPrefs.SetInt ("score4", 73500 );
		    EPlayerPrefs.SetInt ("score5", 73500 );
		    EPlayerPrefs.SetInt ("score6", 73500 );
		    EPlayerPrefs.SetInt ("score7", 73500 );
		    EPlayerPrefs.SetInt ("score8", 73500 );
		    EPlayerPrefs.SetInt ("score9", 73500 );
		    EPlayerPrefs.SetInt ("score10", 73500 );
		    EPlayerPrefs.SetInt ("goal0", 0 );
		    EPlayerPrefs.SetInt ("goal1", 0 );
		    EPlayerPrefs.SetInt ("goal2", 0 );
		    EPlayerPrefs.SetInt ("goal3", 0 );
		    EPlayerPrefs.SetInt ("goal4", 0 );
		    EPlayerPrefs.SetInt ("goal5", 0 );
		    EPlayerPrefs.SetInt ("goal6", 0 );
		    EPlayerPrefs.SetInt ("goal7", 0 );
		    EPlayerPrefs.SetInt ("goal8", 0 );
		    EPlayerPrefs.SetInt ("goal9", 0 );
		    EPlayerPrefs.SetInt ("goal10", 0 );
		    long dt2 = System.DateTime.UtcNow.Ticks / 10000000;
		    EPlayerPrefs.SetString("loginDate", dt2.ToString() );
		    EJSaveData.SetInt( "trapSwitch", 1 );
		    PlayerPrefs.Save();
		}

		// Each upgrade block reads the version the previous one just wrote, so a version-1 save
		// cascades through 2, 3, 6 and 9 in one call.
		if ( EPlayerPrefs.GetFloat("version") == 1.0f )
		{
		    EPlayerPrefs.SetFloat("version", 2.0f );
		 
		    EPlayerPrefs.SetInt ("score", EPlayerPrefs.GetInt("score")*SaveData.scoreDecimal );

		    EPlayerPrefs.SetInt (Runner.saveKeys[0], 1 );
		    EPlayerPrefs.SetInt (Runner.saveKeys[1], 1 );
		    EPlayerPrefs.SetInt (Runner.saveKeys[2], 1 );
		    EPlayerPrefs.SetInt (Runner.saveKeys[3], 0 );
		    EPlayerPrefs.SetInt (Runner.saveKeys[4], 0 );
		    EPlayerPrefs.SetInt (Runner.saveKeys[5], 0 );
		    EPlayerPrefs.SetInt (Runner.saveKeys[6], 0 );
	 
		    GoogleManager.UnlockRunner( Runner.Type.GuyL );
		    GoogleManager.UnlockRunner( Runner.Type.Tee );

		    PlayerPrefs.Save();
		}
		if ( EPlayerPrefs.GetFloat("version") == 2.0f )
		{
		    EPlayerPrefs.SetFloat("version", 3.0f );
		 
		    // Version 2 kept a single score and goal; they move into slot 0, and the other slots
		    // get the default.
		    EPlayerPrefs.SetInt ("score0", EPlayerPrefs.GetInt("score") );
		    EPlayerPrefs.SetInt ("goal0", EPlayerPrefs.GetInt("goal") );

		    EPlayerPrefs.SetInt ("score1", 73500 );
		    EPlayerPrefs.SetInt ("score2", 73500 );
		    EPlayerPrefs.SetInt ("score3", 73500 );
		    EPlayerPrefs.SetInt ("score4", 73500 );
		    EPlayerPrefs.SetInt ("score5", 73500 );
		    EPlayerPrefs.SetInt ("score6", 73500 );
		    EPlayerPrefs.SetInt ("score7", 73500 );
		    EPlayerPrefs.SetInt ("score8", 73500 );
		    EPlayerPrefs.SetInt ("score9", 73500 );
		    EPlayerPrefs.SetInt ("score10", 73500 );

		    PlayerPrefs.Save();
		}
		if ( EPlayerPrefs.GetFloat("version") < 6.0f )
		{
		    EPlayerPrefs.SetFloat("version", 6.0f );
		    long dt = System.DateTime.UtcNow.Ticks / 10000000;
		    EPlayerPrefs.SetString("loginDate", dt.ToString() );
		    EPlayerPrefs.SetInt("googleLogin", 0 );
		    PlayerPrefs.Save();
		}
		if ( EPlayerPrefs.GetFloat("version") < 9.0f )
		{
			EPlayerPrefs.SetFloat("version", 9.0f );
			// Moves a plain "coin" value into the encoded pair; SetCoinSave saves the prefs
			// itself.
			int    coin = EPlayerPrefs.GetInt("coin",0);
			Debug.Log ( "reform to v9.0 start : coin = " + coin );
			SetCoinSave(coin);
			Debug.Log ( "reform to v9.0 finish : coin = " + GetCoin() );
		}

        Debug.Log("version" + EPlayerPrefs.GetFloat("version") );
        
        long lv = System.Convert.ToInt64( EPlayerPrefs.GetString("datetime","0") );
        
		Debug.Log("datetime" + new System.DateTime( lv * 1000L * 1000L * 10L ) );
		Debug.Log("dtcc" + EPlayerPrefs.GetInt ("dtcc")     );
        Debug.Log("life" + EPlayerPrefs.GetInt ("life")     );
		Debug.Log("coin" + GetCoin()     );
        Debug.Log("exp"  + EPlayerPrefs.GetInt ("exp")      );
        Debug.Log("review" + EPlayerPrefs.GetInt ("review") );
		for( int i=0; i != (int)Runner.Type.Total; ++i )
		{
			string key = Runner.saveKeys[i];
			Debug.Log(key+EPlayerPrefs.GetInt(key) );
		}
	    for( int i=0; i != 11; ++i )
	    {
	        string key = "score"+i;
	        Debug.Log(key+EPlayerPrefs.GetInt(key) );
 	    }
	    for( int i=0; i != 11; ++i )
	    {
	        string key = "goal"+i;
	        Debug.Log(key+EPlayerPrefs.GetInt(key) );
	    }
	}



	public static int GetCoin()
	{
		InitGuidKey();
		// Inverts SetCoinSave; 0 when a value is missing or unreadable, or the two disagree.
		int na, nb;
		if ( !int.TryParse( Crypt.Decrypt( EPlayerPrefs.GetString("poc","") ), out na ) || !int.TryParse( Crypt.Decrypt( EPlayerPrefs.GetString("bqpd","") ), out nb ) )
			return 0;
		// Example: coin 100 is stored as na=(865)*5+73=4398 and nb=673*7+65=4776; here
		// (4398-73)/5-765 gives 100, and both values are checked again against it.
		int coin = (na-73)/5-765;
		return ( na == (coin+765)*5+73 && nb == (coin+573)*7+65 ) ? coin : 0;
	}


	public static void SetCoinSave( int coin )
	{
		Debug.Log ( "SetCoinSave() " + coin );
		InitGuidKey();
		// Clamping to 0..999999 keeps the encoded values far below int overflow.
		coin = ExMath.Clamp<int>(coin,0,coinMax);
		int na = (coin+765)*5+73;
		int nb = (coin+573)*7+65;
		EPlayerPrefs.SetString("poc", Crypt.Encrypt(na.ToString()) );
		EPlayerPrefs.SetString("bqpd",Crypt.Encrypt(nb.ToString()) );
		PlayerPrefs.Save();
	}

	public static void AddCoinSave( int coin )
	{
		SetCoinSave ( GetCoin() + coin );
	}



	public static int LoginBonusUpdate()
	{
		int coin = 0;
	    // No game has been played since the last bonus ("exp" rises once per GameOverSave), so
	    // nothing is paid.
	    if (EPlayerPrefs.GetInt ("loginExp", 0) == EPlayerPrefs.GetInt ("exp", 0))
	        return coin;

	    long now = System.DateTime.UtcNow.Ticks / 10000000;
	    long old = System.Convert.ToInt64( EPlayerPrefs.GetString("loginDate", now.ToString() ) );
	    
	    int pastDays = (int) ((now-old)/(24*60*60));
	    int punishDays = EPlayerPrefs.GetInt("punishDays",0);
		
	    Debug.Log("LoginBonusUpdate()" );
	    Debug.Log("now "+new System.DateTime( now * 1000L * 1000L * 10L ) );
	    Debug.Log("old "+new System.DateTime( old * 1000L * 1000L * 10L ) );
	    Debug.Log("pastDays"+pastDays );
	    Debug.Log("punishDays"+punishDays );
		
	    // loginDate moves forward by whole days only, so the leftover hours still count toward the
	    // next day.
	    old += pastDays * (24L * 60 * 60);
	    EPlayerPrefs.SetString("loginDate", old.ToString() );
		
	    // A clock set backwards adds the lost days to punishDays and restarts the date from now.
	    if (pastDays < 0) {
	        punishDays += -pastDays;
	        pastDays = 0;
	        
	        EPlayerPrefs.SetInt ("punishDays", punishDays );
	        EPlayerPrefs.SetString("loginDate", now.ToString() );
        }
	    // Future days first pay off punishment, e.g. punishDays 2 and pastDays 3 ends at 0 and 0,
	    // so no bonus that time.
	    if (punishDays > 0 && pastDays > 0) {
	        punishDays -= pastDays;
	        if (punishDays < 0)
	            punishDays = 0;
	        pastDays = 0;
	        
	        EPlayerPrefs.SetInt ("punishDays", punishDays );
	    }
	    
		if ( pastDays >= 1 ) {
			coin = SaveData.loginBonusCoins;
            SaveData.AddCoinSave( coin );
            EPlayerPrefs.SetInt ("loginExp", EPlayerPrefs.GetInt ("exp") );
	    }
	    PlayerPrefs.Save();
	    
		Debug.Log("old "+new System.DateTime( old * 1000L * 1000L * 10L ) );
		Debug.Log("pastDays"+pastDays );
		Debug.Log("punishDays"+punishDays );
		
		return coin;
	}


	/// <summary>
	/// Starting from 0, the first two calls return true and the third returns false and resets the
	/// count; the counter is static and not stored.
	/// </summary>
	public static bool LifePlayable()
	{
		SaveData.life ++;
		if ( SaveData.life >= 3 )
		{
			SaveData.life = 0;
			return false;
		}
		return true;
	}

	public static void GameOverSave()
	{
		// A nonzero one-game key marks a result not yet saved; it is cleared before the save work.
		if ( Game.oneGameKey != 0 )
		{
			Game.ClearOneGameKey();
			if ( Game.hiscore < Game.score )
				SaveScore( Game.world, Game.score , Game.runnerType );
			GoogleManager.Hiscore( Game.world );
	        
			SaveData.AddCoinSave ( Game.coin );
			Game.coin = 0;
		    EPlayerPrefs.SetInt ("exp", EPlayerPrefs.GetInt("exp")+1 );
		    
			int n = EPlayerPrefs.GetInt( Runner.saveKeys[(int)Game.runnerType] );
			// Runner progress rises by one when the area reached is at least the stored value, or
			// when the area is -1.
			if ( Game.area >= n || Game.area == -1 )
			    EPlayerPrefs.SetInt( Runner.saveKeys[(int)Game.runnerType], n+1 );
		    
			PlayerPrefs.Save();
		}
	}

	public static void SaveScore( int world, int gameScore, Runner.Type runner )
	{
		// The runner type sits in the last two digits: score 1234 with runner 2 is stored as
		// 123402, and LoadScore divides back to 1234. The 73500 defaults read as 735.
		int saveScore = gameScore * SaveData.scoreDecimal + (int)runner;
		string  key = "score" + world;
		EPlayerPrefs.SetInt ( key, saveScore );
		Debug.Log ( "SaveScore "+key +"="+ saveScore );
	}

	public static int LoadScore( int world )
	{
		string key = "score" + world;
		int n = (EPlayerPrefs.GetInt( key )/SaveData.scoreDecimal);
		Debug.Log ( "LoadScore "+key +"="+ n );
		return n;
	}


	static int life;
	const  int lifeRecoverSec = 1800;
	const  int maxLife = 2;
	const  int punishTime = 10;
	const  int scoreDecimal = 100;
	const  int loginBonusCoins = 3000;
	const  int coinMax = 999999;
	const  int startCoins = 0;
}
