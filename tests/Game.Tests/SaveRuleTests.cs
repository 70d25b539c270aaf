using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace Tests {
	public class SaveRuleTests {
		// Coins are kept twice, encoded and encrypted under the install key; a value that does not
		// match its twin reads as 0, and the count stays within 0..999999.
		[Fact]
		public void CoinEncoding() {
			using (var g = new GameRun()) {
				SaveData.SetCoinSave(100);
				Assert.Equal("4398", Crypt.Decrypt(EPlayerPrefs.GetString("poc", "")));
				Assert.Equal("4776", Crypt.Decrypt(EPlayerPrefs.GetString("bqpd", "")));
				Assert.Equal(100, SaveData.GetCoin());
				SaveData.AddCoinSave(-909);
				Assert.Equal(0, SaveData.GetCoin());
				SaveData.SetCoinSave(2000000);
				Assert.Equal(999999, SaveData.GetCoin());

				// Tampered: one half raised to 101 coins, or a plain number written in.
				SaveData.SetCoinSave(100);
				EPlayerPrefs.SetString("poc", Crypt.Encrypt("4403"));
				Assert.Equal(0, SaveData.GetCoin());
				SaveData.SetCoinSave(100);
				EPlayerPrefs.SetString("bqpd", "4776");
				Assert.Equal(0, SaveData.GetCoin());
				// An odd value whose halves agree but is not a step of 5 reads as 0 too.
				EPlayerPrefs.SetString("poc", Crypt.Encrypt("4399"));
				EPlayerPrefs.SetString("bqpd", Crypt.Encrypt("4776"));
				Assert.Equal(0, SaveData.GetCoin());
			}
		}

		// The login bonus: 3000 coins once a game has ended since the last bonus and a whole day has
		// passed; the spare hours carry over; a clock turned back owes its days first.
		[Fact]
		public void LoginBonusDaysAndClockRollback() {
			using (var g = new GameRun()) {
				long now = DateTime.UtcNow.Ticks / 10000000;
				const long day = 24 * 60 * 60;
				EPlayerPrefs.SetString("loginDate", (now - 2 * day).ToString());
				Assert.Equal(0, SaveData.LoginBonusUpdate());

				EPlayerPrefs.SetInt("exp", 1);
				EPlayerPrefs.SetString("loginDate", (now - day - 6 * 3600).ToString());
				Assert.Equal(3000, SaveData.LoginBonusUpdate());
				Assert.Equal(3000, SaveData.GetCoin());
				Assert.Equal(1, EPlayerPrefs.GetInt("loginExp"));
				long date = long.Parse(EPlayerPrefs.GetString("loginDate", ""));
				Assert.InRange(now - date, 6 * 3600, 6 * 3600 + 60);
				// No game since: nothing, however long.
				EPlayerPrefs.SetString("loginDate", (now - 5 * day).ToString());
				Assert.Equal(0, SaveData.LoginBonusUpdate());

				// The clock went back 3 days: they are owed, and the date starts again from now.
				EPlayerPrefs.SetInt("exp", 2);
				EPlayerPrefs.SetString("loginDate", (now + 3 * day).ToString());
				Assert.Equal(0, SaveData.LoginBonusUpdate());
				Assert.Equal(3, EPlayerPrefs.GetInt("punishDays"));
				Assert.InRange(long.Parse(EPlayerPrefs.GetString("loginDate", "")), now, now + 60);
				// Two days pay off two, then two more clear the debt but still pay nothing.
				EPlayerPrefs.SetString("loginDate", (now - 2 * day).ToString());
				Assert.Equal(0, SaveData.LoginBonusUpdate());
				Assert.Equal(1, EPlayerPrefs.GetInt("punishDays"));
				EPlayerPrefs.SetString("loginDate", (now - 2 * day).ToString());
				Assert.Equal(0, SaveData.LoginBonusUpdate());
				Assert.Equal(0, EPlayerPrefs.GetInt("punishDays"));
				EPlayerPrefs.SetString("loginDate", (now - day).ToString());
				Assert.Equal(3000, SaveData.LoginBonusUpdate());
				Assert.Equal(6000, SaveData.GetCoin());
			}
		}

		// Scores are kept as score*100 + runner; a game's result is saved once, the hi-score only
		// when beaten, and the runner's level rises when the area reached is at least its level.
		[Fact]
		public void ScorePackingAndGameResult() {
			using (var g = new GameRun()) {
				SaveData.SaveScore(3, 1234, Runner.Type.DuctP);
				Assert.Equal(123403, EPlayerPrefs.GetInt("score3"));
				Assert.Equal(1234, SaveData.LoadScore(3));

				EPlayerPrefs.SetInt(Runner.saveKeys[4], 1);
				Game.PlayStartInit(Runner.Type.TJ, 3);
				Assert.Equal(1234, Game.hiscore);
				Game.score = 1000;
				Game.coin = 7;
				SaveData.GameOverSave();
				Assert.Equal(123403, EPlayerPrefs.GetInt("score3"));
				Assert.Equal(7, SaveData.GetCoin());
				Assert.Equal(0, Game.coin);
				Assert.Equal(1, EPlayerPrefs.GetInt("exp"));
				Assert.Equal(1, EPlayerPrefs.GetInt(Runner.saveKeys[4]));
				// The same game again changes nothing.
				Game.score = 5000;
				Game.coin = 7;
				SaveData.GameOverSave();
				Assert.Equal(7, SaveData.GetCoin());
				Assert.Equal(1234, SaveData.LoadScore(3));

				Game.ContinueInit(true);
				Game.area = 1;
				Game.score = 5000;
				SaveData.GameOverSave();
				Assert.Equal(500004, EPlayerPrefs.GetInt("score3"));
				Assert.Equal(2, EPlayerPrefs.GetInt(Runner.saveKeys[4]));
				Assert.Equal(2, EPlayerPrefs.GetInt("exp"));
			}
		}

		// Saves of older versions are brought to version 9 step by step when the title starts.
		[Fact]
		public void SaveMigrations() {
			using (var g = new GameRun()) {
				// Version 1: one bare score and goal, plain coins.
				OldSave(g, 1f);
				EPlayerPrefs.SetInt("score", 1234);
				EPlayerPrefs.SetInt("goal", 5);
				EPlayerPrefs.SetInt("coin", 777);
				g.Start();
				Assert.Contains("HI-SCORE 1234", g.Screen);
				Assert.Contains("labelCoin: 777", g.Screen);
				Assert.Equal(9f, EPlayerPrefs.GetFloat("version"));
				Assert.Equal(123400, EPlayerPrefs.GetInt("score0"));
				Assert.Equal(5, EPlayerPrefs.GetInt("goal0"));
				Assert.Equal(735, SaveData.LoadScore(10));
				Assert.Equal(new[] { 1, 1, 1, 0, 0, 0, 0 }, Array.ConvertAll(Runner.saveKeys, k => EPlayerPrefs.GetInt(k)));
				Assert.Equal(0, EPlayerPrefs.GetInt("googleLogin", -1));
				Assert.NotNull(EPlayerPrefs.GetString("loginDate", null));

				// Version 2: the score is packed already and moves as it is.
				OldSave(g, 2f);
				EPlayerPrefs.SetInt("score", 56702);
				EPlayerPrefs.SetInt("goal", 2);
				g.Start();
				Assert.Equal(56702, EPlayerPrefs.GetInt("score0"));
				Assert.Equal(2, EPlayerPrefs.GetInt("goal0"));
				Assert.Equal(0, EPlayerPrefs.GetInt(Runner.saveKeys[1]));
				Assert.Equal(0, SaveData.GetCoin());

				// Version 6: only the coins are re-stored; the world scores stay.
				OldSave(g, 6f);
				EPlayerPrefs.SetInt("score4", 99900);
				EPlayerPrefs.SetInt("coin", 50);
				g.Start();
				Assert.Equal(50, SaveData.GetCoin());
				Assert.Equal(999, SaveData.LoadScore(4));
				Assert.Null(EPlayerPrefs.GetString("googleLogin", null));

				// Version 9 is current: a plain coin value left over is not taken.
				EPlayerPrefs.SetInt("coin", 4000);
				g.Start();
				Assert.Equal(50, SaveData.GetCoin());
			}
		}

		// Empties the save and writes the version an older build left, for the next start.
		static void OldSave(GameRun g, float version) {
			File.WriteAllText(Path.Combine(g.data, "PlayerPrefs.json"), "{}");
			EngineHost.Reset();
			EPlayerPrefs.SetFloat("version", version);
		}
	}
}
