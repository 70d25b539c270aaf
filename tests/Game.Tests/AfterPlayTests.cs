using UnityEngine;
using Xunit;
using static Tests.PlayTests;

namespace Tests {
	public class AfterPlayTests {
		// Job 6: the goal adds the time, level and coin bonuses, saves the hi-score packed with the
		// runner and the coins, and Next counts the goal; world 256's goal brightens its sky.
		[Fact]
		public void GoalTally() {
			using (var g = new GameRun()) {
				g.Do(ToWorld1 + "click OnClickBoostStart\n" + ToGoal + "wait 12");
				string s = g.Screen;
				Assert.Contains("scene GoalScene", s);
				Assert.Contains("CLEAR TIME 0'22.650", s);
				// 2048 wide less 1359 frames; level 1 is 1%; 51% more coins.
				Assert.Contains("TIME BONUS 689", s);
				Assert.Contains("LEVEL BONUS 1%", s);
				Assert.Contains("COIN BONUS 51%", s);
				Assert.Contains("SCORE 918", s);
				Assert.Contains("Label Coin: 40", s);
				Assert.Equal(918, SaveData.LoadScore(1));
				Assert.Equal(918 * 100 + (int)Runner.Type.ABE, EPlayerPrefs.GetInt("score1"));
				Assert.Equal(735, SaveData.LoadScore(0));
				Assert.Equal(40, SaveData.GetCoin());
				Assert.Equal(1, EPlayerPrefs.GetInt("exp"));
				// A clear raises the runner's level.
				Assert.Equal(2, EPlayerPrefs.GetInt(Runner.saveKeys[0]));

				g.Do("click OnClickNext");
				Assert.Equal(1, EPlayerPrefs.GetInt("goal1"));
				Assert.Equal(0, EPlayerPrefs.GetInt("goal0"));

				// World 256's goal congratulates while its sky brightens.
				Game.PlayStartInit(Runner.Type.ABE, 10);
				g.Do("scene GoalScene\nwait 5");
				Assert.Contains("Label Goal: Congratulations!", g.Screen);
				Assert.True(((GoalScene)Object.FindObjectOfType(typeof(GoalScene))).bgSky.GetComponent<SpriteRenderer>().color.g >= 1);
			}
		}

		// Job 7: a game over saves the game once; a continue for 909 coins, or for an ad when the
		// coins are short, leads to the boost shop and resumes the area with the boosts.
		[Fact]
		public void GameOverAndContinue() {
			using (var g = new GameRun()) {
				SaveData.SetCoinSave(3200);
				EPlayerPrefs.SetInt("exp", 2);
				g.Do(ToWorld1 + "click OnClickBoostSink\nclick OnClickBoostStart\n" + OverTwoGaps);
				Until(g, "ContinueScene", 50);
				string s = g.Screen;
				// 3200 - 2151 for the boost, + 33 coins of the game, once.
				Assert.Contains("labelCoin: 1082", s);
				Assert.Equal(1082, SaveData.GetCoin());
				Assert.Equal(3, EPlayerPrefs.GetInt("exp"));

				g.Do("click OnClickUseCoin");
				s = g.Screen;
				Assert.Equal(1082 - 909, SaveData.GetCoin());
				Assert.Contains("panels panelBoostShop", s);
				Assert.Contains("Sink Jump | Equipped", s);
				g.Do("click OnClickBoostStart");
				s = g.Screen;
				Assert.Contains("STAGE 1-2 START", s);
				Assert.Contains("area 1 score 0 coin 0 rest 3", s);
				g.Do("wait 3");
				Assert.Contains("scene PlayScene", g.Screen);
				Assert.InRange(Runner.This.transP.x, 1024 + 32, 1024 + 40);
				Assert.True(Game.continued);
				Assert.True(Game.equips[0]);

				// Three more falls; now the coins are short and the ad pays for the continue.
				Until(g, "ContinueScene", 50);
				Assert.Equal(4, EPlayerPrefs.GetInt("exp"));
				int coins = SaveData.GetCoin();
				Assert.True(coins < 909);
				g.Do("click OnClickUseCoin");
				Assert.Contains("scene ContinueScene", g.Screen);
				Assert.Equal(coins, SaveData.GetCoin());
				g.Do("click OnClickAdMovie\nframes 2");
				s = g.Screen;
				Assert.Contains("panels panelBoostShop", s);
				Assert.Contains("Sink Jump | Equipped", s);
				g.Do("click OnClickBoostStart\nwait 3");
				Assert.Contains("scene PlayScene", g.Screen);
				Assert.Equal(1, Game.area);
				Assert.InRange(Runner.This.transP.x, 1024 + 32, 1024 + 40);
				Assert.True(Game.equips[0]);
				Assert.Equal(coins, SaveData.GetCoin());
			}
		}

		// Job 8: the ad screen shows the interstitial, then after a clear the offer, whose finished
		// ad pays 3000; after an early game over it goes straight back to the worlds; offline it leaves
		// after 6 s.
		[Fact]
		public void AdScreen() {
			using (var g = new GameRun()) {
				Game.PlayStartInit(Runner.Type.ABE, 1);
				Game.area = -1;
				g.Do("scene AdSceneFull\nframes 2");
				string s = g.Screen;
				Assert.Contains("scene AdSceneFull", s);
				Assert.Contains("panels panel", s);
				Assert.Contains("labelUnityAds", s);
				g.Do("click OnMovie\nframes 2");
				Assert.Equal(3000, SaveData.GetCoin());
				s = g.Screen;
				Assert.Contains("scene SelectShop", s);
				Assert.Contains("panels panelWorldSelect", s);
				Assert.Contains("C 3000", s);

				Game.area = 1;
				g.Do("scene AdSceneFull\nframes 3");
				Assert.Contains("scene SelectShop", g.Screen);
				Assert.Equal(3000, SaveData.GetCoin());

				// Offline no ad loads: after 6 s the screen leaves without paying.
				Game.area = -1;
				g.Do("offline\nscene AdSceneFull\nwait 5");
				Assert.Contains("scene AdSceneFull", g.Screen);
				g.Do("wait 2");
				Assert.Contains("scene SelectShop", g.Screen);
				Assert.Equal(3000, SaveData.GetCoin());
			}
		}

		// Job 9: the first clear without a continue asks for a review, once; a clear after a
		// continue does not, and its result is not saved twice on the way.
		[Fact]
		public void ReviewPromptAfterTheFirstClear() {
			using (var g = new GameRun()) {
				Game.PlayStartInit(Runner.Type.ABE, 2);
				Game.ContinueInit(true);
				Game.coin = 100;
				g.Do("scene GoalScene\nwait 8\nclick OnClickNext");
				string s = g.Screen;
				Assert.Contains("scene GameOverScene", s);
				Assert.Contains("STAGE 2 CLEAR!", s);
				Assert.Equal(0, EPlayerPrefs.GetInt("review"));
				Assert.Equal(151, SaveData.GetCoin());
				Assert.Equal(1, EPlayerPrefs.GetInt("exp"));

				Game.PlayStartInit(Runner.Type.ABE, 2);
				g.Do("scene GoalScene\nwait 8\nclick OnClickNext");
				Assert.Contains("scene ReviewScene", g.Screen);
				Assert.Equal(1, EPlayerPrefs.GetInt("review"));
				g.Do("click OnClickReviewYes");
				Assert.Contains("OpenURL ", g.Output);
				Assert.Contains("panels panelWorldSelect", g.Screen);

				Game.PlayStartInit(Runner.Type.ABE, 2);
				g.Do("scene GoalScene\nwait 8\nclick OnClickNext");
				Assert.Contains("scene GameOverScene", g.Screen);
				Assert.Equal(3, EPlayerPrefs.GetInt("goal2"));
			}
		}

		// Job 21: sharing from the goal screen pays 1000 coins once (the time shows its milliseconds
		// in three digits).
		[Fact]
		public void ShareFromTheGoalPaysOnce() {
			using (var g = new GameRun()) {
				Game.PlayStartInit(Runner.Type.ABE, 3);
				Game.coin = 100;
				Game.playFrame = 63;
				g.Do("scene GoalScene\nwait 7");
				Assert.Contains("CLEAR TIME 0'1.050", g.Screen);
				Assert.DoesNotContain("SHARE", g.Screen);
				g.Do("wait 1");
				Assert.Contains("labelShare: SHARE | +1000C", g.Screen);
				g.Do("click OnClickShare");
				Assert.Contains("OpenURL http://share.example/share?text=", g.Output);
				Assert.Contains(System.Uri.EscapeDataString("STAGE 3 GOAL!"), g.Output);
				Assert.Equal(1151, SaveData.GetCoin());
				Assert.Contains("Label Coin: 1151", g.Screen);
				g.Do("click OnClickShare");
				Assert.Equal(1151, SaveData.GetCoin());
			}
		}
	}
}
