/*
 * Connects swap fx from Puzzle7Progress to the grid: only MirrorMovePuzzleFxProcess gets a render.
 * Executing one swaps the two tiles' drawn cells and plays the swipe sound, and any other fx type
 * throws with its type name.
 */
using System;
using DataBaseLib;
using Utils;

namespace GameLogic
{
    public class Puzzle7FxController : PuzzleFxController<Puzzle7GridManager> {

        public Puzzle7FxController(Puzzle7GridManager puzzle7GridManager)
            : base(puzzle7GridManager) {
        }

        public override FxProcessRender GetPuzzleFxProcessRender(FxProcess fxProcess) {
            if (fxProcess is MirrorMovePuzzleFxProcess) {
                return new PuzzleFxProcessRender<Puzzle7GridManager>(this, fxProcess);
            }
            // Null for every other fx type.
            return null;
        }

        public override void Execute(FxProcess fxProcess) {
            if (fxProcess is MirrorMovePuzzleFxProcess) {
                var p = fxProcess as MirrorMovePuzzleFxProcess;
                GridManager.Move(p.TileRightCoord1, p.TileRightCoord2);
                SoundManager.Instance.Play(SoundType.Swipe);
            }else {
                throw new Exception(string.Format("Unknown stateFxProcess {0}", fxProcess.GetType().Name.Envelope()));
            }
        }

    }
}
