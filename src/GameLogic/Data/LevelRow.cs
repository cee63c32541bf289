namespace GameLogic
{
	// the rows of a level, 0-based
	public class LevelRow : SetInfo1<LevelRow>
	{
		public LevelRow(int rowCount) : base(rowCount, 0) { }
	}
}
