namespace GameLogic
{
	// what a mosaic asks of the profile: ProfileManager in the game, FakeMosaicProfileManager in the editor's test-play
	public interface IMosaicProfileManager
	{
		bool ExistMoneyReward(LevelNumber levelNumber);
		QuestionNumber GetRandomQuestion();
		void SetQuestionShowed(QuestionNumber questionNumber);
		int GetCurrentProfileMoney();
		void CompleteSublevel(LevelNumber levelNumber, int star);
	}
}
