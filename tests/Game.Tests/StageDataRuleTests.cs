using Xunit;

namespace Tests {
	public class StageDataRuleTests {
		// A 3x2 stage: floor, block, cube; then nothing, start, goal (at x 32).
		const string Chips = "1,2,3,0,248,249,";

		static bool Load(string data, ref Map.Chip[,] chips) {
			int w = 0, h = 0, ver = 0;
			return EditMap.LoadStageData(data, ref w, ref h, ref chips, ref ver);
		}

		[Fact]
		public void LoadReadsRowsAndRefusesBadSizes() {
			int w = 0, h = 0, ver = 0;
			Map.Chip[,] c = null;
			Assert.False(EditMap.LoadStageData("152;3;2;" + Chips + ";0;0;0;0", ref w, ref h, ref c, ref ver));
			Assert.Equal(new[] { 3, 2, 152 }, new[] { w, h, ver });
			Assert.Equal(Map.Chip.Block, c[1, 0]);
			Assert.Equal(Map.Chip.GoalPoint, c[2, 1]);

			// Into the editor's grid: the lower-left corner, the grid kept.
			c = new Map.Chip[256, 11];
			Assert.False(Load("152;3;2;" + Chips + ";0;0;0;0", ref c));
			Assert.Equal(256, c.GetLength(0));
			Assert.Equal(Map.Chip.StartPoint, c[1, 1]);

			c = new Map.Chip[2, 2];
			Assert.True(Load("152;3;2;" + Chips + ";0;0;0;0", ref c));
			c = null;
			Assert.True(Load("152;-3;2;" + Chips + ";0;0;0;0", ref c));
			Assert.True(Load("152;3;2;1,2,3,0,248,;0;0;0;0", ref c));
			Assert.True(Load("152;3;2;" + Chips + "0,;0;0;0;0", ref c));
			Assert.Null(c);
		}

		[Fact]
		public void ClearDetailsFlagCheats() {
			Map.Chip[,] c = null;
			int hash = EditMap.GetStageHash(Chips);
			Load("153;3;2;" + Chips + ";0;0;0;0;224,16,5000," + hash, ref c);
			Assert.False(EditMap.flagCheatStageData);
			// Cleared more than 192 px from the goal.
			c = null;
			Load("153;3;2;" + Chips + ";0;0;0;0;225,16,5000," + hash, ref c);
			Assert.True(EditMap.flagCheatStageData);
			// Cleared on other chips than these.
			c = null;
			Load("153;3;2;" + Chips + ";0;0;0;0;32,16,5000," + (hash + 1), ref c);
			Assert.True(EditMap.flagCheatStageData);
			// Before version 153 there is no hash.
			c = null;
			Load("152;3;2;" + Chips + ";0;0;0;0;32,16,5000", ref c);
			Assert.False(EditMap.flagCheatStageData);
		}

		[Fact]
		public void HashFollowsTheChipsInOrder() {
			// 2, then 2*9+1, then 19*5+1, then 96*5+2.
			Assert.Equal(482, EditMap.GetStageHash("1,2,"));
			Assert.Equal(286, EditMap.GetStageHash("2,1,"));
			// Past int.MaxValue the value is folded back to a positive one.
			Assert.InRange(EditMap.GetStageHash("249,249,249,249,249,249,249,249,249,249,249,249,"), 0, int.MaxValue);
		}

		[Fact]
		public void FairAndAutoRunComeFromTheChips() {
			Assert.True(EditMap.IsFairStageData("153;3;2;" + Chips + ";0;0;0;0;32,16,5000,1"));
			Assert.False(EditMap.IsFairStageData("153;2;1;1," + (int)Map.Chip.HiddenCube + ",;0;0;0;0"));
			Assert.False(EditMap.IsFairStageData("153;2;1;1," + (int)Map.Chip.CloudThunder + ",;0;0;0;0"));
			// The first start decides.
			Assert.False(EditMap.IsAutoRunStageData("153;3;2;" + Chips + ";0;0;0;0"));
			Assert.True(EditMap.IsAutoRunStageData("153;3;1;1,250,248,;0;0;0;0"));
			Assert.False(EditMap.IsAutoRunStageData("153;3;1;1,248,250,;0;0;0;0"));
			Assert.False(EditMap.IsAutoRunStageData("153;1;1;1,;0;0;0;0"));
		}
	}
}
