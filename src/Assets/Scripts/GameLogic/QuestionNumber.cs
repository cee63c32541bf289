/*
 * Holds an immutable pair of indices, one typed for LevelSet and one for QuestionSet, both
 * assigned once by the constructor.
 */
namespace GameLogic
{
    public class QuestionNumber
    {
        public readonly Index1<LevelSet> LevelIndex;
        public readonly Index1<QuestionSet> QuestionIndex;

        public QuestionNumber(Index1<LevelSet> levelIndex, Index1<QuestionSet> questionIndex)
        {
            this.LevelIndex = levelIndex;
            this.QuestionIndex = questionIndex;
        }
    }
}
