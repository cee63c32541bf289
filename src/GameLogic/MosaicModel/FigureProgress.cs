using System.Collections.Generic;
using System.Linq;
using Utils;

namespace GameLogic
{
	public class FigureProgress
	{
		// (row, column) step to the neighbour, then the corners where the boundary edge on that side starts and ends,
		// going round each cell clockwise (corner (r, c) is the top-left corner of cell (r, c)).
		private static readonly int[][] Sides =
		{
			new[] { -1, 0, 0, 0, 0, 1 },
			new[] { 0, 1, 0, 1, 1, 1 },
			new[] { 1, 0, 1, 1, 1, 0 },
			new[] { 0, -1, 1, 0, 0, 0 },
		};

		public bool Completed;
		public readonly List<Index2<LevelGrid>> CellCoordList;
		public readonly List<FigureCircuit> FigureCircuitList = new List<FigureCircuit>();

		public FigureProgress(List<Index2<LevelGrid>> cellCoordList)
		{
			CellCoordList = cellCoordList;
			var cellCoordSet = new HashSet<Index2<LevelGrid>>(cellCoordList);

			var edgeList = new List<(FigureEdge Edge, (int, int) Start, (int, int) End)>();
			foreach (var cellCoord in cellCoordList)
			{
				foreach (var side in Sides)
				{
					var emptyCellCoord = cellCoord.Plus(new IndexDelta2<LevelGrid>(side[0], side[1]));
					if (!cellCoordSet.Contains(emptyCellCoord))
					{
						edgeList.Add((new FigureEdge(cellCoord, emptyCellCoord), (cellCoord.Row + side[2], cellCoord.Column + side[3]), (cellCoord.Row + side[4], cellCoord.Column + side[5])));
					}
				}
			}

			// Every corner has as many edges coming in as going out, so following the edges closes each loop.
			var edgeByStart = edgeList.ToLookup(edge => edge.Start);
			var used = new HashSet<FigureEdge>();
			foreach (var first in edgeList)
			{
				var circuit = new List<FigureEdge>();
				var current = first;
				while (current.Edge != null && used.Add(current.Edge))
				{
					circuit.Add(current.Edge);
					current = edgeByStart[current.End].FirstOrDefault(edge => !used.Contains(edge.Edge));
				}

				if (circuit.Any())
				{
					FigureCircuitList.Add(new FigureCircuit(circuit));
				}
			}
		}

		public static IEnumerable<Index2<LevelGrid>> TraverseNear(Index2<LevelGrid> cellCoord)
		{
			return Sides.Select(side => cellCoord.Plus(new IndexDelta2<LevelGrid>(side[0], side[1])));
		}
	}

	// A closed loop of the figure's boundary: the outline or the outline of a hole.
	public class FigureCircuit
	{
		public readonly List<FigureEdge> FigureEdgeList;

		public FigureCircuit(List<FigureEdge> figureEdgeList)
		{
			FigureEdgeList = figureEdgeList;
		}
	}

	// One side of a figure cell; EmptyCellCoord is the neighbour across it, outside the figure (maybe off the grid).
	public class FigureEdge
	{
		public readonly Index2<LevelGrid> CellCoord;
		public readonly Index2<LevelGrid> EmptyCellCoord;

		public FigureEdge(Index2<LevelGrid> cellCoord, Index2<LevelGrid> emptyCellCoord)
		{
			CellCoord = cellCoord;
			EmptyCellCoord = emptyCellCoord;
		}
	}
}
