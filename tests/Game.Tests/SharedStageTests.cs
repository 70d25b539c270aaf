/*
 * Tests for shared stages, run through a GameRun harness that plays text scripts of clicks,
 * typing, touches, frames and waits against the game and a server. Stages and server fields are
 * seeded with Share and Set; results are read back as screen text, and server objects with Fetch
 * and Stages. Rows reduces the screen to the titles of the listed stages, in order, so that list
 * order can be compared as one string. FourStages sets a page size of two before entering, and the
 * browse and preview tests rely on it, since each scroll should add exactly one more page.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using NCMB;
using Xunit;

namespace Tests {
	public class SharedStageTests {
		/// <summary>
		/// Clicks upload, then gives the game three frames before the test reads the result panel.
		/// </summary>
		const string Upload = "click OnClickMakeUpload\nframes 3";

		// The stage rows on the screen, in order.
		static string Rows(GameRun g) {
			var titles = new List<string>();
			// The greedy group takes everything between "  name: " and the last "(" on one line,
			// so "  name: My First Stage(Bob)" gives "My First Stage".
			foreach (Match m in Regex.Matches(g.Screen, @"  name: (.*)\(")) {
				titles.Add(m.Groups[1].Value);
			}
			// Titles are joined by single spaces. A screen with no rows gives "", and titles that
			// contain spaces run together, as in "Blue Cave Red Cave".
			return string.Join(" ", titles);
		}

		// Four stages by Bob, oldest first, two to a page; Beta is unfair (a hidden cube).
		static Dictionary<string, NCMBObject> FourStages(GameRun g) {
			// findLimit is set on the server before Enter, and the lists are then checked to show
			// two stages before each scroll.
			g.Set("GameInfo", "lMj0pqHf4FrqoXJE", "findLimit", 2);
			g.Enter();
			// The stages are created in this order, so Recent lists them as Beta Delta Gamma
			// Alpha. Their hot1K values rank Hot as Beta, Delta, Alpha, Gamma. Only Beta is built
			// from stage data holding a hidden cube.
			return new Dictionary<string, NCMBObject> {
				{ "Alpha", g.Share("Alpha", plays: 40, clears: 20, likes: 100, hot1K: 1000) },
				{ "Gamma", g.Share("Gamma", plays: 40, clears: 2, hot1K: 500) },
				{ "Delta", g.Share("Delta", plays: 10, clears: 8, players: 150, likes: 60, hot1K: 2000) },
				{ "Beta", g.Share("Beta", StageHelper.StageData(Map.Chip.HiddenCube), plays: 10, clears: 9, hot1K: 3000) },
			};
		}

		[Fact]
		public void UploadChecksThenStoresTheStage() {
			using (var g = new GameRun()) {
				// The editor gets two touches, is saved, and is uploaded with no title, so the
				// first check to fail is the missing title.
				g.Enter().Do("click OnClickMake\nclick OnClickMakeEdit\ntouch 112 30\nframes 2\nuntouch\ntouch -40 -16\nframes 2\nuntouch\nclick OnClickSave\n" + Upload);
				Assert.Contains("textResult: Please enter a world name.", g.Screen);
				// With a title but no test clear, the next check refuses the upload.
				g.Do("click OnResultOK\ntype inputTitle My First Stage\n" + Upload);
				Assert.Contains("textResult: Clear the stage yourself before uploading.", g.Screen);

				// A stage changed after its test clear (a coin in place of the first floor tile).
				g.Do("click OnResultOK\nclick OnClickMakeTestPlay\n" + StageHelper.RunToGoal);
				// editdata is ';'-separated, and its fourth field is the chip list. Prefixing its
				// first character with "128" changes the first chip value, so the saved clear no
				// longer matches the chips.
				string[] data = EJSaveData.GetString("editdata", "").Split(';');
				data[3] = "128" + data[3].Substring(1);
				EJSaveData.SetString("editdata", string.Join(";", data));
				g.Do(Upload);
				Assert.Contains("textResult: Clear the stage yourself before uploading.", g.Screen);
				// The failed check also drops the stale test clear, so a new test play is needed.
				Assert.Null(EJSaveData.GetString("editTestClear", null));

				g.Do("click OnResultOK\nclick OnClickMakeTestPlay\n" + StageHelper.RunToGoal + "\n" + Upload);
				Assert.Contains("panelMakeConfirm", g.Screen);
				// The uploaded stageData should be the draft followed by its test clear, joined by
				// ';'.
				string stageData = EJSaveData.GetString("editdata", "") + ";" + EJSaveData.GetString("editTestClear", "");
				g.Do("click OnClickMakeConfirmOK\nwait 1");
				Assert.Contains("textResult: Upload done!", g.Screen);
				g.Do("click OnResultOK\nwait 2");
				string s = g.Screen;
				Assert.Contains("scene StagePreviewScene", s);
				Assert.Contains("name: My First Stage(Bob)", s);
				List<NCMBObject> mine = g.Stages(SVUser.I.GetUserClass());
				Assert.Single(mine);
				NCMBObject o = mine[0];
				Assert.Equal("My First Stage", o["title"]);
				Assert.Equal(stageData, o["stageData"]);
				// matchText is the title followed by the creator's name, both in lower case.
				Assert.Equal("my first stage bob", o["matchText"]);
				Assert.Equal(true, o["fair"]);
				Assert.Equal(false, o["autoRun"]);
				Assert.Equal(1000L, o["hot1K"]);
				// A finished upload empties the draft and counts it in editNumber.
				Assert.Equal("", EJSaveData.GetString("editdata", null));
				Assert.Equal(1, EJSaveData.GetInt("editNumber", 0));

				// The same draft again, the same day.
				EJSaveData.SetString("editdata", stageData.Substring(0, stageData.LastIndexOf(';')));
				EJSaveData.SetString("editTestClear", stageData.Substring(stageData.LastIndexOf(';') + 1));
				g.Do("click OnClickBack\nclick OnClickBack\nclick OnClickMake\ntype inputTitle Again\n" + Upload);
				Assert.Contains("textResult: You can upload only once a day.", g.Screen);
				Assert.Single(g.Stages(SVUser.I.GetUserClass()));
			}
		}

		[Fact]
		public void BrowseListsInOrderPageByPage() {
			using (var g = new GameRun()) {
				Dictionary<string, NCMBObject> st = FourStages(g);
				// Hot opens the first stage's preview; back shows the list, a scroll the next page.
				g.Do("click OnClickWorldHot\nwait 1");
				// Hot opens a preview of the top stage, so only one row shows until back.
				Assert.Equal("Beta", Rows(g));
				g.Do("click OnClickBack");
				Assert.Equal("Beta Delta", Rows(g));
				Assert.Contains("textList: Hot stages", g.Screen);
				g.Do("click OnScroll\nwait 1");
				Assert.Equal("Beta Delta Alpha Gamma", Rows(g));
				g.Do("click OnClickBack\nclick OnClickWorldRecent\nwait 1\nclick OnClickBack\nclick OnScroll\nwait 1");
				// Recent is newest first, the reverse of creation order.
				Assert.Equal("Beta Delta Gamma Alpha", Rows(g));

				// The trap switch off hides the unfair stage.
				g.Do("click OnClickBack\nclick OnClickWorldTrapSwitch");
				Assert.Contains("textResult: Trap stages are hidden.", g.Screen);
				g.Do("click OnResultOK\nclick OnClickWorldFame\nwait 1\nclick OnClickBack\nclick OnScroll\nwait 1");
				// With the trap switch off, Beta drops out of every list that follows except My
				// stages.
				Assert.Equal("Alpha Gamma Delta", Rows(g));
				g.Do("click OnClickBack\nclick OnClickWorldHard\nwait 1\nclick OnClickBack\nclick OnScroll\nwait 1");
				// Gamma, with 2 clears in 40 plays, ranks as the hardest stage.
				Assert.Equal("Gamma Alpha Delta", Rows(g));

				// The creator of the stage in the preview.
				g.Do("click OnTapPlay 2");
				Assert.Equal("Alpha", Rows(g));
				g.Do("click OnTapCreator\nwait 1");
				Assert.Contains("textList: Bob", g.Screen);
				// The creator's list is newest first, and Beta is still hidden.
				Assert.Equal("Delta Gamma", Rows(g));
				g.Do("click OnScroll\nwait 1");
				Assert.Equal("Delta Gamma Alpha", Rows(g));

				// My stages: the unfair one too.
				g.Do("click OnClickBack\nclick OnClickWorldSelf\nwait 1");
				Assert.Contains("textList: My stages", g.Screen);
				// My stages still lists Beta although the trap switch is off.
				Assert.Equal("Beta Delta", Rows(g));

				// Favourites: none yet; then the latest like first, an unliked stage left out.
				g.Do("click OnClickBack\nclick OnClickWorldFavorite\nwait 1");
				Assert.Equal("", Rows(g));
				NCMBObject me = SVUser.I.GetUserClass();
				// A "-" prefix marks a removed like, so Delta is left out. Gamma is added last and
				// is listed first.
				me.AddRangeUniqueToList("historyLike", new[] { st["Alpha"].ObjectId, "-" + st["Delta"].ObjectId, st["Gamma"].ObjectId });
				me.SaveAsync();
				g.Do("click OnClickBack\nclick OnClickWorldFavorite\nwait 1");
				Assert.Contains("textList: Liked stages", g.Screen);
				Assert.Equal("Gamma Alpha", Rows(g));
			}
		}

		[Fact]
		public void SearchFindsTitlesAndCreators() {
			using (var g = new GameRun()) {
				g.Enter();
				g.Share("Red Cave");
				g.Share("Blue Cave");
				g.Share("Red Sky");
				// The search "cave" matches both caves, newest first. Extra spaces and capitals in
				// "Red  CAVE" do not stop a match. "bob" matches every stage through the creator
				// name in matchText.
				g.Do("click OnClickWorldSearch\nwait 1\ntype inputSearchWord cave\nclick OnClickRegex\nwait 1");
				Assert.Contains("panels panelSearch", g.Screen);
				Assert.Equal("Blue Cave Red Cave", Rows(g));
				g.Do("type inputSearchWord Red  CAVE\nclick OnClickRegex\nwait 1");
				Assert.Equal("Red Cave", Rows(g));
				g.Do("type inputSearchWord bob\nclick OnClickRegex\nwait 1");
				Assert.Equal("Red Sky Blue Cave Red Cave", Rows(g));
			}
		}

		[Fact]
		public void PreviewWalksTheList() {
			using (var g = new GameRun()) {
				FourStages(g);
				// Recent opens the preview of Beta, and Next steps through the list in its order.
				g.Do("click OnClickWorldRecent\nwait 1\nclick OnClickNext\nwait 1");
				Assert.Equal("Delta", Rows(g));
				g.Do("click OnClickNext\nwait 1\nclick OnClickNext\nwait 1");
				Assert.Equal("Alpha", Rows(g));
				g.Do("click OnClickPrev\nwait 1");
				Assert.Equal("Gamma", Rows(g));
				// Past the last stage, back to the first.
				g.Do("click OnClickNext\nwait 1\nclick OnClickNext\nwait 1");
				Assert.Equal("Beta", Rows(g));
				g.Do("click OnClickPrev\nwait 1");
				Assert.Equal("Beta", Rows(g));
				g.Do("click OnClickBack");
				Assert.Contains("textList: New stages", g.Screen);
				// Walking past the first page also loaded the second, so back shows all four rows.
				Assert.Equal("Beta Delta Gamma Alpha", Rows(g));
			}
		}

		[Fact]
		public void LikeCountsOnce() {
			using (var g = new GameRun()) {
				// Bob shares the stage. A second device then enters as Carol, who plays the stage
				// and likes it.
				string id = g.Enter().Share("Hill").ObjectId;
				// Carol plays Bob's stage (the like button shows after a play), then likes it.
				g.NewDevice().Enter("Carol").Do("click OnClickWorldRecent\nwait 1\nclick OnClickPlay\nwait 1\nclick OnClickUsersExit\nclick OnClickLike\nwait 1");
				NCMBObject o = g.Fetch("StageClass", id);
				Assert.Equal(1L, o["likes"]);
				Assert.Equal(1200L, o["hot1K"]);  // 1000 + 1000 x 0.2 for a new user
				Assert.Contains(id, SVUser.I.GetLikes());

				// Liked: the button asks before it unlikes; a like again does not count again.
				g.Do("click OnClickLike");
				Assert.Contains("panelConfirm", g.Screen);
				g.Do("click OnClickConfirmRemoveLikeOK\nwait 1");
				Assert.DoesNotContain(id, SVUser.I.GetLikes());
				Assert.Contains("-" + id, SVUser.I.GetLikes());
				g.Do("click OnClickLike\nwait 1");
				Assert.Contains(id, SVUser.I.GetLikes());
				Assert.DoesNotContain("-" + id, SVUser.I.GetLikes());
				o = g.Fetch("StageClass", id);
				Assert.Equal(1L, o["likes"]);
				Assert.Equal(1200L, o["hot1K"]);
				Assert.Contains(id, g.Fetch("UserClass", SVUser.I.GetUserClass().ObjectId).GetStrings("historyLike"));
			}
		}

		[Fact]
		public void PlayPaysAndRecordsTheClear() {
			using (var g = new GameRun()) {
				string id = g.Enter().Share("Hill", plays: 100, clears: 1, likes: 100).ObjectId;
				// Fame 0.5 + 0.99 + 0.5 + 0.2 = 2.19: 300 x 0.845, to tens below.
				g.Do("click OnClickWorldRecent\nwait 1");
				Assert.Contains("textPlay: 250 Play", g.Screen);
				// Short of coins: the ad offer pays them.
				g.Do("click OnClickPlay");
				Assert.Contains("panelConfirmUnityAds", g.Screen);
				g.Do("click OnClickConfirmUnityAdsYes\nwait 1");
				// Both coin checks follow the price of 250: 2151 after the ad, then 1901 once the
				// play is paid.
				Assert.Equal(2151, SaveData.GetCoin());
				g.Do("click OnClickPlay\nwait 1");
				Assert.Equal(1901, SaveData.GetCoin());
				// The play screen reports the world as -1.
				Assert.Contains("world -1 ", g.Screen);
				// 101 plays: 2 x 101; 2 clears: 200 x (1 - 2/101)^12 = 157, to the nearest ten.
				g.Do(StageHelper.RunToGoal);
				Assert.Contains("textResult: You got the best score! |  | HI-SCORE BONUS 202 COINS! | CLEAR BONUS 160 COINS!", g.Screen);
				g.Do("click OnResultOK\nclick OnClickReviewNo");
				// Both bonuses are paid once the result and the review prompt are closed.
				Assert.Equal(1901 + 202 + 160, SaveData.GetCoin());
				NCMBObject o = g.Fetch("StageClass", id);
				// The finished play adds 1 to plays, players and clears: 100 to 101, 0 to 1 and 1
				// to 2.
				Assert.Equal(new[] { 101L, 1L, 2L }, new[] { (long)o["plays"], (long)o["players"], (long)o["clears"] });
				Assert.True((long)o["topScore"] > 0);
				Assert.Equal("Bob", o["topScoreName"]);
			}
		}
	}
}
