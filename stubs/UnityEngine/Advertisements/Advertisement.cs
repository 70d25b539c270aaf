// Stand-in for the Unity engine: UnityEngine.Advertisements (Unity Ads). No ad is shown: once
// initialised an ad is ready while the network is reachable, and showing one reports Finished on the
// next frame.
namespace UnityEngine.Advertisements {
	public static class Advertisement {
		static bool initialized;

		public static void Initialize(string gameId) {
			initialized = true;
		}

		public static bool IsReady() {
			return initialized && Application.internetReachability != NetworkReachability.NotReachable;
		}

		public static void Show(ShowOptions options) {
			System.Action<ShowResult> callback = options != null ? options.resultCallback : null;
			if (callback != null)
				EngineHost.Later(() => callback(ShowResult.Finished));
		}
	}
}
