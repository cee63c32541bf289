/*
 * Handles the effect processes for the fifteen-style puzzle. GetPuzzleFxProcessRender supplies a
 * render only for the move and show-hole processes and returns null for anything else. Execute
 * applies a process to the grid manager: a move relocates one piece and plays the move sound. Any
 * other process type throws.
 */
using System;
using DataBaseLib;
using Utils;

namespace GameLogic
{
    public class Puzzle4FxController : PuzzleFxController<Puzzle4GridManager> {

        public Puzzle4FxController(Puzzle4GridManager puzzle4GridManager)
            : base(puzzle4GridManager) {
        }

        public override FxProcessRender GetPuzzleFxProcessRender(FxProcess fxProcess) {
            if (fxProcess is FifteenMovePuzzleFxProcess || fxProcess is FifteenShowHoleFxProcess) {
                return new PuzzleFxProcessRender<Puzzle4GridManager>(this, fxProcess);
            }
            return null;
        }

        public override void Execute(FxProcess fxProcess) {
            if (fxProcess is FifteenMovePuzzleFxProcess) {
                var p = fxProcess as FifteenMovePuzzleFxProcess;
                GridManager.Move(p.RightCoord, p.RealCoord);
                SoundManager.Instance.Play(SoundType.PuzzleMove);
            } else if (fxProcess is FifteenShowHoleFxProcess) {
                GridManager.ShowHoles();
            } else {
                // The exception message holds the process's type name.
                throw new Exception(string.Format("Unknown stateFxProcess {0}", fxProcess.GetType().Name.Envelope()));
            }
        }
    }
}
