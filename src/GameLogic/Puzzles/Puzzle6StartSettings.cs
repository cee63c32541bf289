/*
 * Start settings for puzzle 6: grid size and level, tagged as Puzzle6.
 */
using DataBaseLib;
using Utils;

namespace GameLogic
{
    public class Puzzle6StartSettings : StartSettings {
        public Puzzle6StartSettings(int row, int column, Index1<LevelSet> levelIndex) : base(row, column, PuzzleType.Puzzle6, levelIndex) {
        }
    }
}
