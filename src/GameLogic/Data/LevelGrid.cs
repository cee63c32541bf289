using Utils;

namespace GameLogic
{
	// the cells of a level, 0-based rows and columns
	public class LevelGrid : SetInfo2<LevelGrid, LevelRow, LevelColumn>
	{
		public readonly LevelRow LevelRow;
		public readonly LevelColumn LevelColumn;

		public LevelGrid(int rowCount, int columnCount) : base(rowCount, columnCount, 0, 0)
		{
			LevelRow = new LevelRow(rowCount);
			LevelColumn = new LevelColumn(columnCount);
		}
	}
}
