using UnityEngine;

/// <summary>
/// Transform and logging helpers.
/// </summary>
public static class Util {
	// Uniform x/y scale.
	public static void SetS( Transform t, float s ) {
		t.localScale = new Vector3( s, s, t.localScale.z );
	}

	public static void SetSX( Transform t, float x ) {
		Vector3 s = t.localScale;
		s.x = x;
		t.localScale = s;
	}

	public static void SetSY( Transform t, float y ) {
		Vector3 s = t.localScale;
		s.y = y;
		t.localScale = s;
	}

	// World x/y; z is kept.
	public static void SetP2( Transform t, Vector2 p ) {
		t.position = new Vector3( p.x, p.y, t.position.z );
	}

	// Local x/y; z is kept.
	public static void SetLP2( Transform t, float x, float y ) {
		t.localPosition = new Vector3( x, y, t.localPosition.z );
	}

	public static void AddPY( Transform t, float dy ) {
		Vector3 p = t.position;
		p.y += dy;
		t.position = p;
	}

	// Logs msg as an error when cond is true, then goes on.
	public static void Error( bool cond, string msg ) {
		if ( cond ) {
			Debug.LogError( msg );
		}
	}

	public static string StringArray2Csv( string[] array ) {
		return string.Join( ",", array );
	}
}
