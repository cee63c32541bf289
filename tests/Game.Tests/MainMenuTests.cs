/*
 * Tests the main menu screens end to end through GameRun, each test with its own run and a created
 * profile: profile creation and removal, help paging, settings and language, the difficulty
 * choice, and the more-games and quit buttons. Saving is checked by building a second GameRun on
 * the first one's DataFolder, which reads back what the first run stored. Clicks go by GUI path
 * strings, and Seconds advances game time so that transitions finish before the next assertion.
 */
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class MainMenuTests
	{
		/// <summary>
		/// Path prefix of the profile list panel, joined with child names such as CreateButton or
		/// ProfileButton_0.
		/// </summary>
		private const string Profile = "ProfilePanelGui/MainProfilePanel/";
		private const string Settings = "SettingsPanelGui/";

		[Fact]
		public void FirstStartAsksForANameAndGreetsTheNewProfile()
		{
			var game = new GameRun();
			Assert.True(game.Active("ProfilePanelGui/NewProfilePanel"));
			// An empty name is refused: CreateButton leaves the new profile panel up with its
			// ErrorText shown.
			game.Type("ProfilePanelGui/NewProfilePanel/NameInputField", "");
			game.Click("ProfilePanelGui/NewProfilePanel/CreateButton");
			Assert.True(game.Active("ProfilePanelGui/NewProfilePanel/ErrorText"));
			game.CreateProfile("Alice");
			Assert.Equal("Hello, Alice!", game.Text("GreetingPanel/GreetingText"));
		}

		[Fact]
		public void ProfilesAreCreatedSelectedAndRemovedAfterConfirming()
		{
			var game = new GameRun().CreateProfile("Alice");
			game.Click("MainPanelGui/ProfileButton");
			game.Click(Profile + "CreateButton");
			game.CreateProfile("Bob");
			Assert.Equal("Hello, Bob!", game.Text("GreetingPanel/GreetingText"));
			game.Click("MainPanelGui/ProfileButton");
			// After Bob is created, Alice is still the first entry, so ProfileButton_0 selects her
			// for removal.
			game.Click(Profile + "ProfileButton_0");
			game.Click(Profile + "RemoveButton");
			Assert.True(game.Active("DialoguePanelGui"));
			// The list stays as it was until the dialogue is confirmed.
			Assert.Equal("Alice", game.Text(Profile + "ProfileButton_0/Text"));
			game.Click("DialoguePanelGui/OkButton");
			Assert.Equal("Bob", game.Text(Profile + "ProfileButton_0/Text"));
			// With one profile left, the second list button is still there but cannot be clicked.
			Assert.False(game.Find(Profile + "ProfileButton_1").GetComponent<Button>().interactable);
			game.Click(Profile + "OkButton");
			Assert.Equal("Hello, Bob!", game.Text("GreetingPanel/GreetingText"));
		}

		[Fact]
		public void HelpPagesTurnLeftRightAndByDotThenOkGoesBack()
		{
			var game = new GameRun().CreateProfile("Alice");
			game.Click("MainPanelGui/HelpButton");
			Assert.True(game.Active("HelpPanelGui/InfoPanel/Page_1"));
			Assert.False(game.Active("HelpPanelGui/LeftPanel"));
			game.Click("HelpPanelGui/RightPanel/RightButton");
			Assert.True(game.Active("HelpPanelGui/InfoPanel/Page_2"));
			// A page dot jumps straight to its page; on page 9 the right panel is hidden, as the
			// left one is on page 1.
			game.Click("HelpPanelGui/InfoPanel/PageDot_9");
			Assert.True(game.Active("HelpPanelGui/InfoPanel/Page_9"));
			Assert.False(game.Active("HelpPanelGui/RightPanel"));
			game.Click("HelpPanelGui/LeftPanel/LeftButton");
			Assert.True(game.Active("HelpPanelGui/InfoPanel/Page_8"));
			game.Click("HelpPanelGui/InfoPanel/OkButton");
			game.Seconds(1);
			Assert.False(game.Active("HelpPanelGui/InfoPanel"));
			Assert.True(game.Active("MainPanelGui/PlayButton"));
		}

		// Fullscreen is left to the engine (Screen.fullScreen), as in Unity, which keeps it.
		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void SettingsAreKeptAcrossStarts(bool mobile)
		{
			var game = new GameRun(mobile).CreateProfile("Alice");
			// The expert mode toggle sits on the menu layout, not on the settings panel, and must
			// be kept as well.
			game.Click("UiMenuLayoutGui/ExpertModeToggle");
			game.Click("MainPanelGui/SettingsButton");
			game.Type(Settings + "SoundSlider", "0.25");
			game.Type(Settings + "MusicSlider", "0.5");
			game.Click(Settings + "CustomCursorToggle");
			game.Click(Settings + "DarkThemeToggle");
			game.Click(Settings + "FullscreenToggle");
			game.Click(Settings + "OkButton");

			// A new run on the same data folder starts from what the first run saved.
			game = new GameRun(mobile, game.DataFolder);
			Assert.True(game.Find("UiMenuLayoutGui/ExpertModeToggle").GetComponent<Toggle>().isOn);
			// The custom cursor that was switched on is applied at start, before the settings are
			// opened.
			Assert.NotNull(Cursor.CurrentTexture);
			game.Click("MainPanelGui/SettingsButton");
			Assert.Equal(0.25f, game.Find(Settings + "SoundSlider").GetComponent<Slider>().value);
			Assert.Equal(0.5f, game.Find(Settings + "MusicSlider").GetComponent<Slider>().value);
			Assert.True(game.Find(Settings + "CustomCursorToggle").GetComponent<Toggle>().isOn);
			Assert.True(game.Find(Settings + "DarkThemeToggle").GetComponent<Toggle>().isOn);
			Assert.True(game.Find(Settings + "FullscreenToggle").GetComponent<Toggle>().isOn);
			// On mobile the settings are written to PlayerPrefs.txt in the data folder; on desktop
			// that file must not exist.
			Assert.Equal(mobile, File.Exists(Path.Combine(game.DataFolder, "PlayerPrefs.txt")));
		}

		[Fact]
		public void ChosenLanguageChangesEveryTextOnScreenAndIsKept()
		{
			// Every non-empty English text from the source resources; after the switch, none of
			// them may be left on screen.
			var texts = JsonDocument.Parse(File.ReadAllText(Path.Combine(GameRun.SourceResources(), "Texts_en.json"))).RootElement.GetProperty("Texts");
			var english = texts.EnumerateObject().Select(p => p.Value.GetString()).Where(t => t != "").ToHashSet();
			var game = new GameRun().CreateProfile("Alice");
			game.Click("MainPanelGui/SettingsButton");
			Assert.Contains("Settings", game.Texts());
			game.Click(Settings + "LanguageButton");
			game.Click("LanguageWindowPanelGui/ScrollArea/ScrollPanel/LanguageButtonGui#2");
			game.Click("LanguageWindowPanelGui/OkButton");
			game.Click(Settings + "OkButton");
			game.Seconds(1);
			Assert.DoesNotContain(game.Texts(), english.Contains);
			var greeting = game.Text("GreetingPanel/GreetingText");
			// The greeting must be translated, so it is neither empty nor the English one, and a
			// later run must show the same greeting.
			Assert.DoesNotContain(greeting, new[] { "", "Hello, Alice!" });
			Assert.Equal(greeting, new GameRun(false, game.DataFolder).Text("GreetingPanel/GreetingText"));
		}

		[Fact]
		public void FirstPlayAsksTheDifficultyAndStoresIt()
		{
			var game = new GameRun().CreateProfile("Alice");
			game.Click("MainPanelGui/PlayButton");
			game.Click("DifficultyPanelGui/EasyButton");
			Assert.True(game.Active("LevelBoxContainerGui"));
			// A new run shows that the difficulty was saved: Easy is selected, Normal is not, and
			// expert mode is off.
			game = new GameRun(false, game.DataFolder);
			Assert.False(game.Find("UiMenuLayoutGui/ExpertModeToggle").GetComponent<Toggle>().isOn);
			game.Click("MainPanelGui/SettingsButton");
			game.Click(Settings + "DifficultyButton");
			Assert.True(game.Active("DifficultyPanelGui/EasyButton/Selection"));
			Assert.False(game.Active("DifficultyPanelGui/NormalButton/Selection"));
			game.Click("DifficultyPanelGui/EasyButton");
			game.Click(Settings + "OkButton");
			game.Click("MainPanelGui/PlayButton");
			// With a difficulty stored, Play goes straight to the level menu without asking again.
			Assert.False(game.Active("DifficultyPanelGui"));
			Assert.True(game.Active("LevelBoxContainerGui"));
		}

		[Fact]
		public void MoreGamesOpenTheirUrlsAndQuitAsksFirst()
		{
			var game = new GameRun().CreateProfile("Alice");
			game.Click("UiMenuLayoutGui/MoreGamesButton");
			game.Click("UiMoreGamesGui/GameButton_2");
			Assert.StartsWith("https://", Assert.Single(Application.OpenedUrls));
			game.Click("UiMoreGamesGui/HideButton");
			game.Seconds(1);
			Assert.False(game.Active("UiMoreGamesGui/GameButton_2"));
			game.Click("MainTopRightPanelGui/CloseButton");
			// Cancel leaves QuitRequested false; only OK on the dialogue sets it.
			game.Click("DialoguePanelGui/CancelButton");
			Assert.False(Application.QuitRequested);
			game.Click("MainTopRightPanelGui/CloseButton");
			game.Click("DialoguePanelGui/OkButton");
			Assert.True(Application.QuitRequested);
		}
	}
}
