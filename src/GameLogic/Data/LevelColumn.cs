namespace GameLogic
{
	// the columns of a level, 0-based
	public class LevelColumn : SetInfo1<LevelColumn>
	{
		public LevelColumn(int columnCount) : base(columnCount, 0) { }
	}
}
