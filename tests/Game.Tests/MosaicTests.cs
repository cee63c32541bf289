/*
 * Tests the mosaic play of level 1, sublevel 1 in two ways. The GUI tests start from Play, which
 * enters the first box through LevelMenuTests.Open, and drive cells by their grid paths. They
 * count the prefabs under the grid to see which cells were coloured, dotted or marked as mistakes.
 * The rule tests leave the scene out: Rules builds the database, a profile and LevelProgress
 * objects directly, and Move and Solve play on them, with Solve taking the bot's moves.
 * Coordinates are row and column as in the map above.
 */
using System.Linq;
using DataBaseLib;
using GameLogic;
using UnityEngine;
using Utils;
using Xunit;

namespace Game.Tests
{
	// Level 1, sublevel 1 (level_1_1.txt): colour 1 everywhere but the colour 2 cell (1,1) and the empty cells.
	//   . 1 . 1 .
	//   1 2 1 1 1
	//   1 1 1 1 1
	//   . 1 1 1 .
	//   . . 1 . .
	public class MosaicTests
	{
		/// <summary>
		/// The four empty cells of row 4 in the map, so colouring any of them is a mistake.
		/// </summary>
		private static readonly int[][] EmptyCells = { new[] { 4, 0 }, new[] { 4, 1 }, new[] { 4, 3 }, new[] { 4, 4 } };

		/// <summary>
		/// On the 5-column grid, (2, 2) gives CellEmptyPref#25 and (4, 0) gives CellEmptyPref#41.
		/// </summary>
		private static string Cell(int row, int column) => "GridCenter/Grid/CellEmptyPref#" + (2 * (row * 5 + column) + 1);

		// Where the crystals stand on the grid.
		private static string[] Crystals(GameRun game) => game.Find("GridCenter/Grid").GetComponentsInChildren<Transform>().Where(t => t.name == "CellColorPref").Select(t => t.position.ToString()).OrderBy(p => p).ToArray();

		/// <summary>
		/// Counts the transforms under the grid that carry a prefab's name, such as CellMistakePref
		/// for mistakes or CellColorPref for coloured cells.
		/// </summary>
		private static int Count(GameRun game, string name) => game.Find("GridCenter/Grid").GetComponentsInChildren<Transform>().Count(t => t.name == name);

		// A new player in the first sublevel, past its welcome dialogue.
		private static GameRun Play(bool cheats = false)
		{
			var game = LevelMenuTests.Open(cheats);
			game.Click(LevelMenuTests.Box(1));
			// Two seconds let the sublevel open before its welcome dialogue is closed.
			game.Seconds(2);
			game.Click("DialoguePanelGui/OkButton");
			return game;
		}

		[Fact]
		public void CellsAreColouredDottedAndDraggedMistakesCostLivesAndRestartAsksFirst()
		{
			var game = Play();
			// (4, 0) is empty, so colouring it adds one mistake mark, takes the lives from 3 to 2
			// and loses the third star.
			game.Mouse(Cell(4, 0));
			Assert.Equal(1, Count(game, "CellMistakePref"));
			Assert.Equal("2", game.Text("MosaicRightPanelGui/LifeText"));
			game.Seconds(2);
			Assert.True(game.Active("MosaicTopPanelGui/Star2"));
			Assert.False(game.Active("MosaicTopPanelGui/Star3"));
			// With 1 passed to Mouse, the empty cell (4, 1) gets a dot rather than colour.
			game.Mouse(Cell(4, 1), 1);
			Assert.Equal(1, Count(game, "CellDotPref"));
			// A drag along row 2 colours every cell it passes, which gives all five colour 1 cells
			// of that row.
			game.Down(Cell(2, 0));
			game.Move(Cell(2, 2));
			game.Move(Cell(2, 4));
			game.Up();
			game.Seconds(1);
			Assert.Equal(5, Count(game, "CellColorPref"));
			// the one cell of colour 2 completes the colour, and play goes back to colour 1
			game.Click("GridCenter/Grid/MosaicGridCanvas/ColorButton_2");
			game.Mouse(Cell(1, 1));
			game.Seconds(2);
			Assert.True(game.Active("GridCenter/Grid/MosaicGridCanvas/ColorButton_2/Completed"));
			Assert.True(game.Active("GridCenter/Grid/MosaicGridCanvas/ColorButton_1/Selection"));

			// In dot mode a plain click dots the empty cell (3, 0), and the mistake count stays at
			// 1.
			game.Click("GridCenter/Grid/MosaicGridCanvas/ModeButton");
			Assert.True(game.Active("GridCenter/Grid/MosaicGridCanvas/ModeButton/DotMode"));
			game.Mouse(Cell(3, 0));
			Assert.Equal(2, Count(game, "CellDotPref"));
			Assert.Equal(1, Count(game, "CellMistakePref"));
			// Hovering the eye button hides the group numbers; moving back onto a cell shows them
			// again.
			game.Move("GridCenter/Grid/MosaicGridCanvas/EyeButton");
			game.Seconds(1);
			Assert.False(game.Active("GridCenter/Grid/GroupNumberPref"));
			game.Move(Cell(0, 0));
			game.Seconds(1);
			Assert.True(game.Active("GridCenter/Grid/GroupNumberPref"));

			// Restart asks first; after OK the colours and mistakes are gone and the lives are
			// back to 3.
			game.Click("MosaicRightPanelGui/RestartButton");
			game.Click("DialoguePanelGui/OkButton");
			game.Seconds(1);
			Assert.Equal(0, Count(game, "CellColorPref") + Count(game, "CellMistakePref"));
			Assert.Equal("3", game.Text("MosaicRightPanelGui/LifeText"));
		}

		[Fact]
		public void BotMovesWinWithStarsPickUpHeartsAndSaveTheMoney()
		{
			var game = Play(cheats: true);
			// With cheats on, B is pressed up to 100 times, ten frames apart, until the win
			// panel's OK button shows.
			for (var i = 0; i < 100 && !game.Active("WinResultPanelGui/OkButton"); i++)
			{
				game.Key(KeyCode.B);
				game.Frames(10);
			}
			game.Seconds(4);
			Assert.True(game.Active("WinResultPanelGui/Star3"));
			// The lives rose from the starting 3 to 6 during the bot's play.
			Assert.Equal("6", game.Text("MosaicRightPanelGui/LifeText"));
			// The money on the win panel must match what the store shows afterwards.
			var money = game.Text("WinResultPanelGui/MoneyText");

			game.Click("WinResultPanelGui/OkButton");
			game.Seconds(1);
			Assert.True(game.Active(LevelMenuTests.Box(1) + "/Lenta/Star3"));
			Assert.False(game.Active(LevelMenuTests.Box(2) + "/Lock"));
			game.Click("LevelMenuPanelGui/CloseButton");
			game.Click("MainPanelGui/StoreButton");
			Assert.Equal(money, game.Text("StorePanelGui/MoneyText"));
		}

		[Fact]
		public void LosingOffersAQuestionAWrongAnswerRestartsARightOneRestoresTheLives()
		{
			var game = Play(cheats: true);
			// Colouring the empty cells uses up the three lives, so the sublevel is lost and the
			// question is offered.
			foreach (var cell in EmptyCells)
				game.Mouse(Cell(cell[0], cell[1]));
			game.Seconds(2);
			Answer(game, false);
			Assert.Equal(0, Count(game, "CellMistakePref"));
			Assert.Equal("3", game.Text("MosaicRightPanelGui/LifeText"));

			// One mistake, then the cheat's Lose; a right answer restores the lives and clears the
			// mistake mark, and one cell is left dotted.
			game.Mouse(Cell(4, 0));
			game.Gui("Cheats");
			game.Gui("Lose");
			game.Seconds(2);
			Answer(game, true);
			Assert.Equal("3", game.Text("MosaicRightPanelGui/LifeText"));
			Assert.Equal(0, Count(game, "CellMistakePref"));
			Assert.Equal(1, Count(game, "CellDotPref"));

			// the question is offered once a game
			game.Gui("Cheats");
			game.Gui("Lose");
			game.Seconds(2);
			// A second loss in the same game offers no question, and OK on the lose panel
			// restarts, clearing the dot.
			Assert.False(game.Active("QuestionPanelGui/PreDialog"));
			game.Click("LoseResultPanelGui/OkButton");
			game.Seconds(1);
			Assert.Equal(0, Count(game, "CellDotPref"));
		}

		// Takes the offered question and answers it, by the answer texts (the right one is the first of the data).
		private static void Answer(GameRun game, bool right)
		{
			game.Click("QuestionPanelGui/PreDialog/OkButton");
			game.Seconds(1);
			var question = game.Text("QuestionPanelGui/Question/Text");
			// An English DataBase looks up the shown question in every level's question table;
			// Single fails if the text is found in none of them or in more than one.
			var dataBase = new DataBase(new UnityResourceLoader(string.Empty, new LogMessager()), "en");
			var rightAnswer = dataBase.LevelTable.Values.SelectMany(level => level.GetQuestionTableList()).Single(q => q.Question == question).Answers[0];
			// Of the three answer buttons, takes the first whose text equals the right answer when
			// right is true, or differs from it when right is false.
			var button = Enumerable.Range(1, 3).Select(n => "QuestionPanelGui/Question/Answer_" + n).First(path => (game.Text(path + "/Text") == rightAnswer) == right);
			game.Click(button);
			game.Seconds(3);
			game.Click("QuestionPanelGui/Question/OkButton");
			game.Seconds(2);
			Assert.False(game.Active("QuestionPanelGui/Question"));
		}

		[Fact]
		public void BonusesFilledByTheCheatOpenCellsEyeAreaFillAndBlast()
		{
			var game = Play(cheats: true);
			game.Gui("Cheats");
			game.Gui("Fill bonuses");
			// After the cheat fills the bonuses, the eye opens three cells and is then no longer
			// ready.
			game.Click("MosaicRightPanelGui/EyeButton");
			game.Seconds(2);
			Assert.Equal(3, Count(game, "CellColorPref"));
			Assert.False(game.Active("MosaicRightPanelGui/EyeButton/Ready"));

			// Area on the centre opens more cells than the eye did, and Fill on the same cell then
			// opens more still.
			game.Click("MosaicRightPanelGui/AreaButton");
			game.Mouse(Cell(2, 2));
			game.Seconds(2);
			var opened = Count(game, "CellColorPref");
			Assert.True(opened > 3);

			game.Click("MosaicRightPanelGui/FillButton");
			game.Mouse(Cell(2, 2));
			game.Seconds(3);
			Assert.True(Count(game, "CellColorPref") > opened);

			// Blast throws the crystals around the centre to unopened cells of their colour (the Eye left some far from it)
			var crystals = Crystals(game);
			// Blast keeps the number of crystals while moving them, is used up, and costs no life.
			game.Click("MosaicRightPanelGui/BlastButton");
			game.Mouse(Cell(2, 2));
			game.Seconds(3);
			var thrown = Crystals(game);
			Assert.Equal(crystals.Length, thrown.Length);
			Assert.NotEqual(crystals, thrown);
			Assert.False(game.Active("MosaicRightPanelGui/BlastButton/Ready"));
			Assert.Equal("3", game.Text("MosaicRightPanelGui/LifeText"));
		}

		// A cell that Blasts reach twice draws a trail each time: the first trail's removal ends with it.
		[Fact]
		public void ACellBlastedTwiceDrawsItsTrailEachTime()
		{
			// This run is only created for the engine state it sets up before the cell renderer is
			// built by hand.
			new GameRun();
			var cell = new MosaicCellRender(new ResourceReferenceManager(), new Index2<LevelGrid>(0, 0), new MosaicEyeController(), new GameObject("Grid"));
			for (var blast = 0; blast < 2; blast++)
			{
				cell.BlastMoveColor(new Index2<LevelGrid>(2, 2), new Index1<PaletteSlot>(1), Color.white, new Vector3(0, 1, 0));
				// One update of 1/60 s after a blast creates the trail, and 180 more, three
				// seconds of game time, must remove it.
				cell.OnUpdate(0, 1f / 60f, Vector2.zero, false);
				Assert.True(cell.TrailGameObject != null);
				for (var frame = 0; frame < 180; frame++)
					cell.OnUpdate(0, 1f / 60f, Vector2.zero, false);
				Assert.True(cell.TrailGameObject == null);
			}
		}

		[Fact]
		public void SettingsInGameShowInstructionsChangeTheDifficultyAfterAConfirmAndLeave()
		{
			var game = Play();
			game.Mouse(Cell(4, 0));
			game.Click("MosaicRightPanelGui/CloseButton");
			game.Click("SettingsPanelGui/InstructionButton");
			Assert.True(game.Active("HelpPanelGui/InfoPanel/Page_1"));
			game.Click("HelpPanelGui/InfoPanel/OkButton");
			game.Click("SettingsPanelGui/BackButton");
			Assert.False(game.Active("SettingsPanelGui/BackButton"));
			Assert.Equal("2", game.Text("MosaicRightPanelGui/LifeText"));

			game.Click("MosaicRightPanelGui/CloseButton");
			game.Click("SettingsPanelGui/DifficultyButton");
			game.Click("DifficultyPanelGui/EasyButton");
			game.Click("DialoguePanelGui/OkButton");
			game.Seconds(1);
			Assert.Equal("3", game.Text("MosaicRightPanelGui/LifeText"));
			Assert.False(game.Active("GridCenter/Grid/MosaicGridCanvas/ColorButton_2"));

			game.Click("MosaicRightPanelGui/CloseButton");
			game.Click("SettingsPanelGui/MainMenuButton");
			Assert.True(game.Active("LevelMenuPanelGui/CloseButton"));
		}

		// The services as StartMono makes them, with a new profile; a sublevel's LevelProgress as MosaicState builds it.
		private sealed class Rules
		{
			/// <summary>
			/// DataBase and Profile are exposed to the tests, while Levels is only used to build
			/// progresses.
			/// </summary>
			public readonly DataBase DataBase;
			public readonly ProfileManager Profile;
			private readonly LevelDataBase Levels;

			public Rules()
			{
				// Engine.Reset and a new persistent data path give each Rules a fresh engine and
				// its own data folder.
				Engine.Reset();
				Application.persistentDataPath = GameRun.NewFolder();
				Resources.Folder = GameRun.SourceResources();
				var log = new LogMessager();
				var config = new ApplicationConfig();
				var settings = new SettingsManager(config.DefaultLanguageId, config);
				DataBase = new DataBase(new UnityResourceLoader(string.Empty, log), settings.LanguageId.Value);
				// Level grids are loaded from the Levels/ folder of the resources.
				Levels = new LevelDataBase(new ResourceFileLoader(Application.dataPath + "/Resources"), "Levels/");
				Profile = new ProfileManager(log, settings, DataBase, new System.Random());
				Profile.Create("Rules");
			}

			public LevelProgress Progress(GameplayMode mode, int level = 1, int sublevel = 1)
			{
				// Level and sublevel numbers start at 1, so Progress with the defaults is the
				// sublevel in the map above.
				var levelNumber = new LevelNumber(new Index1<LevelSet>(level), new Index1<SublevelSet>(sublevel));
				var progress = new LevelProgress(Levels.Get(levelNumber).LevelData, levelNumber, Profile.GetBonusDictionary(), false, mode, Profile, DataBase);
				progress.Init();
				return progress;
			}
		}

		private static readonly Index1<LevelColorSlot> Colour1 = new Index1<LevelColorSlot>(1);

		private static Index2<LevelGrid> At(int row, int column) => new Index2<LevelGrid>(row, column);

		/// <summary>
		/// Plays a single cell with the given click mode.
		/// </summary>
		private static void Move(LevelProgress progress, int row, int column, ClickMode clickMode) => progress.MakeMove(new[] { At(row, column) }, clickMode);

		// The bot's moves until the game ends or the lines force no more: a wrong one throws.
		private static void Solve(LevelProgress progress)
		{
			// Stops at a win or loss, when the bot finds no move, or after 1000 passes.
			for (var pass = 0; progress.State == LevelProgress.StateType.Gameplay && pass < 1000; pass++)
			{
				var moves = new BotController(progress).CalcIteration();
				if (moves.Count == 0)
					return;
				// Each move is played again while MakeMove's First is false and the game is still
				// in play.
				foreach (var move in moves)
					while (progress.State == LevelProgress.StateType.Gameplay && !progress.MakeMove(move).First) { }
			}
		}

		[Fact]
		public void AMistakeCostsALife()
		{
			var progress = new Rules().Progress(GameplayMode.Normal);
			Move(progress, 4, 0, ClickMode.SetColor);
			// Colouring the empty (4, 0) takes the lives from 3 to 2 and marks a mistake without
			// opening the cell.
			Assert.Equal((2, 1), (progress.Life, progress.Mistake));
			Assert.True(progress.ColorProgressList[Colour1].CellMistake[At(4, 0)]);
			Assert.False(progress.CellOpened[At(4, 0)]);
			// A dot on an empty cell changes neither the lives nor the mistakes.
			Move(progress, 4, 1, ClickMode.SetDot);
			Assert.Equal((2, 1), (progress.Life, progress.Mistake));
			// a dot on a cell of the colour opens it, as a mistake
			Move(progress, 4, 2, ClickMode.SetDot);
			Assert.Equal((1, 2), (progress.Life, progress.Mistake));
			Assert.True(progress.CellOpened[At(4, 2)]);
			// and completes the line, which dots the rest of it
			Assert.True(progress.ColorProgressList[Colour1].CellDot[At(4, 4)]);
		}

		[Fact]
		public void ACompletedFigureDotsTheCellsAroundItAndADottedCellIsNotColoured()
		{
			var rules = new Rules();
			foreach (var mode in new[] { GameplayMode.Normal, GameplayMode.Expert })
			{
				var progress = rules.Progress(mode);
				Move(progress, 0, 1, ClickMode.SetColor);
				var life = progress.Life;
				// (0, 1) is a colour 1 figure of one cell whose neighbours are empty or colour 2:
				// in Normal, completing it dots (0, 0), (0, 2) and (1, 1), and in Expert nothing
				// is dotted.
				var figure = mode == GameplayMode.Normal;
				Assert.Equal(figure, progress.ColorProgressList[Colour1].CellDot[At(0, 2)]);
				Assert.Equal(figure, progress.ColorProgressList[Colour1].CellDot[At(1, 1)]);
				Move(progress, 0, 0, ClickMode.SetColor);
				// In Normal the dotted (0, 0) takes no colour and costs nothing; in Expert it is
				// an ordinary mistake that costs a life.
				Assert.Equal(figure ? life : life - 1, progress.Life);
				Assert.Equal(!figure, progress.ColorProgressList[Colour1].CellMistake[At(0, 0)]);
			}
		}

		[Fact]
		public void EasyPlaysEveryColouredCellAsOneColour()
		{
			var rules = new Rules();
			foreach (var mode in new[] { GameplayMode.Easy, GameplayMode.Normal })
			{
				var progress = rules.Progress(mode);
				// (1, 1) is colour 2 while colour 1 is selected: Easy opens it, while Normal
				// counts a mistake.
				Move(progress, 1, 1, ClickMode.SetColor);
				Assert.Equal(mode == GameplayMode.Easy, progress.CellOpened[At(1, 1)]);
				Assert.Equal(mode == GameplayMode.Easy ? 0 : 1, progress.Mistake);
			}
		}

		[Fact]
		public void TheBotWinsEveryLevelWithoutAMistake()
		{
			var rules = new Rules();
			// The profile is completed before the bot plays all 3 × 4 × 7 = 84 games.
			rules.Profile.CheatCompleteAll();
			foreach (var mode in new[] { GameplayMode.Easy, GameplayMode.Normal, GameplayMode.Expert })
				foreach (var level in Enumerable.Range(1, 4))
					foreach (var sublevel in Enumerable.Range(1, 7))
					{
						var progress = rules.Progress(mode, level, sublevel);
						Solve(progress);
						// Putting mode, level and sublevel in the tuple names the failing game in
						// the assertion message.
						Assert.Equal((mode, level, sublevel, 0, LevelProgress.StateType.Win), (mode, level, sublevel, progress.Mistake, progress.State));
					}
		}

		[Fact]
		public void AFinishedLevelWinsWithStarsByMistakesSavedToTheProfile()
		{
			var rules = new Rules();
			// Each pass plays a new progress on the same profile; 2, 1 and then 0 mistakes give 1,
			// 2 and then 3 stars, which rise, so the profile's count is always the latest result.
			foreach (var mistakes in new[] { 2, 1, 0 })
			{
				var progress = rules.Progress(GameplayMode.Normal);
				foreach (var cell in EmptyCells.Take(mistakes))
					Move(progress, cell[0], cell[1], ClickMode.SetColor);
				Solve(progress);
				Assert.Equal(LevelProgress.StateType.Win, progress.State);
				Assert.Equal(3 - mistakes, progress.StarCount);
				Assert.Equal(3 - mistakes, rules.Profile.GetSublevelStarLogic(progress.LevelNumber));
			}
			// The level money is paid once across the three wins.
			Assert.Equal(DataBaseHelper.GetLevelMoney(rules.DataBase, new LevelNumber(new Index1<LevelSet>(1), new Index1<SublevelSet>(1))), rules.Profile.GetCurrentProfileMoney());
		}
	}
}
