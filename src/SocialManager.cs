using System.Collections;
using UnityEngine;

/// <summary>
/// Keeps the last screen capture for the goal and game-over screens, and shares a text through
/// a share URL.
/// </summary>
public class SocialManager {

	static Texture2D capture;

	public static bool Exists() {
		return capture != null;
	}

	public static void Capture() {
		capture = ScreenCapture.CaptureScreenshotAsTexture();
	}

	public static Texture Texture() {
		return capture;
	}

	public static void Share( string text ) {
		Application.OpenURL( "http://share.example/share?text=" + System.Uri.EscapeDataString( text ) );
	}

	// Waits one frame so the screen shows what is shared, then captures and shares.
	public static IEnumerator CaptureShare( string text ) {
		yield return null;
		Capture();
		Share( text );
	}
}
