// Stand-in for the Unity engine: UnityEngine.SceneManagement. A scene is only a name: LoadScene takes
// effect at the end of the frame, when every object not kept by DontDestroyOnLoad is destroyed and
// sceneLoaded is raised for the host to build the new scene.
using System;

namespace UnityEngine.SceneManagement {
	public struct Scene {
		readonly string m_Name;

		internal Scene(string name) {
			m_Name = name;
		}

		public string name {
			get { return m_Name; }
		}
	}

	public enum LoadSceneMode {
		Single
	}

	public static class SceneManager {
		internal static string active = "";
		internal static string pending;

		public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

		public static void LoadScene(string sceneName) {
			pending = sceneName;
		}

		public static Scene GetActiveScene() {
			return new Scene(active);
		}

		internal static void RaiseLoaded() {
			if (sceneLoaded == null)
				return;
			foreach (Delegate d in sceneLoaded.GetInvocationList()) {
				try {
					((UnityEngine.Events.UnityAction<Scene, LoadSceneMode>)d)(new Scene(active), LoadSceneMode.Single);
				} catch (Exception e) {
					EngineHost.Report(e);
				}
			}
		}

		internal static void Clear() {
			active = "";
			pending = null;
			sceneLoaded = null;
		}
	}
}

namespace UnityEngine.Events {
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}
