using UnityEngine;
using Xunit;

namespace Tests {
	public class ShopTests {
		// Job 2: an owned runner is chosen, a locked one bought when the coins suffice, refused with
		// the ad offer when they don't; the finished ad pays 2000.
		[Fact]
		public void PickOrBuyARunner() {
			using (var g = new GameRun()) {
				SaveData.SetCoinSave(5000);
				g.Do("click OnClickStagePlay");
				Assert.Contains("Guy.L | Runs faster and jumps higher. | 4004 C", g.Screen);

				g.Do("click OnClickRunnerGuyL");
				string s = g.Screen;
				Assert.Equal(996, SaveData.GetCoin());
				Assert.Equal(1, EPlayerPrefs.GetInt(Runner.saveKeys[1]));
				Assert.Contains("higher. | LV 1", s);
				Assert.Contains("labelCoin: C 996", s);
				Assert.Contains("panels panelRunner", s);

				// Short of coins: nothing bought, the ad offer opens; its finished ad pays 2000.
				g.Do("click OnClickRunnerMrTee");
				Assert.Contains("panelConfirm", g.Screen);
				Assert.Equal(996, SaveData.GetCoin());
				Assert.Equal(0, EPlayerPrefs.GetInt(Runner.saveKeys[2]));
				g.Do("click OnClickConfirmYes\nframes 2");
				Assert.Equal(2996, SaveData.GetCoin());
				Assert.DoesNotContain("panelConfirm", g.Screen);
				Assert.Contains("labelCoin: C 2996", g.Screen);

				// The seventh runner is sold too.
				SaveData.SetCoinSave(5000);
				g.Do("click OnClickRunnerHST");
				Assert.Equal(996, SaveData.GetCoin());
				Assert.Equal(1, EPlayerPrefs.GetInt(Runner.saveKeys[6]));
				SaveData.SetCoinSave(2996);

				// The bought runner is owned now: a tap chooses it and opens the worlds.
				g.Do("click OnClickRunnerGuyL");
				Assert.Equal(Runner.Type.GuyL, Game.runnerType);
				Assert.Equal(2996, SaveData.GetCoin());
				Assert.Contains("panels panelWorldSelect", g.Screen);
			}
		}

		// Job 3: a world, boosts at their price with one weapon at a time; the start passes them on
		// with 3 lives, or 9 in world 10.
		[Fact]
		public void ChooseAWorldAndBuyBoosts() {
			using (var g = new GameRun()) {
				SaveData.SetCoinSave(10000);
				EPlayerPrefs.SetInt("exp", 12);
				EPlayerPrefs.SetInt("goal1", 1);
				g.Do("click OnClickStagePlay\nclick OnClickRunnerABE\nclick OnClickStage1");
				string s = g.Screen;
				Assert.Contains("panels panelBoostShop", s);
				Assert.Contains("2151 C", s);
				Assert.Contains("6280 C", s);

				g.Do("click OnClickBoostSink\nclick OnClickBoostKnife");
				Assert.Equal(10000 - 2151 - 2612, SaveData.GetCoin());
				// A second weapon, or a boost already held, costs nothing and changes nothing.
				g.Do("click OnClickBoostLaser\nclick OnClickBoostSink");
				Assert.Equal(10000 - 2151 - 2612, SaveData.GetCoin());
				s = g.Screen;
				Assert.Contains("Sink Jump | Equipped", s);
				Assert.Contains("Knife | Equipped", s);
				Assert.Contains("Laser | 5289 C", s);
				Assert.DoesNotContain("panelConfirm", s);

				g.Do("click OnClickBoostStart");
				s = g.Screen;
				Assert.Contains("STAGE 1-1 START", s);
				Assert.Contains("Label xRest: x 3", s);
				Assert.Equal(new[] { true, false, false, true, false, false }, Game.equips);
				Assert.Equal(Game.Boost.Knife, Game.weapon);

				// World 10 starts with 9 lives, without the boosts of the last game.
				g.Do("scene TitleScene\nclick OnClickStagePlay\nclick OnClickRunnerABE\nclick OnClickStage256\nclick OnClickBoostStart");
				s = g.Screen;
				Assert.Contains("STAGE 256-1 START", s);
				Assert.Contains("Label xRest: x 9", s);
				Assert.Equal(Game.Boost.Total, Game.weapon);
				Assert.DoesNotContain(true, Game.equips);
			}
		}
	}
}
