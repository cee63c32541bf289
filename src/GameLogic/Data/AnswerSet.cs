namespace GameLogic
{
	// the answers of a question; MinIndex is the right one
	public class AnswerSet : SetInfo1<AnswerSet>
	{
		public AnswerSet() : base(3, 1) { }
	}
}
