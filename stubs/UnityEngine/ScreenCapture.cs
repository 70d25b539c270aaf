// Stand-in for the Unity engine: UnityEngine.ScreenCapture. Nothing is drawn, so a capture is blank.
namespace UnityEngine {
	public static class ScreenCapture {
		public static Texture2D CaptureScreenshotAsTexture() {
			return new Texture2D(Screen.width, Screen.height);
		}
	}
}
