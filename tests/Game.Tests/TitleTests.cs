using UnityEngine;
using Xunit;

namespace Tests {
	public class TitleTests {
		[Fact]
		public void FirstStartWritesTheFreshSave() {
			using (var g = new GameRun()) {
				string s = g.Screen;
				Assert.Contains("HI-SCORE 735", s);
				Assert.Contains("saved coins 0", s);
				Assert.Contains("ver153", s);
			}
		}
	}
}
