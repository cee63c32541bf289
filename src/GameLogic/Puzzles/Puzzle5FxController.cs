/*
 * Plays shift moves of the row and column puzzle on the grid. Only ShiftFxProcess gets a render
 * here. Executing it slides every tile in its dictionary from its solved-coordinate key to its
 * real cell, places the extra tile with the stored offset, sends that tile to its cell and plays
 * the shift sound. Other process types get a null render and make Execute throw.
 */
using System;
using System.Collections.Generic;
using Utils;
namespace GameLogic {
	public class Puzzle5FxController : PuzzleFxController <Puzzle5GridManager> {
		public Puzzle5FxController (Puzzle5GridManager puzzle5GridManager) :base (puzzle5GridManager){

		}

		public override FxProcessRender GetPuzzleFxProcessRender(FxProcess fxProcess) {
			if (fxProcess is ShiftFxProcess) {
				return new PuzzleFxProcessRender<Puzzle5GridManager>(this,fxProcess);
			} else {
				return null;
			}
		}
		public override void Execute(FxProcess fxProcess) {
			if (fxProcess is ShiftFxProcess) {
				ShiftFxProcess shift=fxProcess as ShiftFxProcess;
				foreach (KeyValuePair<Index2<RightCoord>,Index2<RealCoord>> pair in shift.Dictionary) {
					GridManager.Move(pair.Key, pair.Value);
				}
				GridManager.AdditionalPuzzleSetPosition (shift.PositionDelta,shift.AdditionalRealCoord,shift.AdditionalRightCoord);
				GridManager.AdditionalPuzzleMoveTo (shift.AdditionalRealCoord);

				SoundManager.Instance.Play(DataBaseLib.SoundType.PuzzleShift);
			} else {
				throw new Exception(String.Format("Unknown stateFxProcess {0}",fxProcess.GetType().Name.Envelope()));
			}
		}
	}
}
