using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>
/// PlayerPrefs with keys and values encrypted under a fixed key of its own, so it works before
/// the install key is set. Every Set writes through to PlayerPrefs at once; the callers save with
/// PlayerPrefs.Save(). A missing key gives the default, or 0.
/// </summary>
public class EPlayerPrefs {

	static readonly byte[] key = Encoding.UTF8.GetBytes( "e7Pp{Q2w!zK9rs4M" );

	public static int GetInt( string name, int def = 0 ) {
		int v;
		return int.TryParse( GetString( name, null ), NumberStyles.Integer, CultureInfo.InvariantCulture, out v ) ? v : def;
	}

	public static void SetInt( string name, int v ) {
		SetString( name, v.ToString( CultureInfo.InvariantCulture ) );
	}

	public static float GetFloat( string name, float def = 0f ) {
		float v;
		return float.TryParse( GetString( name, null ), NumberStyles.Float, CultureInfo.InvariantCulture, out v ) ? v : def;
	}

	public static void SetFloat( string name, float v ) {
		SetString( name, v.ToString( "R", CultureInfo.InvariantCulture ) );
	}

	public static string GetString( string name, string def ) {
		string v = Crypt.Decrypt( PlayerPrefs.GetString( Crypt.Encrypt( name, key ), "" ), key );
		return v ?? def;
	}

	public static void SetString( string name, string v ) {
		PlayerPrefs.SetString( Crypt.Encrypt( name, key ), Crypt.Encrypt( v, key ) );
	}
}
