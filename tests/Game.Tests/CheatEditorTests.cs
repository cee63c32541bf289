using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class CheatEditorTests
	{
		private const string Greeting = "GreetingPanel/GreetingText";

		private static void Cheat(GameRun game, string label)
		{
			game.Gui("Cheats");
			game.Gui(label);
		}

		// On mobile, completing all completes what the purchase lock leaves open (achievement 3 wants 3_1, behind it);
		// the language buttons switch the texts; the resets are kept across starts.
		[Fact]
		public void CheatsCompleteLevelsSwitchLanguageAndResetProfiles()
		{
			var game = new GameRun(mobile: true, cheats: true).CreateProfile("Ann");
			Cheat(game, "Complete all levels");
			game.Click("MainPanelGui/StoreButton");
			Assert.True(game.Active("StorePanelGui/AchievementSlot_1/Mark"));
			Assert.False(game.Active("StorePanelGui/AchievementSlot_3/Mark"));
			game.Click("StorePanelGui/BackButton");
			Cheat(game, "ru");
			Assert.Equal("Привет, Ann!", game.Text(Greeting));

			Cheat(game, "Reset current profile");
			game = new GameRun(mobile: true, dataFolder: game.DataFolder, cheats: true);
			Assert.Equal("Привет, Vasya!", game.Text(Greeting));
			game.Click("MainPanelGui/StoreButton");
			Assert.Equal("0", game.Text("StorePanelGui/MoneyText"));
			game.Click("StorePanelGui/BackButton");

			Cheat(game, "Reset all profiles");
			game = new GameRun(mobile: true, dataFolder: game.DataFolder, cheats: true);
			Assert.True(game.Active("ProfilePanelGui/NewProfilePanel"));
		}

		// The level editor, opened by the "debugtester" profile: paint, recolour from the palette, swap, rename (not to a taken name),
		// remove, create, move, save (into the run's copy of the Resources), leave, test-play without touching the profile.
		[Fact]
		public void EditorEditsAndSavesLevelsAndTestPlaysThem()
		{
			var game = new GameRun().CreateProfile("debugtester");
			Assert.Empty(Engine.GuiButtons); // a player's build: no cheats, no tester buttons
			game = new GameRun(dataFolder: game.DataFolder, cheats: true);
			var levels = Path.Combine(Resources.Folder, "Levels");
			string Level(string name) => Path.Combine(levels, name + ".txt");
			var list = File.ReadAllLines(Level("LevelList"));
			string last = list[^1], previous = list[^2];
			var previousCaption = File.ReadLines(Level(previous)).First();
			var caption12 = File.ReadLines(Level("level_1_2")).First();
			var profileFile = Path.Combine(game.DataFolder, "ProfileRecord_0.txt");
			var profile = File.ReadAllText(profileFile);

			game.Gui("Editor");
			game.Gui("level_2_1");
			game.Gui("Color 2");
			game.Gui("0:0");
			game.Gui("Palette");
			game.Click("Canvas/PalettePanel/ColorButton_5");
			game.Type("Canvas/PalettePanel/RedInputField", "0.5");
			game.Click("Canvas/PalettePanel/SetColorButton");
			game.Click("Canvas/PalettePanel/SelectButton");
			game.Gui("level_1_1");
			game.Gui("level_1_2");
			game.Gui("Swap");
			game.Type("EditorNameInputField", "level_1_1");
			game.Gui("Rename");
			game.Gui(last);
			game.Gui("Remove");
			game.Gui(previous);
			game.Type("EditorNameInputField", last);
			game.Gui("Rename");
			game.Gui("Create");
			game.Gui("Move up");
			game.Gui("Save");

			var level = File.ReadAllLines(Level("level_2_1"));
			Assert.Contains("color2 5", level);
			Assert.StartsWith("2\t", level.First(line => line.Contains('\t')));
			Assert.Contains("paletteSlot5 0.5 ", File.ReadAllText(Level("palette")));
			var saved = File.ReadAllLines(Level("LevelList"));
			Assert.Equal(saved.Distinct(), saved);
			Assert.Equal(new[] { previous, last }, saved[^2..]);
			Assert.Equal(caption12, File.ReadLines(Level("level_1_1")).First());
			Assert.Equal(previousCaption, File.ReadLines(Level(last)).First());
			Assert.Contains("row 15", File.ReadAllLines(Level(previous)));

			game.Gui("Main menu");
			Assert.True(game.Active("MainPanelGui/PlayButton"));
			game.Gui("Editor");
			game.Gui("level_2_1");
			game.Gui("Test");
			Assert.True(game.Active("MosaicRightPanelGui"));
			Cheat(game, "Win 3");
			game.Seconds(3);
			Assert.True(game.Active("WinResultPanelGui"));
			Assert.Equal(profile, File.ReadAllText(profileFile));
		}
	}
}
