using System.Collections.Generic;
using Utils;

namespace GameLogic
{
	// The solving state of one colour: its dots, its mistakes, the clues of its lines and its figures.
	public class ColorProgress
	{
		public readonly Index1<LevelColorSlot> ColorIndex;
		public bool Completed;

		// This colour is known not to be here.
		public readonly Array2<LevelGrid, bool> CellDot;
		// A wrong click of this colour here.
		public readonly Array2<LevelGrid, bool> CellMistake;
		public readonly Array1<LevelRow, LineProgress<LevelRow>> RowProgressList;
		public readonly Array1<LevelColumn, LineProgress<LevelColumn>> ColumnProgressList;
		public readonly List<FigureProgress> FigureProgressList = new List<FigureProgress>();

		private readonly LevelGrid LevelGrid;

		public ColorProgress(Index1<LevelColorSlot> colorIndex, LevelGrid levelGrid, LevelData levelData)
		{
			ColorIndex = colorIndex;
			LevelGrid = levelGrid;
			CellDot = new Array2<LevelGrid, bool>(levelGrid);
			CellMistake = new Array2<LevelGrid, bool>(levelGrid);

			RowProgressList = new Array1<LevelRow, LineProgress<LevelRow>>(levelGrid.LevelRow);
			foreach (var row in levelGrid.LevelRow)
			{
				RowProgressList.Set(row, new LineProgress<LevelRow>(LineType.Row, row, levelGrid.ColumnCount));
			}

			ColumnProgressList = new Array1<LevelColumn, LineProgress<LevelColumn>>(levelGrid.LevelColumn);
			foreach (var column in levelGrid.LevelColumn)
			{
				ColumnProgressList.Set(column, new LineProgress<LevelColumn>(LineType.Column, column, levelGrid.RowCount));
			}

			RefreshFigureProgressList(new MulticolorLevelDataFilter(levelData));
		}

		// A figure is a whole 4-connected region of this colour.
		public void RefreshFigureProgressList(ILevelDataFilter levelDataFilter)
		{
			FigureProgressList.Clear();
			var processed = new HashSet<Index2<LevelGrid>>();

			foreach (var cellCoord in LevelGrid)
			{
				if (processed.Contains(cellCoord) || levelDataFilter.GetColorLogic(cellCoord) != ColorIndex)
				{
					continue;
				}

				processed.Add(cellCoord);
				var cellCoordList = new List<Index2<LevelGrid>> { cellCoord };
				for (int i = 0; i < cellCoordList.Count; i++)
				{
					foreach (var nearCellCoord in FigureProgress.TraverseNear(cellCoordList[i]))
					{
						if (LevelGrid.InRange(nearCellCoord) && !processed.Contains(nearCellCoord) && levelDataFilter.GetColorLogic(nearCellCoord) == ColorIndex)
						{
							processed.Add(nearCellCoord);
							cellCoordList.Add(nearCellCoord);
						}
					}
				}

				FigureProgressList.Add(new FigureProgress(cellCoordList));
			}
		}
	}

	// One row or column of one colour.
	public class LineProgress<T>
	{
		public readonly LineType LineType;
		public readonly Index1<T> Index;
		public readonly int Length;
		public readonly List<GroupProgress> GroupProgressList = new List<GroupProgress>();
		public bool Completed;

		public LineProgress(LineType lineType, Index1<T> index, int length)
		{
			LineType = lineType;
			Index = index;
			Length = length;
		}
	}

	// One clue number: a maximal run of the colour in a line, at positions TruePosition .. TruePosition + Count - 1.
	public class GroupProgress
	{
		public readonly int Count;
		public readonly int TruePosition;
		public readonly LineType LineType;
		public readonly int LineIndex;
		public readonly int GroupIndex;
		public int GroupCount;
		public bool Completed;

		public GroupProgress(int count, int truePosition, LineType lineType, int lineIndex, int groupIndex)
		{
			Count = count;
			TruePosition = truePosition;
			LineType = lineType;
			LineIndex = lineIndex;
			GroupIndex = groupIndex;
		}
	}
}
