using Xunit;

namespace Tests {
	public class EditorTests {
		// The saved stage's chips.
		static Map.Chip[,] Saved() {
			int w = 0, h = 0, ver = 0;
			Map.Chip[,] chips = null;
			Assert.False(EditMap.LoadStageData(EJSaveData.GetString("editdata", ""), ref w, ref h, ref chips, ref ver));
			return chips;
		}

		static string Tap(int x, int y) {
			return "touch " + x + " " + y + "\nframes 2\nuntouch\nframes 1\n";
		}

		// A tile of the editor's first view: ((128+X)/16, (88+Y)/16).
		static string Tile(int ix, int iy) {
			return Tap(ix * 16 - 120, iy * 16 - 80);
		}

		[Fact]
		public void EditorPlacesChipsAndSaves() {
			using (var g = new GameRun()) {
				g.Enter().Do("click OnClickMake\nclick OnClickMakeEdit\n"
					+ Tap(112, 30) + Tile(5, 4)                   // a block from the palette
					+ Tap(112, 70) + Tile(6, 1)                   // the eraser clears a floor tile
					+ Tap(-72, 64) + Tile(3, 3)                   // the eyedropper takes the start
					+ Tile(4, 5) + Tile(13, 3)                    // moved to (4,5), but not past column 12
					+ Tap(112, -70) + Tile(9, 3)                  // the goal (the strip is at its end now), moved to (9,3)
					+ Tap(112, -30) + Tile(9, 3)                  // a start cannot replace it
					+ "click OnClickPause\nclick OnClickSave");
				Assert.Contains("panels panelMake", g.Screen);
				Assert.Null(EJSaveData.GetString("editTestClear", null));
				// "version;wide;high;chips row by row,;0;0;0;0", to the last column and row in use.
				string data = EJSaveData.GetString("editdata", "");
				Assert.StartsWith("153;64;6;1,1,1,", data);
				Assert.EndsWith(",;0;0;0;0", data);
				Map.Chip[,] c = Saved();
				Assert.Equal(new[] { 64, 6 }, new[] { c.GetLength(0), c.GetLength(1) });
				Assert.Equal(Map.Chip.Block, c[5, 4]);
				Assert.Equal(Map.Chip.None, c[6, 1]);
				Assert.Equal(Map.Chip.Floor, c[7, 1]);
				Assert.Equal(Map.Chip.None, c[3, 3]);
				Assert.Equal(Map.Chip.None, c[13, 3]);
				Assert.Equal(Map.Chip.StartPoint, c[4, 5]);
				Assert.Equal(Map.Chip.GoalPoint, c[9, 3]);
				Assert.Equal(Map.Chip.None, c[60, 2]);

				// Dragged down past its end, a press at once beyond the list picks its end.
				g.Do("click OnClickMakeEdit\ntouch 124 70\nframes 1\ntouch 124 -70\nframes 1\nuntouch\nframes 1\n" + Tap(112, 70));
				Assert.Equal(Map.Chip.None, EditSelector.I.Chip());
				// Dragged up four times it shows the pipe, whose right half may not replace the
				// start or the goal.
				string drag = "touch 124 -70\nframes 1\ntouch 124 70\nframes 2\nuntouch\nframes 1\n";
				g.Do("frames 60\n" + drag + drag + drag + drag + Tap(112, -50) + Tile(3, 5) + Tile(8, 3) + Tile(6, 3));
				g.Do("click OnClickPause\nclick OnClickSave");
				c = Saved();
				Assert.Equal(Map.Chip.StartPoint, c[4, 5]);
				Assert.Equal(Map.Chip.None, c[3, 5]);
				Assert.Equal(Map.Chip.GoalPoint, c[9, 3]);
				Assert.Equal(Map.Chip.None, c[8, 3]);
				Assert.Equal(Map.Chip.PipeEditL, c[6, 3]);
				Assert.Equal(Map.Chip.PipeEditR, c[7, 3]);
			}
		}

		[Fact]
		public void TestPlayRecordsTheClear() {
			using (var g = new GameRun()) {
				// Nothing to play before the first save.
				g.Enter().Do("click OnClickMake\nclick OnClickMakeTestPlay");
				Assert.Contains("scene ShareStageScene", g.Screen);
				g.Do("click OnClickMakeEdit\n" + Tap(112, 30) + Tile(5, 4) + "click OnClickPlay\nwait 1");
				string s = g.Screen;
				Assert.Contains("scene PlayScene", s);
				Assert.Contains("world -2 ", s);
				g.Do(StageHelper.RunToGoal);
				Assert.Contains("panels panelMake", g.Screen);
				// "x,y,msec,hash": at the goal (60,2), after about 12 s, for the stage as saved.
				string[] clear = EJSaveData.GetString("editTestClear", "").Split(',');
				Assert.InRange(int.Parse(clear[0]), 960 - 192, 960 + 192);
				Assert.InRange(int.Parse(clear[2]), 10000, 13000);
				Assert.Equal(EditMap.GetStageHash(), int.Parse(clear[3]));
				Assert.Equal(Map.Chip.Block, Saved()[5, 4]);
			}
		}
	}
}
