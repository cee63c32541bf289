using System.IO;
using System.Linq;
using GameLogic;
using MiniJSON;
using Xunit;

namespace Game.Tests
{
	// The data round trips: a profile through ProfileRecord.Save and Load (files on desktop, PlayerPrefs on mobile,
	// each with its own JSON form), the levels through LevelDataBase.
	public class DataTests
	{
		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void AProfileComesBackAsItWasSaved(bool mobile)
		{
			var game = new GameRun(mobile);
			var saved = ProgressTests.StartProfileManager();
			saved.Create("Ann");
			for (var sublevel = 1; sublevel <= 6; sublevel++)
				saved.CompleteSublevel(ProgressTests.At(1, sublevel), 3);
			saved.BuyItem(new Index1<ItemSet>(1));
			saved.SyncAchievementStore(new Index1<AchievementSet>(1));
			saved.SetQuestionShowed(new QuestionNumber(new Index1<LevelSet>(1), new Index1<QuestionSet>(2)));
			saved.SetGameplayMode(GameplayMode.Expert);

			new GameRun(mobile, game.DataFolder);
			var loaded = ProgressTests.StartProfileManager();
			Assert.Equal(MiniJsonHelper.Serialize(saved.CurrentProfile), MiniJsonHelper.Serialize(loaded.CurrentProfile));
			Assert.True(loaded.ItemBuyed(new Index1<ItemSet>(1)));
			Assert.True(loaded.AchievementExistStore(new Index1<AchievementSet>(1)));
			Assert.Equal(new Index1<LevelSet>(2), loaded.CurrentProfile.UnlockedLevelLogic);
			Assert.Equal(3, loaded.GetSublevelStarLogic(ProgressTests.At(1, 6)));
		}

		[Fact]
		public void LevelsSavedByLevelDataBaseReadBackAsShipped()
		{
			var shipped = new LevelDataBase(new ResourceFileLoader(GameRun.SourceResources()), "Levels/");
			var copy = new ResourceFileLoader(GameRun.CopyResources());
			new LevelDataBase(copy, "Levels/").Save();
			var saved = new LevelDataBase(copy, "Levels/");
			Assert.Equal(shipped.LevelList.Select(Describe(shipped)), saved.LevelList.Select(Describe(saved)));
		}

		private static System.Func<LevelNumber, string> Describe(LevelDataBase levelDataBase) => levelNumber =>
		{
			var pair = levelDataBase.Get(levelNumber);
			var data = pair.LevelData;
			var colors = SetInfoHelper.LevelColorSlot.Select(index => data.ColorCrystalArray.Get(index));
			var cells = data.LevelGrid.LevelRow.SelectMany(row => data.LevelGrid.LevelColumn.Select(column => data.CellColor.Get(data.LevelGrid.GetIndex(row, column))));
			return string.Join(" ", new object[] { pair.LevelName, data.Caption, data.LevelGrid.RowCount, data.LevelGrid.ColumnCount }.Concat(colors.Cast<object>()).Concat(cells.Cast<object>()));
		};
	}
}
