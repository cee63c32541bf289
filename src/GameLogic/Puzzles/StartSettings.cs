/*
 * The settings a puzzle starts from: its grid size, puzzle type and level. Create chooses the
 * subclass from the level's internal index modulo 4. Internal indices 0 to 3 get the puzzles 4, 5,
 * 6 and 7, and index 4 starts over with puzzle 4.
 */
using Utils;

namespace GameLogic
{
    public abstract class StartSettings {
        public readonly int Row;
        public readonly int Column;
        public readonly PuzzleType PuzzleType;
        public readonly Index1<LevelSet> LevelIndex;

        protected StartSettings(int row, int column, PuzzleType puzzleType, Index1<LevelSet> levelIndex) {
            Row = row;
            Column = column;
            PuzzleType = puzzleType;
            LevelIndex = levelIndex;
        }

        // The database has no puzzle field: the levels take the puzzles 4, 5, 6, 7 in turn.
        public static StartSettings Create(Index1<LevelSet> levelIndex) {
            switch (SetInfoHelper.LevelSet.GetInternalIndex(levelIndex) % 4) {
                case 0:
                    return new Puzzle4StartSettings(1, 200, 3, 3, levelIndex);
                case 1:
                    return new Puzzle5StartSettings(3, 3, levelIndex);
                case 2:
                    // The puzzle 6 grid is the only one here that is not square: 3 rows by 4
                    // columns.
                    return new Puzzle6StartSettings(3, 4, levelIndex);
                default:
                    return new Puzzle7StartSettings(3, 3, levelIndex);
            }
        }
    }
}
