using System.Globalization;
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
			for (var sublevel = 1; sublevel <= GameplayHelper.MainSublevelIndex.Value; sublevel++)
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

		// Under a locale that writes 0,5 the files keep their dots; a caption may hold spaces or be empty.
		[Fact]
		public void LevelsAndThePaletteSavedReadBackAsShipped()
		{
			var locale = CultureInfo.CurrentCulture;
			var commaLocale = (CultureInfo)CultureInfo.InvariantCulture.Clone();
			commaLocale.NumberFormat.NumberDecimalSeparator = ",";
			commaLocale.NumberFormat.NumberGroupSeparator = ".";
			CultureInfo.CurrentCulture = commaLocale;
			try
			{
				var shipped = new LevelDataBase(new ResourceFileLoader(GameRun.SourceResources()), "Levels/");
				var folder = GameRun.CopyResources();
				var copy = new ResourceFileLoader(folder);
				new LevelDataBase(copy, "Levels/").Save();
				var saved = new LevelDataBase(copy, "Levels/");
				Assert.Equal(shipped.LevelList.Select(Describe(shipped)), saved.LevelList.Select(Describe(saved)));

				var shippedPalette = new PaletteData(new ResourceFileLoader(GameRun.SourceResources()), "Levels/palette.txt");
				var slot = new Index1<PaletteSlot>(5);
				Assert.Equal(0.1f, shippedPalette.GetColor(slot).r, 4);
				new PaletteData(copy, "Levels/palette.txt").SetColor(slot, new UnityEngine.Color(0.5f, 0.25f, 0.75f, 1f));
				Assert.Equal(new UnityEngine.Color(0.5f, 0.25f, 0.75f, 1f), new PaletteData(copy, "Levels/palette.txt").GetColor(slot));

				foreach (var (level, caption) in new[] { ("level_1_1", "Red apple"), ("level_1_2", "") })
				{
					var file = Path.Combine(folder, "Levels", level + ".txt");
					File.WriteAllLines(file, File.ReadAllLines(file).Skip(1).Prepend("caption " + caption));
				}
				new LevelDataBase(copy, "Levels/").Save();
				var captions = new LevelDataBase(copy, "Levels/");
				Assert.Equal("Red apple", captions.Get(ProgressTests.At(1, 1)).LevelData.Caption);
				Assert.Equal("", captions.Get(ProgressTests.At(1, 2)).LevelData.Caption);
				Assert.Equal(Describe(saved)(ProgressTests.At(1, 3)), Describe(captions)(ProgressTests.At(1, 3)));
			}
			finally
			{
				CultureInfo.CurrentCulture = locale;
			}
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
