using Xunit;

namespace Game.Tests
{
	public class MainMenuTests
	{
		[Fact]
		public void FirstStartAsksForANameAndGreetsTheNewProfile()
		{
			var game = new GameRun();
			Assert.True(game.Active("ProfilePanelGui/NewProfilePanel"));
			game.Type("ProfilePanelGui/NewProfilePanel/NameInputField", "");
			game.Click("ProfilePanelGui/NewProfilePanel/CreateButton");
			Assert.True(game.Active("ProfilePanelGui/NewProfilePanel/ErrorText"));
			game.CreateProfile("Alice");
			Assert.Equal("Hello, Alice!", game.Text("GreetingPanel/GreetingText"));
		}
	}
}
