/*
 * Start settings for puzzle 5, given the PuzzleType.Puzzle5 tag.
 */
using Utils;

namespace GameLogic
{
    public class Puzzle5StartSettings : StartSettings {
        public Puzzle5StartSettings(int row, int column, Index1<LevelSet> levelIndex) : base(row, column, PuzzleType.Puzzle5, levelIndex) {
        }
    }
}
