// Helpers for the tests of the shared-stage screens: the server start-up, stages stored through the
// game's own SVStage.ShareUpload, and look-ups on the server through the backend's SDK, as the game
// makes them.
using System.Collections.Generic;
using System.Text;
using NCMB;

namespace Tests {
	static class StageHelper {
		// Runs right and jumps onto the goal pole, as a player would; the goal waits 4 s before it leaves.
		public const string RunToGoal = "key RightArrow\nwait 11\nkey UpArrow\nwait 1\nunkey UpArrow\nunkey RightArrow\nwait 5";

		// Title, then the shared stages; a user without a name gives one.
		public static GameRun Enter(this GameRun g, string name = "Bob") {
			g.Do("click OnClickUsersWorld\nwait 1");
			if (SVUser.I.GetDisplayName() == "") {
				g.Do("type inputName " + name + "\nclick OnClickNameOK\nwait 1");
			}
			return g;
		}

		// The next start signs up as a new user, as on another device.
		public static GameRun NewDevice(this GameRun g) {
			EJSaveData.SetString("svid", null);
			EJSaveData.SetString("signUp", null);
			EJSaveData.Save();
			g.Start();
			return g;
		}

		// Sets a value of a stored object, as the service's console would.
		public static void Set(this GameRun g, string cls, string id, string key, object value) {
			var o = NCMBObject.CreateWithoutData(cls, id);
			o[key] = value;
			o.SaveAsync();
			g.Do("frames 1");
		}

		public static NCMBObject Fetch(this GameRun g, string cls, string id) {
			var o = NCMBObject.CreateWithoutData(cls, id);
			o.FetchAsync(null);
			g.Do("frames 1");
			return o;
		}

		// The user's stages, newest first.
		public static List<NCMBObject> Stages(this GameRun g, NCMBObject userClass) {
			var found = new List<NCMBObject>();
			var q = new NCMBQuery<NCMBObject>("StageClass");
			q.WhereEqualTo("userClass", userClass);
			q.OrderByDescending("createDate");
			q.FindAsync((list, e) => found.AddRange(list));
			g.Do("frames 1");
			return found;
		}

		// The editor's default stage (floor on rows 0-1, start at (3,3), goal at (60,2)) with one more
		// chip at (8,5), and a test clear at the goal.
		public static string StageData(Map.Chip chip = Map.Chip.None) {
			var csv = new StringBuilder();
			for (int iy = 0; iy < 6; iy++) {
				for (int ix = 0; ix < 64; ix++) {
					Map.Chip c = iy < 2 ? Map.Chip.Floor : ix == 3 && iy == 3 ? Map.Chip.StartPoint : ix == 60 && iy == 2 ? Map.Chip.GoalPoint : ix == 8 && iy == 5 ? chip : Map.Chip.None;
					csv.Append((int)c).Append(',');
				}
			}
			string chips = csv.ToString();
			return "153;64;6;" + chips + ";0;0;0;0;960,32,12000," + EditMap.GetStageHash(chips);
		}

		// Shares a stage as the signed-in user through SVStage.ShareUpload, then stores its counts and
		// the hot, hard and fame figures that SVStage works out from them.
		public static NCMBObject Share(this GameRun g, string title, string data = null, long plays = 0, long clears = 0, long players = 0, long likes = 0, long hot1K = 1000) {
			NCMBObject o = SVStage.I.ShareUpload(title, 0, data ?? StageData(), 0, null);
			g.Do("frames 3");
			o["plays"] = plays;
			o["clears"] = clears;
			o["players"] = players;
			o["likes"] = likes;
			o["hot1K"] = hot1K;
			SVStage.I.GetHardRate(o);
			SVStage.I.GetFamePoint(o);
			o.SaveAsync();
			g.Do("frames 1");
			return o;
		}
	}
}
