using System.Collections.Generic;
using NCMB;
using Xunit;

namespace Tests {
	// The server rules, with the seed's GameInfo: fame weights like 1, hard 1, base 1, god 1, fair
	// 0.2, ban 0.1; stage price up to 300 between fame 0.5 and 2.5.
	public class ServerRuleTests {
		static NCMBObject Stage(long plays, long clears, long players = 0, long likes = 0, bool fair = true, string id = "s1") {
			var o = NCMBObject.CreateWithoutData("StageClass", id);
			o["plays"] = plays;
			o["clears"] = clears;
			o["players"] = players;
			o["likes"] = likes;
			o["fair"] = fair;
			o["hot1K"] = 1000L;
			o["hardRate100K"] = 0L;
			return o;
		}

		// SVStage's current stage.
		static SVStage On(NCMBObject o) {
			SVStage.I.list = new List<NCMBObject> { o };
			SVStage.I.index = 0;
			return SVStage.I;
		}

		[Fact]
		public void RatesFameAndPrice() {
			using (var g = new GameRun()) {
				g.Set("UserClass", "tk1HHunja70bCxQh", "historyLike", new[] { "0", "god" });
				g.Enter();
				SVStage s = SVStage.I;
				// Clears and plays count at least 1; the rate is at most 1.
				Assert.Equal(1f, s.ClearRate(Stage(0, 0)));
				Assert.Equal(0.25f, s.ClearRate(Stage(4, 1)));
				Assert.Equal(1f, s.ClearRate(Stage(4, 9)));
				Assert.Equal(0.25f, s.LikeRate(Stage(0, 0, 20, 5)));
				Assert.Equal(1f, s.LikeRate(Stage(0, 0, 0, 3)));

				NCMBObject o = Stage(4, 1, 100, 100);
				Assert.Equal(0.75f, s.GetHardRate(o));
				Assert.Equal(75000L, o["hardRate100K"]);
				// likes/max(players,200) + hard + min(likes/200,1) + fair 0.2
				Assert.Equal(1.95f, s.GetFamePoint(o), 4);
				Assert.Equal(1950000L, o["fame1M"]);
				Assert.Equal(1.75f, s.GetFamePoint(Stage(4, 1, 100, 100, false)), 4);
				Assert.Equal(2.95f, s.GetFamePoint(Stage(4, 1, 100, 100, id: "god")), 4);
				o["hot1K"] = -1L;
				Assert.Equal(0.195f, s.GetFamePoint(o), 4);

				// Floored to tens.
				Assert.Equal(0, SVInfo.I.StagePrice(0.5f));
				Assert.Equal(150, SVInfo.I.StagePrice(1.5f));
				Assert.Equal(100, SVInfo.I.StagePrice(1.2f));
				Assert.Equal(300, SVInfo.I.StagePrice(4f));
			}
		}

		[Fact]
		public void ClearAndHiScoreBonuses() {
			using (var g = new GameRun()) {
				g.Enter();
				// 200 x (1 - 0.05)^12 = 108, to the nearest ten.
				Assert.Equal(110, On(Stage(20, 1)).CalcClearBonusCoin(5, null));
				// An easy stage: 100 for a play of 15 s or more, nothing for the stage cleared last.
				Assert.Equal(100, On(Stage(10, 10)).CalcClearBonusCoin(15, null));
				Assert.Equal(0, On(Stage(10, 10)).CalcClearBonusCoin(14, null));
				Assert.Equal(0, On(Stage(20, 1)).CalcClearBonusCoin(30, "s1"));
				// 2 a play, from 100 to 2000.
				Assert.Equal(100, On(Stage(40, 1)).CalcHiscoreBonusCoin());
				Assert.Equal(1200, On(Stage(600, 1)).CalcHiscoreBonusCoin());
				Assert.Equal(2000, On(Stage(5000, 1)).CalcHiscoreBonusCoin());
			}
		}

		[Fact]
		public void SearchWords() {
			Assert.Equal("red,cave", SVRegex.GetCsvSearchword(" Red  CAVE "));
			Assert.Equal("red,cave", SVRegex.GetCsvSearchword("red　cave"));
			Assert.Equal("a,b,c,d", SVRegex.GetCsvSearchword("a.b*c,(d)"));
			Assert.Equal("", SVRegex.GetCsvSearchword(" ? "));
		}
	}
}
