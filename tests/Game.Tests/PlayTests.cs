using UnityEngine;
using Xunit;

namespace Tests {
	public class PlayTests {
		// World 1 with ABE from the title, then the start's jumps: a tap that knocks the item box,
		// held jumps over the two gaps of area 1 (STAGE 1-1), then over those of area 2.
		internal const string ToWorld1 = "click OnClickStagePlay\nclick OnClickRunnerABE\nclick OnClickStage1\n";
		internal const string OverTwoGaps = "wait 4\nframes 52\nkey UpArrow\nframes 3\nunkey UpArrow\nframes 46\n"
			+ "key UpArrow\nframes 40\nunkey UpArrow\nframes 263\nkey UpArrow\nframes 40\nunkey UpArrow\n";
		internal const string ToGoal = OverTwoGaps + "frames 360\nkey UpArrow\nframes 40\nunkey UpArrow\n"
			+ "frames 220\nkey UpArrow\nframes 40\nunkey UpArrow\n";

		// Job 4: the intro moves on after 3 s; the runner runs, collects coins, knocks the box for its
		// coin, jumps higher the longer the key is held, and the end of the last area opens the goal.
		[Fact]
		public void PlayWorld1ToTheGoal() {
			using (var g = new GameRun()) {
				g.Do(ToWorld1 + "click OnClickBoostStart\nframes 178");
				Assert.Contains("scene GameStartScene", g.Screen);
				g.Do("frames 2");
				Assert.Contains("scene PlayScene", g.Screen);
				Assert.Equal(0, Game.coin);

				g.Do("frames 112");
				Assert.Equal(4, Game.coin);
				Assert.Equal(40, Game.score);
				Assert.Contains("labelCoin: 4", g.Screen);
				Assert.True(Runner.This.transP.x > 160);

				// A tap: a low jump that knocks the box at (12,4) from below: its coin is 10 coins.
				g.Do("key UpArrow\nframes 3\nunkey UpArrow");
				float tap = Peak(g, 46);
				Assert.InRange(tap, 36, 56);
				Assert.Equal(14, Game.coin);
				Assert.Contains("SCORE 90", g.Screen);

				// Held: high enough for the gap.
				g.Do("key UpArrow");
				float held = Peak(g, 40);
				g.Do("unkey UpArrow");
				Assert.True(held > 100, "held jump reached " + held);

				g.Do(ToGoal.Substring(OverTwoGaps.IndexOf("frames 263")));
				Assert.Contains("scene PlayScene", g.Screen);
				g.Do("wait 4");
				string s = g.Screen;
				Assert.Contains("scene GoalScene", s);
				Assert.Contains("Label Goal: GOAL!", s);
			}
		}

		// Runs frames until the scene is on, for at most the seconds given.
		internal static void Until(GameRun g, string scene, int seconds) {
			for (int i = 0; i < seconds * 6 && !g.Screen.StartsWith("scene " + scene + "\n"); i++) {
				g.Do("frames 10");
			}
			Assert.StartsWith("scene " + scene + "\n", g.Screen);
		}

		// The highest point of the runner over the next frames.
		static float Peak(GameRun g, int frames) {
			float y = float.MinValue;
			for (int i = 0; i < frames; i++) {
				g.Do("frames 1");
				y = System.Math.Max(y, Runner.This.transP.y);
			}
			return y;
		}

		// Job 5: a fall costs a life and restarts at the start of its area; the last one ends the game.
		[Fact]
		public void MissAndLives() {
			using (var g = new GameRun()) {
				g.Do(ToWorld1 + "click OnClickBoostStart\n" + OverTwoGaps + "wait 8");
				string s = g.Screen;
				Assert.Contains("area 1 score 180 coin 23 rest 3", s);
				Assert.Contains("y -1000.0 Miss", s);

				// After the miss the intro shows one life less.
				g.Do("wait 4");
				s = g.Screen;
				Assert.Contains("STAGE 1-2 START", s);
				Assert.Contains("Label xRest: x 2", s);
				// The area starts again from its left end (area 2 begins at x 1024), score kept.
				for (int i = 0; i < 180 && !g.Screen.Contains("scene PlayScene"); i++) {
					g.Do("frames 1");
				}
				Assert.InRange(Runner.This.transP.x, 1024 + 32, 1024 + 40);
				Assert.Equal(1, Game.area);
				Assert.Equal(180, Game.score);

				g.Do("wait 8");
				Assert.Contains("Label xRest: x 1", g.Screen);
				g.Do("wait 14");
				s = g.Screen;
				Assert.Contains("scene GameOverScene", s);
				Assert.Contains("labelGameOver: GAME OVER", s);
				Assert.Contains("hiScore: SCORE 280", s);
				Assert.Equal(0, Game.rest);
			}
		}
	}
}
