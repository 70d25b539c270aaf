using System;
using UnityEngine.Advertisements;

/// <summary>
/// Video ads. Show calls back true when the video played to the end, false when it was skipped
/// or failed, and does nothing when no ad is ready.
/// </summary>
public class UnityAdsManager {

	static bool initialized;

	public static void Init() {
		if ( initialized ) {
			return;
		}
		Advertisement.Initialize( "YOUR_UNITYADS_GAME_ID" );
		initialized = true;
	}

	public static bool IsReady() {
		return Advertisement.IsReady();
	}

	public static void Show( Action<bool> onResult = null ) {
		if ( !IsReady() ) {
			return;
		}
		var options = new ShowOptions();
		options.resultCallback = (result) => {
			if ( onResult != null ) {
				onResult( result == ShowResult.Finished );
			}
		};
		Advertisement.Show( options );
	}
}
