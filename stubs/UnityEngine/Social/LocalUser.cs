// Stand-in for the Unity engine: the local user of UnityEngine.Social, who never gets signed in.
using System;

namespace UnityEngine.SocialPlatforms {
	class LocalUser : ILocalUser {
		public bool authenticated { get { return false; } }

		public void Authenticate(Action<bool> callback) {
			Answer(callback);
		}

		// Calls back false on the next frame.
		internal static void Answer(Action<bool> callback) {
			if (callback != null)
				EngineHost.Later(() => callback(false));
		}
	}
}
