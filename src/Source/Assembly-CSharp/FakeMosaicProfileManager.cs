/*
 * Implements IMosaicProfileManager with fixed answers: always the first level and question, no
 * recorded progress, a money reward always available, zero money.
 */
namespace GameLogic
{
	public class FakeMosaicProfileManager : IMosaicProfileManager
	{
		public FakeMosaicProfileManager()
		{
		}

		public QuestionNumber GetRandomQuestion()
		{
			return new QuestionNumber(SetInfoHelper.LevelSet.MinIndex, SetInfoHelper.QuestionSet.MinIndex);
		}

		public void SetQuestionShowed(QuestionNumber questionNumber)
		{
		}

		public void CompleteSublevel(LevelNumber levelNumber, int star)
		{
		}

		public bool ExistMoneyReward(LevelNumber levelNumber)
		{
			return true;
		}

		public int GetCurrentProfileMoney()
		{
			return 0;
		}
	}
}
