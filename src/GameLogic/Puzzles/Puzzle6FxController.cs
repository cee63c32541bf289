/*
 * Applies the row and column move processes of puzzle 6 to its grid manager, and supplies a render
 * only for those two kinds. Any other process makes Execute throw.
 */
using System;
using Utils;

namespace GameLogic
{
    public class Puzzle6FxController : PuzzleFxController<Puzzle6GridManager> {

        public Puzzle6FxController(Puzzle6GridManager puzzle6GridManager)
            : base(puzzle6GridManager) {
        }

        public override FxProcessRender GetPuzzleFxProcessRender(FxProcess fxProcess) {
            if (fxProcess is Puzzle6MoveRowFxProcess || fxProcess is Puzzle6MoveColumnFxProcess) {
                return new PuzzleFxProcessRender<Puzzle6GridManager>(this, fxProcess);
            }
            return null;
        }

        public override void Execute(FxProcess fxProcess) {
            if (fxProcess is Puzzle6MoveRowFxProcess) {
                // Each dictionary entry is handed to MoveRow as its key and value.
                foreach (var pair in (fxProcess as Puzzle6MoveRowFxProcess).Dictionary) {
                    GridManager.MoveRow(pair.Key, pair.Value);
                }
            } else if (fxProcess is Puzzle6MoveColumnFxProcess) {
                foreach (var pair in (fxProcess as Puzzle6MoveColumnFxProcess).Dictionary) {
                    GridManager.MoveColumn(pair.Key, pair.Value);
                }
            } else {
                // The exception message holds the process's type name.
                throw new Exception(string.Format("Unknown stateFxProcess {0}", fxProcess.GetType().Name.Envelope()));
            }
        }
    }
}
