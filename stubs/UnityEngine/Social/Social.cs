// Stand-in for the Unity engine: UnityEngine.Social (sign-in, leaderboards, achievements). Nobody is
// signed in: every report answers false, on the next frame.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine {
	public static class Social {
		static readonly ILocalUser user = new LocalUser();

		public static ILocalUser localUser { get { return user; } }

		public static void ReportScore(long score, string board, Action<bool> callback) {
			LocalUser.Answer(callback);
		}

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) {
			LocalUser.Answer(callback);
		}

		public static void ShowLeaderboardUI() {}
	}
}
