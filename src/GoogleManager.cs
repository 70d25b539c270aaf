using UnityEngine;

/// <summary>
/// Sign-in, runner achievements and the per-world hi-score leaderboards. Reports and the
/// leaderboard are skipped while nobody is signed in.
/// </summary>
public class GoogleManager {

	// Set once the sign-in has been asked for; a sign-in that succeeds while it is still false
	// sends the hi-scores and opens the leaderboard itself.
	public static bool loginCalled;
	public static bool loginResult { get; private set; }

	// Signs in again at start only if the player signed in before.
	public static void RebootAutoLogin() {
		if ( EPlayerPrefs.GetInt( "googleLogin" ) != 0 ) {
			loginCalled = true;
			Login();
		}
	}

	public static void Login() {
		if ( Social.localUser.authenticated ) {
			loginResult = true;
			return;
		}
		Social.localUser.Authenticate( (success) => {
			loginResult = success;
			EPlayerPrefs.SetInt( "googleLogin", success ? 1 : 0 );
			PlayerPrefs.Save();
			if ( success && !loginCalled ) {
				loginCalled = true;
				HiscoreUpdateAll();
				ShowLeaderboard();
			}
		} );
	}

	public static void UnlockRunner( Runner.Type runner ) {
		if ( Social.localUser.authenticated ) {
			Social.ReportProgress( "YOUR_ACHIEVEMENT_ID_RUNNER" + (int)runner, 100.0, (success) => {} );
		}
	}

	public static void Hiscore( int world ) {
		if ( Social.localUser.authenticated ) {
			Social.ReportScore( SaveData.LoadScore( world ), "YOUR_LEADERBOARD_ID_WORLD" + world, (success) => {} );
		}
	}

	// Worlds 0 to 10, the score0..score10 keys.
	public static void HiscoreUpdateAll() {
		for ( int i = 0; i != 11; ++i ) {
			Hiscore( i );
		}
	}

	public static void ShowLeaderboard() {
		if ( Social.localUser.authenticated ) {
			Social.ShowLeaderboardUI();
		}
	}
}
