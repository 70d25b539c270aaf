using UnityEngine;
using Xunit;

namespace Tests {
	public class GameRuleTests {
		// A start resets the game and takes the world's hi-score; a continue keeps the place but
		// not the score; the last weapon boost is the weapon; world 10 has 9 lives.
		[Fact]
		public void StartAndContinueState() {
			using (var g = new GameRun()) {
				SaveData.SaveScore(10, 4321, Runner.Type.Tee);
				Game.score = 99;
				Game.area = 1;
				Game.restartX = 1024;
				var boosts = new[] { false, true, false, true, false, true };
				Game.PlayStartInit(Runner.Type.TJ, 10, boosts);
				Assert.Equal(Runner.Type.TJ, Game.runnerType);
				Assert.Equal(0, Game.area);
				Assert.Equal(0, Game.restartX);
				Assert.Equal(0, Game.score);
				Assert.Equal(4321, Game.hiscore);
				Assert.Equal(9, Game.rest);
				Assert.False(Game.continued);
				Assert.Equal(Game.Boost.Bomb, Game.weapon);
				Assert.Same(boosts, Game.equips);
				Assert.NotEqual(0u, Game.oneGameKey);

				Game.area = 1;
				Game.restartX = 1024;
				Game.score = 500;
				Game.coin = 5;
				Game.rest = 0;
				g.Do("frames 1");
				Game.ClearOneGameKey();
				Game.ContinueInit(true);
				Assert.True(Game.continued);
				Assert.Equal(1, Game.area);
				Assert.Equal(1024, Game.restartX);
				Assert.Equal(0, Game.score);
				Assert.Equal(0, Game.coin);
				Assert.Equal(9, Game.rest);
				Assert.Equal(4321, Game.hiscore);
				Assert.Equal(Game.Boost.Total, Game.weapon);
				Assert.DoesNotContain(true, Game.equips);
				Assert.NotEqual(0u, Game.oneGameKey);

				Game.PlayStartInit(Runner.Type.ABE, 1);
				Assert.Equal(3, Game.rest);
			}
		}

		// A walker pressed by the runner is no longer a target for weapons; a laser beam that has
		// left the view takes its mesh with it.
		[Fact]
		public void PressedWalkersAndSpentLasers() {
			using (var g = new GameRun()) {
				Game.PlayStartInit(Runner.Type.ABE, 1);
				g.Do("scene PlayScene");
				Vector2 p = Runner.This.transP;
				Slyme.Create(p.x, p.y - 12);
				g.Do("frames 1");
				Assert.Equal(50, Game.score);
				Assert.False(AttackManager.This.Attack(p - new Vector2(0, 12), 8, 1, beat => { }));

				WeaponLaser laser = WeaponLaser.Create(Runner.This.transform, 28, 0);
				Mesh mesh = laser.GetComponent<MeshFilter>().mesh;
				g.Do("wait 3");
				Assert.True(laser == null);
				Assert.True(mesh == null);
			}
		}

		// A miss or a restart goes back to the start of the area the runner is in, and the runner
		// starts there; restart from the pause costs a life but never the last one.
		[Fact]
		public void RestartPosition() {
			using (var g = new GameRun()) {
				Game.PlayStartInit(Runner.Type.ABE, 1);
				g.Do("scene PlayScene");
				Assert.Equal(32, Runner.This.transP.x, 0);
				Game.UpdateRestartX(1500);
				Assert.Equal(1024, Game.restartX);
				Assert.Equal(1, Game.area);
				Game.UpdateRestartX(1023);
				Assert.Equal(0, Game.restartX);
				Assert.Equal(0, Game.area);
				Game.UpdateRestartX(1024);
				Assert.Equal(1024, Game.restartX);

				g.Do("scene PlayScene");
				Assert.Equal(1024 + 32, Runner.This.transP.x, 0);
				Assert.Equal(1024 + 120, CameraUtil.mainP.x, 0);

				Game.rest = 2;
				Game.score = 300;
				g.Do("frames 30\nclick OnClickRestart");
				string s = g.Screen;
				Assert.Contains("STAGE 1-2 START", s);
				Assert.Contains("Label xRest: x 1", s);
				Assert.Equal(0, Game.score);
				g.Do("scene PlayScene\nclick OnClickRestart");
				Assert.Equal(1, Game.rest);
			}
		}
	}
}
