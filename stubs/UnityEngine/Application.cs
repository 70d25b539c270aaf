// Stand-in for the Unity engine: Application. The host may set what the device would tell; opening a
// URL and quitting are written to standard output.
using System;
using System.IO;

namespace UnityEngine {
	public static class Application {
		public static int targetFrameRate { get; set; }
		public static string version { get; set; } = "14.0";
		public static string absoluteURL { get; set; } = "";
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;

		// The folder named by GAME_DATA, else "data" under the current directory; made when missing.
		public static string persistentDataPath {
			get {
				string path = Environment.GetEnvironmentVariable("GAME_DATA");
				if (string.IsNullOrEmpty(path))
					path = "data";
				path = Path.GetFullPath(path);
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static void OpenURL(string url) {
			Console.Out.WriteLine("OpenURL " + url);
		}

		public static void Quit() {
			Console.Out.WriteLine("Quit");
		}
	}
}
