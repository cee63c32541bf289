/*
 * Start settings for the fifteen puzzle type, adding a hole count and a scramble iteration count
 * to the base row, column and level.
 */
using UnityEngine;
using Utils;
using DataBaseLib;
namespace GameLogic {
	public class Puzzle4StartSettings : StartSettings {
		public readonly int Hole;
		public readonly int Iteration;
		public Puzzle4StartSettings(int hole,int iteration,int row,int column,Index1<LevelSet> levelIndex) : base (row,column,PuzzleType.Fifteen,levelIndex) {
			this.Hole=hole;
			this.Iteration=iteration;
		}
	}
}
