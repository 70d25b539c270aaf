using UnityEngine;

/// <summary>
/// The stage id of the link that opened the game: the stg= value of the share URL
/// (".../smr.html?stg=<objectId>"), or null. Read from Application.absoluteURL when first asked
/// and again whenever another link arrives.
/// </summary>
public class MyUrlReceiver {

	static string url;
	static string id;

	public static string stageID {
		get {
			if ( Application.absoluteURL != url ) {
				url = Application.absoluteURL;
				id = StageIDOf( url );
			}
			return id;
		}
		set {
			url = Application.absoluteURL;
			id = value;
		}
	}

	static string StageIDOf( string link ) {
		int i = string.IsNullOrEmpty( link ) ? -1 : link.IndexOf( "stg=" );
		if ( i < 0 ) {
			return null;
		}
		string s = link.Substring( i + 4 ).Split( '&', '#' )[0];
		return s.Length == 0 ? null : System.Uri.UnescapeDataString( s );
	}
}
