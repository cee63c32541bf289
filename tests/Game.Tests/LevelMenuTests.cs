/*
 * Drives one GameRun through the level menu by GUI paths. Open creates a profile, presses Play and
 * Normal, and lets a second of game time pass. The test checks the boxes of level 1, the help text
 * a locked box gives, paging to level 2 and back, closing to the main menu, and starting sublevel
 * 1. Other test classes reuse Open and Box.
 */
using Xunit;

namespace Game.Tests
{
	public class LevelMenuTests
	{
		// The box of a sublevel: the boxes are laid out from the last sublevel to the first.
		public static string Box(int sublevel) => "LevelBoxContainerGui/Container/LevelBoxGui#" + (9 - sublevel);

		// A new player past the difficulty panel, in the level menu of level 1.
		public static GameRun Open(bool cheats = false)
		{
			var game = new GameRun(cheats: cheats).CreateProfile("Alice");
			game.Click("MainPanelGui/PlayButton");
			game.Click("DifficultyPanelGui/NormalButton");
			game.Seconds(1);
			return game;
		}

		[Fact]
		public void LevelMenuShowsTheBoxesExplainsALockStartsAnOpenSublevelAndGoesBack()
		{
			var game = Open();
			Assert.Equal("Level 1", game.Text("LevelBoxContainerGui/Container/CaptionLine/CaptionText"));
			// Box(1) resolves to LevelBoxGui#8 and Box(8) to LevelBoxGui#1.
			Assert.True(game.Active(Box(1) + "/IconSimpleCurrent"));
			Assert.False(game.Active(Box(1) + "/Lock"));
			Assert.True(game.Active(Box(2) + "/Lock"));
			Assert.True(game.Active(Box(2) + "/PictureCenter/PictureCorner/PictureColorGui"));
			Assert.True(game.Active(Box(8) + "/IconPuzzleLocked"));

			game.Click(Box(2));
			Assert.Equal("Finish the previous picture to open this one.", game.Text("LevelHelpPanelGui/Description"));
			Assert.False(game.Active("MosaicRightPanelGui"));

			game.Click("LevelMenuPanelGui/RightButton");
			Assert.Equal("Level 2", game.Text("LevelBoxContainerGui/Container/CaptionLine/CaptionText"));
			Assert.True(game.Active(Box(1) + "/Lock"));
			game.Click("LevelMenuPanelGui/LeftButton");
			// Back on level 1 the left arrow is hidden again.
			Assert.False(game.Active("LevelMenuPanelGui/LeftButton"));

			game.Click("LevelMenuPanelGui/CloseButton");
			Assert.True(game.Active("MainPanelGui/PlayButton"));
			game.Click("MainPanelGui/PlayButton");
			game.Click(Box(1));
			Assert.True(game.Active("MosaicRightPanelGui/LifeText"));
		}
	}
}
