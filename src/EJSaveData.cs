using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;
using UnityEngine;

/// <summary>
/// The second store: one dictionary kept as a JSON text in a single encrypted PlayerPrefs string.
/// Every Set writes it back to PlayerPrefs and every Get reads it from there, so values read back
/// at once; Save() writes PlayerPrefs to disk. Ints are kept as their text.
/// </summary>
public class EJSaveData {

	const string prefsKey = "ejdata";
	static readonly DataContractJsonSerializer json = new DataContractJsonSerializer( typeof(Dictionary<string,string>),
		new DataContractJsonSerializerSettings { UseSimpleDictionaryFormat = true } );

	public static bool ContainsKey( string key ) {
		return Load().ContainsKey( key );
	}

	public static string GetString( string key, string def ) {
		string v;
		return Load().TryGetValue( key, out v ) ? v : def;
	}

	// null removes the key, so it reads back as the caller's default.
	public static void SetString( string key, string v ) {
		var data = Load();
		if ( v == null ) {
			data.Remove( key );
		} else {
			data[key] = v;
		}
		Store( data );
	}

	public static int GetInt( string key, int def ) {
		int v;
		return int.TryParse( GetString( key, null ), out v ) ? v : def;
	}

	public static void SetInt( string key, int v ) {
		SetString( key, v.ToString() );
	}

	// The value comes first; a missing key counts as 0.
	public static void AddInt( int v, string key ) {
		SetInt( key, GetInt( key, 0 ) + v );
	}

	public static void Save() {
		PlayerPrefs.Save();
	}

	static Dictionary<string,string> Load() {
		string text = EPlayerPrefs.GetString( prefsKey, null );
		if ( text == null ) {
			return new Dictionary<string,string>();
		}
		using ( var ms = new MemoryStream( Encoding.UTF8.GetBytes( text ) ) ) {
			return (Dictionary<string,string>)json.ReadObject( ms );
		}
	}

	static void Store( Dictionary<string,string> data ) {
		using ( var ms = new MemoryStream() ) {
			json.WriteObject( ms, data );
			EPlayerPrefs.SetString( prefsKey, Encoding.UTF8.GetString( ms.ToArray() ) );
		}
	}
}
