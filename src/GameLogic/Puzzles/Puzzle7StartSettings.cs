/*
 * Start settings for puzzle 7: grid size and level, tagged as Puzzle7.
 */
using DataBaseLib;
using Utils;

namespace GameLogic
{
    public class Puzzle7StartSettings : StartSettings {
        public Puzzle7StartSettings(int row, int column, Index1<LevelSet> levelIndex) : base(row, column, PuzzleType.Puzzle7, levelIndex) {
        }
    }
}
