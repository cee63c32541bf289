using System.Collections.Generic;
using System.Linq;
using Utils;

namespace GameLogic
{
	public class BotMove
	{
		public readonly Index1<LevelColorSlot> SelectedColorIndex;
		public readonly Index2<LevelGrid> CellCoord;
		// SetColor: open as this colour; SetDot: mark not this colour.
		public readonly ClickMode ClickMode;

		public BotMove(Index1<LevelColorSlot> selectedColorIndex, Index2<LevelGrid> cellCoord, ClickMode clickMode)
		{
			SelectedColorIndex = selectedColorIndex;
			CellCoord = cellCoord;
			ClickMode = clickMode;
		}
	}

	// Finds the moves that the line clues and the marked cells force, from what the player sees only: every move is right.
	public class BotController
	{
		private enum CellState
		{
			Unknown,
			Filled,
			Empty
		}

		private readonly LevelProgress LevelProgress;

		public BotController(LevelProgress levelProgress)
		{
			LevelProgress = levelProgress;
		}

		// The moves of one pass over every colour, the selected colour first.
		public List<BotMove> CalcIteration()
		{
			var moveList = new List<BotMove>();
			var selected = LevelProgress.ColorProgressList[LevelProgress.SelectedColorIndex];
			CalcIterationColor(moveList, selected);
			foreach (var colorProgress in LevelProgress.ColorProgressList)
			{
				if (colorProgress != selected)
				{
					CalcIterationColor(moveList, colorProgress);
				}
			}
			return moveList;
		}

		// Adds this colour's moves: one pass of the line solver over each row and column.
		public void CalcIterationColor(List<BotMove> moveList, ColorProgress colorProgress)
		{
			var colorIndex = colorProgress.ColorIndex;
			var cellCoordSet = new HashSet<Index2<LevelGrid>>();
			foreach (var lineProgress in colorProgress.RowProgressList)
			{
				CalcLine(moveList, cellCoordSet, colorIndex, lineProgress.GroupProgressList, lineProgress.Length, new RowCellInfo(lineProgress.Index, colorIndex, LevelProgress));
			}
			foreach (var lineProgress in colorProgress.ColumnProgressList)
			{
				CalcLine(moveList, cellCoordSet, colorIndex, lineProgress.GroupProgressList, lineProgress.Length, new ColumnCellInfo(lineProgress.Index, colorIndex, LevelProgress));
			}
		}

		// Plays the forced moves until none is left, but leaves the last closed cell to the player,
		// since the game is won only by a move made during the gameplay.
		public void AutoComplete()
		{
			var moveList = CalcIteration();
			while (moveList.Any())
			{
				foreach (var botMove in moveList)
				{
					if (botMove.ClickMode == ClickMode.SetColor && ClosedCellCount() <= 1)
					{
						return;
					}
					if (!LevelProgress.MakeMove(botMove).First)
					{
						LevelProgress.MakeMove(botMove);
					}
				}
				moveList = CalcIteration();
			}
		}

		private int ClosedCellCount()
		{
			return LevelProgress.LevelData.LevelGrid.Count(cellCoord => !LevelProgress.CellOpened[cellCoord] && GameplayHelper.NotEmptyColor(LevelProgress.LevelDataFilter.GetColorLogic(cellCoord)));
		}

		private void CalcLine(List<BotMove> moveList, HashSet<Index2<LevelGrid>> cellCoordSet, Index1<LevelColorSlot> colorIndex, List<GroupProgress> groupProgressList, int length, LineCellInfo lineCellInfo)
		{
			var cells = new CellState[length];
			for (int j = 0; j < length; j++)
			{
				if (lineCellInfo.CellOpened(j))
				{
					cells[j] = LevelProgress.LevelDataFilter.GetColorLogic(lineCellInfo.GetCellCoord(j)) == colorIndex ? CellState.Filled : CellState.Empty;
				}
				else if (lineCellInfo.CellDot(j))
				{
					cells[j] = CellState.Empty;
				}
			}
			if (cells.All(cell => cell != CellState.Unknown))
			{
				return;
			}

			bool[] canFill;
			bool[] canEmpty;
			SolveLine(cells, groupProgressList.Select(group => group.Count).ToArray(), out canFill, out canEmpty);

			for (int j = 0; j < length; j++)
			{
				if (cells[j] == CellState.Unknown && canFill[j] != canEmpty[j])
				{
					var cellCoord = lineCellInfo.GetCellCoord(j);
					if (cellCoordSet.Add(cellCoord))
					{
						moveList.Add(new BotMove(colorIndex, cellCoord, canFill[j] ? ClickMode.SetColor : ClickMode.SetDot));
					}
				}
			}
		}

		// For each cell: can it be filled / empty in some placement of the groups that agrees with the known cells.
		private static void SolveLine(CellState[] cells, int[] groups, out bool[] canFill, out bool[] canEmpty)
		{
			int n = cells.Length;
			int k = groups.Length;
			// emptyBefore[i]: known-empty cells among 0 .. i-1.
			var emptyBefore = new int[n + 1];
			for (int i = 0; i < n; i++)
			{
				emptyBefore[i + 1] = emptyBefore[i] + (cells[i] == CellState.Empty ? 1 : 0);
			}
			bool fillable(int from, int count) => emptyBefore[from + count] == emptyBefore[from];
			bool emptiable(int i) => cells[i] != CellState.Filled;

			// head[i, g]: cells 0 .. i-1 hold exactly the groups 0 .. g-1.
			var head = new bool[n + 1, k + 1];
			head[0, 0] = true;
			for (int i = 1; i <= n; i++)
			{
				for (int g = 0; g <= k; g++)
				{
					head[i, g] = emptiable(i - 1) && head[i - 1, g];
					if (!head[i, g] && g > 0 && i >= groups[g - 1] && fillable(i - groups[g - 1], groups[g - 1]))
					{
						int start = i - groups[g - 1];
						head[i, g] = start == 0 ? g == 1 : emptiable(start - 1) && head[start - 1, g - 1];
					}
				}
			}

			// tail[i, g]: cells i .. n-1 hold exactly the groups g .. k-1.
			var tail = new bool[n + 1, k + 1];
			tail[n, k] = true;
			for (int i = n - 1; i >= 0; i--)
			{
				for (int g = k; g >= 0; g--)
				{
					tail[i, g] = emptiable(i) && tail[i + 1, g];
					if (!tail[i, g] && g < k && i + groups[g] <= n && fillable(i, groups[g]))
					{
						int end = i + groups[g];
						tail[i, g] = end == n ? g == k - 1 : emptiable(end) && tail[end + 1, g + 1];
					}
				}
			}

			canFill = new bool[n];
			canEmpty = new bool[n];
			for (int j = 0; j < n; j++)
			{
				for (int g = 0; g <= k && !canEmpty[j]; g++)
				{
					canEmpty[j] = emptiable(j) && head[j, g] && tail[j + 1, g];
				}
			}
			for (int g = 0; g < k; g++)
			{
				for (int start = 0; start + groups[g] <= n; start++)
				{
					int end = start + groups[g];
					var left = start == 0 ? g == 0 : emptiable(start - 1) && head[start - 1, g];
					var right = end == n ? g == k - 1 : emptiable(end) && tail[end + 1, g + 1];
					if (left && right && fillable(start, groups[g]))
					{
						for (int j = start; j < end; j++)
						{
							canFill[j] = true;
						}
					}
				}
			}
		}
	}
}
