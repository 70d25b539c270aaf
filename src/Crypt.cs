using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// AES-128 with a 16-character key, text in and Base64 text out. SaveData sets the install key
/// through SetKey16; EPlayerPrefs passes its own key.
/// </summary>
public class Crypt {

	static byte[] key;
	// A fixed IV, so the same text under the same key always gives the same cipher text.
	static readonly byte[] iv = Encoding.UTF8.GetBytes( "7Hq!c2Lx9@Vb4Nw0" );

	public static void SetKey16( string key16 ) {
		key = Encoding.UTF8.GetBytes( key16 );
	}

	public static string Encrypt( string text ) {
		return Encrypt( text, key );
	}

	public static string Decrypt( string text ) {
		return Decrypt( text, key );
	}

	public static string Encrypt( string text, byte[] key16 ) {
		using ( Aes aes = Aes.Create() )
		using ( ICryptoTransform t = aes.CreateEncryptor( key16, iv ) ) {
			byte[] b = Encoding.UTF8.GetBytes( text );
			return Convert.ToBase64String( t.TransformFinalBlock( b, 0, b.Length ) );
		}
	}

	// null when the text is missing or was not encrypted under this key.
	public static string Decrypt( string text, byte[] key16 ) {
		if ( string.IsNullOrEmpty( text ) ) {
			return null;
		}
		try {
			using ( Aes aes = Aes.Create() )
			using ( ICryptoTransform t = aes.CreateDecryptor( key16, iv ) ) {
				byte[] b = Convert.FromBase64String( text );
				return Encoding.UTF8.GetString( t.TransformFinalBlock( b, 0, b.Length ) );
			}
		} catch ( Exception ) {
			return null;
		}
	}
}
