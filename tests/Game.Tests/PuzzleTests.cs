using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using GameLogic;
using Utils;
using Xunit;

namespace Game.Tests
{
	// The eighth sublevel of each level is a picture puzzle: the levels take the puzzles 4, 5, 6 and 7 in turn.
	public class PuzzleTests
	{
		/// <summary>
		/// Set by Read, or by hand, before Pieces, Search, TilePath or the move functions use them.
		/// </summary>
		private int Rows, Columns;

		[Theory]
		[InlineData(1)] // puzzle 4: slide a piece into the neighbouring hole
		[InlineData(2)] // puzzle 5: drag a tile along its row or column, the line shifts round
		[InlineData(3)] // puzzle 6: drag a column sideways or a row up and down
		[InlineData(4)] // puzzle 7: drag a tile onto a neighbour to swap them
		public void PuzzleSolvedByMouseCompletesTheSublevel(int level)
		{
			var game = OpenPuzzle(level);
			// Read from the saved profile before the puzzle, to compare with after.
			var money = (int)Profile(game)["money"];
			// Puzzle 6 moves whole lines, which the cell-to-cell moves of Search do not model, so
			// it is sorted line by line.
			if (level == 3)
				SortLines(game);
			else
				Play(game, Search(Read(game), level == 1 ? Slide : level == 2 ? Shift : Swap));
			game.Seconds(3);
			Assert.True(game.Active("PuzzleWinPanelGui/OkButton"));
			// The reward shows as "+N".
			var reward = int.Parse(game.Text("PuzzleWinPanelGui/MoneyText").TrimStart('+'));
			Assert.True(reward > 0);
			game.Click("PuzzleWinPanelGui/OkButton");
			game.Seconds(1);
			Assert.True(game.Active("LevelBoxContainerGui/Container/LevelBoxGui"));
			var profile = Profile(game);
			Assert.Equal((int)SublevelStateType.Completed, (int)PuzzleState(profile, level)["stateTypeLogic"]);
			Assert.Equal(money + reward, (int)profile["money"]);
		}

		// Puzzle 7: a drag let go outside the grid ends there, and its tile's selection goes.
		[Fact]
		public void ADragLetGoOutsideTheGridEnds()
		{
			var game = OpenPuzzle(4);
			game.Down(TilePath(Read(game), 0));
			game.Frames(2);
			Assert.True(game.Active("Puzzle/Selection"));
			// Far outside the grid before the button goes up.
			UnityEngine.Engine.MoveMouse(new UnityEngine.Vector3(-5000, -5000, 0));
			game.Up();
			game.Seconds(0.5f);
			Assert.False(game.Active("Puzzle/Selection"));
		}

		// The rules under the mouse, on the puzzles' own classes: a piece goes only to a neighbouring cell (puzzle 4 only into
		// the hole), a group of glued lines only inside the grid, the lines are solved when sorted, and the shuffles can be solved.
		[Fact]
		public void MovesStayBetweenNeighboursAndInsideTheGrid()
		{
			var level = new Index1<LevelSet>(1);
			Rows = Columns = 3;
			for (var seed = 0; seed < 3; seed++)
			{
				// One random per seed is shared, so each puzzle draws the values after the one
				// before it.
				var random = new System.Random(seed);
				var fifteen = new Puzzle4Progress(random, (Puzzle4StartSettings)StartSettings.Create(level));
				var swap = new Puzzle7Progress(random, new Puzzle7StartSettings(3, 3, level));
				// Exactly one hole, or Single throws.
				var hole = fifteen.HoleArray.Single();
				foreach (var cell in fifteen.SetInfoReal)
				{
					// A piece moves only into the hole next to it, and the hole itself never
					// moves. Puzzle 7 swaps any two neighbours.
					Assert.Equal(!fifteen.IsHole(cell) && Near(cell, hole), fifteen.CanMove(cell, hole));
					Assert.False(fifteen.CanMove(hole, cell));
					foreach (var other in swap.SetInfoReal)
						Assert.Equal(Near(cell, other), swap.CanMove(cell, other));
				}
				// Search throws when no solution exists, so passing shows the shuffles can be
				// solved.
				Search(Pieces(fifteen.Array, fifteen.IsHole), Slide);
				Search(Pieces(new Puzzle5Progress(random, new Puzzle5StartSettings(3, 3, level)).Array, c => false), Shift);
			}

			var lines = new Puzzle6Progress(new System.Random(0), new Puzzle6StartSettings(3, 4, level));
			foreach (var row in lines.RowArray.TraverseIndex().ToList())
				lines.RowArray[row] = new Index1<RealRow>(row.Value);
			// Rows in order, and columns 2 and 3 swapped.
			var order = new[] { 0, 1, 3, 2 };
			foreach (var column in lines.ColumnArray.TraverseIndex().ToList())
				lines.ColumnArray[column] = new Index1<RealColumn>(order[column.Value]);
			// Columns 0 and 1, in order side by side, come back as one glued group, which cannot
			// shift left past the edge.
			var glued = lines.GetColumnList(new Index2<RightCoord>(0, 1)).ToList();
			Assert.Equal(new[] { 1, 0 }, glued.Select(c => c.Value));
			Assert.False(lines.CanShiftColumn(glued, -1));
			var last = lines.GetColumnList(new Index2<RightCoord>(0, 2)).ToList();
			Assert.False(lines.CanShiftColumn(last, 1));
			lines.ShiftColumn(last, -1);
			// After the shift the lines count as solved only once the group is detached.
			Assert.False(lines.Completed);
			lines.DetachColumn(last);
			Assert.True(lines.Completed);
		}

		/// <summary>
		/// Neighbours differ by one in exactly one coordinate.
		/// </summary>
		private static bool Near(Index2<RealCoord> a, Index2<RealCoord> b) => Math.Abs(a.Value1 - b.Value1) + Math.Abs(a.Value2 - b.Value2) == 1;

		private int[] Pieces(Array2<RightCoord, Index2<RealCoord>> array, Func<Index2<RealCoord>, bool> hole)
		{
			var pieces = new int[Rows * Columns];
			foreach (var pair in array.TraverseWithIndex())
				pieces[pair.Object.Value1 * Columns + pair.Object.Value2] = hole(pair.Object) ? -1 : pair.Index.Value1 * Columns + pair.Index.Value2;
			return pieces;
		}

		// A player who has done everything but this level's puzzle: all completed by the cheat, then the puzzle reopened.
		private static GameRun OpenPuzzle(int level)
		{
			var game = new GameRun(cheats: true).CreateProfile("Ann");
			game.Gui("Cheats");
			game.Gui("Complete all levels");
			var profile = Profile(game);
			// The edited profile is written back, and a new run on the same folder loads it.
			PuzzleState(profile, level)["stateTypeLogic"] = (int)SublevelStateType.Unlocked;
			profile["mainLevelCompleteShowed"] = true;
			File.WriteAllText(ProfileFile(game), profile.ToJsonString());
			game = new GameRun(dataFolder: game.DataFolder);
			game.Click("MainPanelGui/PlayButton");
			game.Click("DifficultyPanelGui/EasyButton");
			game.Seconds(1);
			// One press of the right button for each level before this one.
			for (var i = 1; i < level; i++)
			{
				game.Click("LevelMenuPanelGui/RightButton");
				game.Seconds(1);
			}
			Assert.Equal("Level " + level, game.Text("LevelBoxContainerGui/Container/CaptionLine/CaptionText"));
			game.Click("LevelBoxContainerGui/Container/LevelBoxGui");
			game.Seconds(1);
			return game;
		}

		private static string ProfileFile(GameRun game) => Path.Combine(game.DataFolder, "ProfileRecord_0.txt");

		private static JsonNode Profile(GameRun game) => JsonNode.Parse(File.ReadAllText(ProfileFile(game)));

		private static JsonNode PuzzleState(JsonNode profile, int level) =>
			profile["sublevelStateList"].AsArray().Single(s => (int)s["levelNumber"]["level"] == level && (int)s["levelNumber"]["sublevel"] == GameplayHelper.PuzzleSublevelIndex.Value);

		// The pieces read off the scene: at each cell (row * Columns + column) the index of the tile's own cell, -1 for a hole.
		private int[] Read(GameRun game)
		{
			var puzzle = game.Find("Puzzle").transform;
			var tiles = Enumerable.Range(0, puzzle.childCount).Select(puzzle.GetChild).Where(t => t.name.StartsWith("Tile_") && t.gameObject.activeSelf).ToList();
			// Positions are rounded so the tiles of one line share a coordinate. The y values are
			// sorted descending so that row 0 is the top one.
			var xs = tiles.Select(t => MathF.Round(t.position.x)).Distinct().OrderBy(x => x).ToList();
			var ys = tiles.Select(t => MathF.Round(t.position.y)).Distinct().OrderByDescending(y => y).ToList();
			Rows = ys.Count;
			Columns = xs.Count;
			var pieces = Enumerable.Repeat(-1, Rows * Columns).ToArray();
			foreach (var tile in tiles)
			{
				var name = tile.name.Split('_');
				// Tile_r_c names the tile's own cell: Tile_1_2 with 3 columns gives 5.
				pieces[ys.IndexOf(MathF.Round(tile.position.y)) * Columns + xs.IndexOf(MathF.Round(tile.position.x))] = int.Parse(name[1]) * Columns + int.Parse(name[2]);
			}
			return pieces;
		}

		// A mouse drag from the piece at one cell onto the piece (or the hole) at another.
		private void Drag(GameRun game, int[] pieces, int from, int to)
		{
			game.Down(TilePath(pieces, from));
			game.Move(TilePath(pieces, to));
			game.Frames(3);
			game.Up();
			// The wait gives the move time to end before the scene is read again.
			game.Seconds(0.6f);
		}

		private string TilePath(int[] pieces, int cell) =>
			pieces[cell] < 0 ? $"Puzzle/TileCollider_{cell / Columns}_{cell % Columns}" : $"Puzzle/Tile_{pieces[cell] / Columns}_{pieces[cell] % Columns}";

		private void Play(GameRun game, List<(int From, int To)> moves)
		{
			var pieces = Read(game);
			foreach (var move in moves)
			{
				Drag(game, pieces, move.From, move.To);
				// Read back after each drag so the next one follows the scene.
				pieces = Read(game);
			}
		}

		// The moves of the three models, null when the drag does nothing.
		private int[] Slide(int[] pieces, int from, int to) => pieces[from] >= 0 && pieces[to] < 0 ? Swap(pieces, from, to) : null;

		private int[] Swap(int[] pieces, int from, int to)
		{
			var next = (int[])pieces.Clone();
			(next[from], next[to]) = (pieces[to], pieces[from]);
			return next;
		}

		private int[] Shift(int[] pieces, int from, int to)
		{
			var next = (int[])pieces.Clone();
			var step = to - from;
			// A step of ±1 moves along the row, ±Columns along the column, and the line turns
			// round by one: a row a, b, c dragged right becomes c, a, b.
			var line = Enumerable.Range(0, pieces.Length).Where(c => Math.Abs(step) == 1 ? c / Columns == from / Columns : c % Columns == from % Columns).ToList();
			for (var i = 0; i < line.Count; i++)
				next[line[(i + (step > 0 ? 1 : line.Count - 1)) % line.Count]] = pieces[line[i]];
			return next;
		}

		// The shortest list of drags between neighbouring cells that puts every piece in its own cell.
		private List<(int From, int To)> Search(int[] start, Func<int[], int, int, int[]> move)
		{
			// One character per cell, so equal keys mean equal layouts. A hole, -1, becomes '@'.
			string Key(int[] p) => new string(p.Select(i => (char)('A' + i)).ToArray());
			var previous = new Dictionary<string, (int[] Pieces, int From, int To)> { [Key(start)] = (null, 0, 0) };
			var queue = new Queue<int[]>(new[] { start });
			while (queue.Count > 0)
			{
				var pieces = queue.Dequeue();
				// Holes may sit anywhere, but every other piece must be in its own cell.
				if (pieces.Select((p, i) => p < 0 || p == i).All(b => b))
				{
					var path = new List<(int, int)>();
					// Walks back to the start, whose entry has null pieces.
					for (var p = previous[Key(pieces)]; p.Pieces != null; p = previous[Key(p.Pieces)])
						path.Insert(0, (p.From, p.To));
					return path;
				}
				for (var from = 0; from < pieces.Length; from++)
					foreach (var to in new[] { from - Columns, from + Columns, from % Columns > 0 ? from - 1 : -1, from % Columns < Columns - 1 ? from + 1 : -1 })
					{
						var next = to >= 0 && to < pieces.Length ? move(pieces, from, to) : null;
						// TryAdd keeps the first, and so shortest, way to each layout and drops
						// repeats.
						if (next != null && previous.TryAdd(Key(next), (pieces, from, to)))
							queue.Enqueue(next);
					}
			}
			throw new Exception("no solution from " + Key(start));
		}

		// Puzzle 6: the first column out of place is dragged one cell left, then the first row one cell up.
		private void SortLines(GameRun game)
		{
			// 40 drags at most.
			for (var step = 0; step < 40; step++)
			{
				var pieces = Read(game);
				int Cell(int tile) => Array.IndexOf(pieces, tile);
				// The first column whose top tile c is out of its column, then the first row whose
				// first tile r * Columns is out of its row. Each is -1 when none is.
				var column = Enumerable.Range(0, Columns).FirstOrDefault(c => Cell(c) % Columns != c, -1);
				var row = Enumerable.Range(0, Rows).FirstOrDefault(r => Cell(r * Columns) / Columns != r, -1);
				if (column < 0 && row < 0)
					return;
				var from = column >= 0 ? Cell(column) : Cell(row * Columns);
				Drag(game, pieces, from, column >= 0 ? from - 1 : from - Columns);
			}
			throw new Exception("the lines are not sorted");
		}
	}
}
