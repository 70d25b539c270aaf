using NCMB;
using Xunit;

namespace Tests {
	public class ServerTests {
		[Fact]
		public void StartUpSignsUpThenLogsIn() {
			using (var g = new GameRun()) {
				// Offline: the error, and its OK tries again.
				g.Do("offline\nclick OnClickUsersWorld\nwait 1");
				Assert.Contains("textError: ERROR 0", g.Screen);
				g.Do("online\nclick OnErrorOK\nwait 1");
				Assert.Contains("panels panelName", g.Screen);
				Assert.Equal(3, EJSaveData.GetInt("signUp", 0));
				Assert.Equal(EJSaveData.GetString("svid", ""), NCMBUser.CurrentUser.UserName);
				// The password is a random one kept in the save.
				Assert.Equal(32, EJSaveData.GetString("svpass", "").Length);
				string me = SVUser.I.GetUserClass().ObjectId;
				Assert.Equal(0L, g.Fetch("UserClass", me)["loginTimes"]);
				Assert.Equal(24, SVInfo.I.HoursOfUploadLimit());

				// The next start logs in as the same user.
				g.Start();
				g.Do("click OnClickUsersWorld\nwait 1");
				Assert.Contains("panels panelName", g.Screen);
				Assert.Equal(me, SVUser.I.GetUserClass().ObjectId);
				Assert.Equal(1L, g.Fetch("UserClass", me)["loginTimes"]);

				// A newer version on the server: the update message, whose OK opens the store.
				g.Set("classMatchVersion", "rVEh9iaQyz2pG547", "ver", 160);
				g.Start();
				g.Do("click OnClickUsersWorld\nwait 1");
				Assert.Contains("textResult: A new version is out.", g.Screen);
				Assert.DoesNotContain("panelName", g.Screen);
				g.Do("click OnResultOK");
				Assert.Contains("OpenURL https://store.example/android/app\nQuit", g.Output);
			}
		}

		[Fact]
		public void DisplayNameIsSavedToTheUser() {
			using (var g = new GameRun()) {
				g.Do("click OnClickUsersWorld\nwait 1\nclick OnClickNameOK");
				Assert.Contains("textResult: Please enter your name.", g.Screen);
				g.Do("click OnResultOK\ntype inputName Bob\nclick OnClickNameOK\nwait 1");
				string s = g.Screen;
				Assert.Contains("textName: Bob", s);
				Assert.Contains("panels panelWorld", s);
				Assert.Equal("Bob", g.Fetch("UserClass", SVUser.I.GetUserClass().ObjectId)["displayName"]);
			}
		}
	}
}
