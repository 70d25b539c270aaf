using NCMB;
using UnityEngine;
using Xunit;

namespace Tests {
	public class TitleTests {
		const string link = "http://stages.example/smr.html?stg=";

		// Job 1: the first start writes the fresh save, the title shows it; a second start keeps it.
		[Fact]
		public void FirstStartWritesTheFreshSave() {
			using (var g = new GameRun()) {
				string s = g.Screen;
				Assert.Contains("scene TitleScene", s);
				Assert.Contains("HI-SCORE 735", s);
				Assert.Contains("labelCoin: 0", s);
				Assert.Contains("ver153", s);
				Assert.Equal(9f, EPlayerPrefs.GetFloat("version"));
				Assert.Equal(0, SaveData.GetCoin());
				for (int w = 0; w <= 10; w++) {
					Assert.Equal(735, SaveData.LoadScore(w));
				}
				Assert.Equal(1, EPlayerPrefs.GetInt(Runner.saveKeys[0]));
				Assert.Equal(0, EPlayerPrefs.GetInt(Runner.saveKeys[1]));
				// Nothing was migrated: no single-world score, no login flag of version 6.
				Assert.Null(EPlayerPrefs.GetString("score", null));
				Assert.Null(EPlayerPrefs.GetString("googleLogin", null));
				Assert.Equal(1, EJSaveData.GetInt("trapSwitch", 0));

				// A second start finds the save and writes nothing over it.
				SaveData.SetCoinSave(1234);
				SaveData.SaveScore(0, 2000, Runner.Type.Tee);
				g.Start();
				s = g.Screen;
				Assert.Contains("HI-SCORE 2000", s);
				Assert.Contains("labelCoin: 1234", s);

				// A device whose decimal mark is a comma reads the version alike.
				System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
				g.Do("scene TitleScene");
				Assert.Contains("labelVer: ver153\n", g.Screen);
			}
		}

		// Job 1: a link with a stage opens the shared-stage screens, and the stage itself once the
		// player has a name; an unknown stage's link is forgotten after its error.
		[Fact]
		public void LinkWithAStageOpensTheSharedStage() {
			using (var g = new GameRun(link + "nosuchstage")) {
				Assert.Contains("scene ShareStageScene", g.Screen);
				// A first-time player is asked for a name before anything else.
				g.Do("wait 2");
				Assert.Contains("panels panelName", g.Screen);
				g.Do("type inputName Ann\nclick OnClickNameOK\nwait 1");
				NCMBObject stage = SVStage.I.ShareUpload("Hill", 0, "153;4;3;1,1,1,1,0,248,0,249,0,0,0,0,;0;0;0;0", 0, null);
				g.Do("wait 1");

				g.Start(link + stage.ObjectId);
				g.Do("wait 2");
				string s = g.Screen;
				Assert.Contains("scene StagePreviewScene", s);
				Assert.Contains("Hill(Ann)", s);
				// Shown once, the link no longer redirects the title.
				g.Do("scene TitleScene");
				Assert.Contains("scene TitleScene", g.Screen);

				// An unknown stage shows its error once; the title then works again.
				g.Start(link + "nosuchstage");
				g.Do("wait 2");
				Assert.Contains("E404001", g.Screen);
				g.Do("click OnErrorOK\nclick OnClickBack\nwait 2");
				Assert.Contains("scene TitleScene", g.Screen);
			}
		}

		// Job 10: the leaderboard button with nobody signed in opens nothing and the title goes on.
		[Fact]
		public void LeaderboardWithNobodySignedIn() {
			using (var g = new GameRun()) {
				g.Do("click OnClickScore\nwait 1");
				Assert.Contains("scene TitleScene", g.Screen);
				Assert.Equal(0, EPlayerPrefs.GetInt("googleLogin", -1));
				// The next start does not try to sign in again.
				g.Start();
				Assert.False(GoogleManager.loginCalled);
				g.Do("click OnClickStagePlay");
				Assert.Contains("panels panelRunner", g.Screen);
			}
		}
	}
}
