using Utils;

namespace GameLogic
{
	// One cell mark: a crystal opened (SetColor) or a colour's dot (SetDot), set or removed.
	public class LevelChangeset
	{
		public readonly Index2<LevelGrid> CellCoord;
		public readonly ClickMode ClickMode;
		// The dot's colour; a SetColor changeset holds the empty colour.
		public readonly Index1<LevelColorSlot> ColorIndex;
		public readonly bool Remove;

		private LevelChangeset(Index2<LevelGrid> cellCoord, ClickMode clickMode, Index1<LevelColorSlot> colorIndex, bool remove)
		{
			CellCoord = cellCoord;
			ClickMode = clickMode;
			ColorIndex = colorIndex;
			Remove = remove;
		}

		public static LevelChangeset SetColor(Index2<LevelGrid> cellCoord)
		{
			return new LevelChangeset(cellCoord, ClickMode.SetColor, LevelColorSlot.EmptyColor(), false);
		}

		public static LevelChangeset SetDot(Index2<LevelGrid> cellCoord, Index1<LevelColorSlot> colorIndex)
		{
			return new LevelChangeset(cellCoord, ClickMode.SetDot, colorIndex, false);
		}

		public static LevelChangeset RemoveColor(Index2<LevelGrid> cellCoord)
		{
			return new LevelChangeset(cellCoord, ClickMode.SetColor, LevelColorSlot.EmptyColor(), true);
		}

		public static LevelChangeset RemoveDot(Index2<LevelGrid> cellCoord, Index1<LevelColorSlot> colorIndex)
		{
			return new LevelChangeset(cellCoord, ClickMode.SetDot, colorIndex, true);
		}

		// Only the mark: the callers check completion and add the effects.
		public void Apply(LevelProgress levelProgress)
		{
			if (ClickMode == ClickMode.SetDot)
			{
				levelProgress.ColorProgressList[ColorIndex].CellDot.Set(CellCoord, !Remove);
				return;
			}

			levelProgress.CellOpened.Set(CellCoord, !Remove);
			if (!Remove)
			{
				// An opened cell is known not to be of any other colour, as when it is clicked.
				var cellColorIndex = levelProgress.LevelDataFilter.GetColorLogic(CellCoord);
				foreach (var colorProgress in levelProgress.ColorProgressList)
				{
					if (colorProgress.ColorIndex != cellColorIndex)
					{
						colorProgress.CellDot.Set(CellCoord, true);
					}
				}
			}
		}
	}

	// One line through one colour, by position along the line.
	public abstract class LineCellInfo
	{
		protected readonly Index1<LevelColorSlot> ColorIndex;
		protected readonly LevelProgress LevelProgress;

		protected LineCellInfo(Index1<LevelColorSlot> colorIndex, LevelProgress levelProgress)
		{
			ColorIndex = colorIndex;
			LevelProgress = levelProgress;
		}

		public abstract Index2<LevelGrid> GetCellCoord(int position);

		public bool CellOpened(int position)
		{
			return LevelProgress.CellOpened[GetCellCoord(position)];
		}

		public bool CellDot(int position)
		{
			return LevelProgress.ColorProgressList[ColorIndex].CellDot[GetCellCoord(position)];
		}

		public LevelChangeset GetSetDotChangeset(int position)
		{
			return LevelChangeset.SetDot(GetCellCoord(position), ColorIndex);
		}
	}

	public class RowCellInfo : LineCellInfo
	{
		private readonly Index1<LevelRow> Row;

		public RowCellInfo(Index1<LevelRow> row, Index1<LevelColorSlot> colorIndex, LevelProgress levelProgress) : base(colorIndex, levelProgress)
		{
			Row = row;
		}

		public override Index2<LevelGrid> GetCellCoord(int position)
		{
			return LevelProgress.LevelData.LevelGrid.GetIndex(Row, new Index1<LevelColumn>(position));
		}
	}

	public class ColumnCellInfo : LineCellInfo
	{
		private readonly Index1<LevelColumn> Column;

		public ColumnCellInfo(Index1<LevelColumn> column, Index1<LevelColorSlot> colorIndex, LevelProgress levelProgress) : base(colorIndex, levelProgress)
		{
			Column = column;
		}

		public override Index2<LevelGrid> GetCellCoord(int position)
		{
			return LevelProgress.LevelData.LevelGrid.GetIndex(new Index1<LevelRow>(position), Column);
		}
	}

	// The result of a click on one cell.
	public class CellMoveInfo
	{
		public readonly LevelChangeset LevelChangeset;
		public readonly FxProcess FxProcess;
		public readonly bool CheckBonus;

		public CellMoveInfo(LevelChangeset levelChangeset, FxProcess fxProcess, bool checkBonus)
		{
			LevelChangeset = levelChangeset;
			FxProcess = fxProcess;
			CheckBonus = checkBonus;
		}
	}

	// The Blast bonus moves a crystal or a dot from one cell to another (to itself when there is nowhere to go).
	public class BlastMove
	{
		public readonly LevelChangeset RemoveLevelChangeset;
		public readonly LevelChangeset SetLevelChangeset;

		public BlastMove(Index2<LevelGrid> fromCellCoord, Index2<LevelGrid> toCellCoord, Index1<LevelColorSlot> colorIndex, bool dot)
		{
			RemoveLevelChangeset = dot ? LevelChangeset.RemoveDot(fromCellCoord, colorIndex) : LevelChangeset.RemoveColor(fromCellCoord);
			SetLevelChangeset = dot ? LevelChangeset.SetDot(toCellCoord, colorIndex) : LevelChangeset.SetColor(toCellCoord);
		}
	}
}
