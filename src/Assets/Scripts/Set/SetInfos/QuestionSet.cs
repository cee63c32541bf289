/*
 * Defines QuestionSet as a SetInfo1 whose base constructor receives 3 and 1.
 */
namespace GameLogic
{
	public class QuestionSet : SetInfo1<QuestionSet>
	{
		public QuestionSet() : base(3, 1)
		{ }
	}
}
