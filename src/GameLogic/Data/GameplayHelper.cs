/*
 * Holds fixed gameplay rules as static values and lookups: which sublevel index is main, bonus or
 * puzzle, how a sublevel's running number is formed, and how strong each store bonus is at level
 * 1, 2 or 3. The per-level lookups all go through ByLevel, which picks one of three values. The
 * area and blast shapes are lists of row/column offsets that Around builds around a centre cell.
 */
using System.Collections.Generic;
using Utils;

namespace GameLogic
{
	public static class GameplayHelper
	{
		// sublevels 1-6 are the main ones, 7 the bonus one, 8 the puzzle
		public static readonly Index1<SublevelSet> MainSublevelIndex = new Index1<SublevelSet>(6);
		public static readonly Index1<SublevelSet> BonusSublevelIndex = new Index1<SublevelSet>(7);
		public static readonly Index1<SublevelSet> PuzzleSublevelIndex = new Index1<SublevelSet>(8);

		// on mobile the levels after this one wait for the unlock-all purchase
		public static readonly Index1<LevelSet> MobileLockedLevelIndex = new Index1<LevelSet>(2);

		/// <summary>
		/// Only the bonus and puzzle indexes are tested, so every other index counts as a main
		/// sublevel.
		/// </summary>
		public static SublevelType GetSublevelType(Index1<SublevelSet> sublevelIndex)
		{
			if (sublevelIndex == BonusSublevelIndex)
			{
				return SublevelType.Bonus;
			}
			if (sublevelIndex == PuzzleSublevelIndex)
			{
				return SublevelType.Puzzle;
			}
			return SublevelType.Main;
		}

		// the running number of a sublevel over all levels, as the player sees it
		public static string GetSublevelTotalNumber(LevelNumber levelNumber)
		{
			var sublevelCount = SetInfoHelper.SublevelSet.Count;
			// Each earlier level adds a full set of sublevels: with eight sublevels, if
			// GetInternalIndex gives 1 for the level and 2 for the sublevel, the number is 1 * 8 +
			// 2 + 1 = 11.
			var number = SetInfoHelper.LevelSet.GetInternalIndex(levelNumber.Level) * sublevelCount + SetInfoHelper.SublevelSet.GetInternalIndex(levelNumber.Sublevel) + 1;
			return number.ToString();
		}

		public static void SetLevelMenuState(IStateMachine stateMachine, ProfileManager profileManager)
		{
			stateMachine.SetLevelMenuState();
		}

		public static float GetTotalBonusFillTimeSecond(GameplayMode gameplayMode)
		{
			// Unsellected, which is also Tutorial, is not a case here and reaches the throw.
			switch (gameplayMode)
			{
				case GameplayMode.Easy:
					return 30f;
				case GameplayMode.Normal:
					return 45f;
				case GameplayMode.Expert:
					return 60f;
				default:
					throw new ImpossibleCaseException();
			}
		}

		public static int GetLifeCount(BonusLevelType bonusLevelType)
		{
			return ByLevel(bonusLevelType, 3, 4, 5);
		}

		public static int GetEyeCellCount(BonusLevelType bonusLevelType)
		{
			return ByLevel(bonusLevelType, 3, 5, 7);
		}

		public static int GetFillIterationCount(BonusLevelType bonusLevelType)
		{
			return ByLevel(bonusLevelType, 2, 3, 4);
		}

		public static IEnumerable<IndexDelta2<LevelGrid>> GetAreaCellList(BonusLevelType bonusLevelType)
		{
			// Offset counts by level: 9 for the 3x3 square, 13 for the diamond of radius 2, and 25
			// for the 5x5 square.
			return ByLevel(bonusLevelType, Square(1), Diamond(2), Square(2));
		}

		public static IEnumerable<IndexDelta2<LevelGrid>> GetBlastCellList(BonusLevelType bonusLevelType)
		{
			// Offset counts by level: 5, 9 and 13.
			return ByLevel(bonusLevelType, Diamond(1), Square(1), Diamond(2));
		}

		public static bool IsEmptyColor(this Index1<LevelColorSlot> colorIndex)
		{
			return colorIndex == LevelColorSlot.EmptyColor();
		}

		public static bool NotEmptyColor(Index1<LevelColorSlot> colorIndex)
		{
			return !colorIndex.IsEmptyColor();
		}

		private static T ByLevel<T>(BonusLevelType bonusLevelType, T level1, T level2, T level3)
		{
			switch (bonusLevelType)
			{
				case BonusLevelType.Level1:
					return level1;
				case BonusLevelType.Level2:
					return level2;
				case BonusLevelType.Level3:
					return level3;
				default:
					throw new ImpossibleCaseException();
			}
		}

		private static List<IndexDelta2<LevelGrid>> Square(int radius)
		{
			return Around(radius, (row, column) => true);
		}

		private static List<IndexDelta2<LevelGrid>> Diamond(int radius)
		{
			return Around(radius, (row, column) => System.Math.Abs(row) + System.Math.Abs(column) <= radius);
		}

		/// <summary>
		/// Walks the (2r+1)x(2r+1) square row by row and keeps the offsets the predicate accepts;
		/// both shapes accept the centre (0,0), and radius 0 gives only the centre.
		/// </summary>
		private static List<IndexDelta2<LevelGrid>> Around(int radius, System.Func<int, int, bool> inside)
		{
			var result = new List<IndexDelta2<LevelGrid>>();
			for (var row = -radius; row <= radius; row++)
			{
				for (var column = -radius; column <= radius; column++)
				{
					if (inside(row, column))
					{
						result.Add(new IndexDelta2<LevelGrid>(row, column));
					}
				}
			}
			return result;
		}
	}
}
