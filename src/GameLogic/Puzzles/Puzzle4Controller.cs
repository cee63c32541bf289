/*
 * Lets the player press a tile that is not a hole and drag it. Each frame the button stays held
 * over a tile the piece can move to, Progress.Move runs and the FxController plays the result. The
 * selection then follows the tile to its new position. The base class builds the progress, grid
 * manager and fx controller through the Construct methods. OnWin and releasing the mouse hide the
 * selection.
 */
using DataBaseLib;
using UnityEngine;
using Utils;

namespace GameLogic
{
    // A piece is pressed and dragged onto a neighbouring hole.
    public class Puzzle4Controller : PuzzleController<Puzzle4StartSettings, Puzzle4Progress, Puzzle4GridManager, Puzzle4FxController> {
        /// <summary>
        /// True from pressing a tile until the mouse button is released.
        /// </summary>
        bool Drag = false;
        /// <summary>
        /// Position of the dragged tile, updated after each move so the next move continues from
        /// there.
        /// </summary>
        Index2<RealCoord> SelectedRealCoord;

        public Puzzle4Controller(LevelNumber levelNumber, Puzzle4StartSettings puzzle4StartSettings, PuzzlePanelGui puzzlePanelGui, PuzzleTopRightPanelGui puzzleTopRightPanelGui,
            PuzzleTopLeftPanelGui puzzleTopLeftPanelGui, PuzzleHelpPanelGui puzzleHelpPanelGui, PuzzleCompletedPanelGui puzzleCompletedPanelGui,
            PuzzleWinPanelGui puzzleWinPanelGui, DimPanelGui dimPanelGui, StateMachineData stateMachineData, IStateMachine stateMachine) : base(levelNumber, puzzle4StartSettings, puzzlePanelGui, puzzleTopRightPanelGui,
            puzzleTopLeftPanelGui, puzzleHelpPanelGui, puzzleCompletedPanelGui, puzzleWinPanelGui, dimPanelGui, stateMachineData, stateMachine) {
        }

        protected override Puzzle4Progress ConstructPuzzleProgress(System.Random random, Puzzle4StartSettings startSettings) {
            return new Puzzle4Progress(random, startSettings);
        }

        protected override Puzzle4GridManager ConstructGridManager(Puzzle4Progress progress) {
            return new Puzzle4GridManager(progress, StateMachineData.AssetBundleManager);
        }

        protected override Puzzle4FxController ConstructPuzzleFxController(Puzzle4GridManager gridManager) {
            return new Puzzle4FxController(gridManager);
        }

        protected override void OnWin() {
            GridManager.HideSelection();
        }

        protected override string GetPuzzleDescription() {
            return StateMachineData.GetLocalizedText(LocalizedTextType.PuzzleDescription4);
        }

        public override void OnUpdate(float elapse) {
            base.OnUpdate(elapse);

            // While disabled no input is read, so Drag keeps its value until input resumes.
            if (!Enable) {
                return;
            }

            var cell = GridManager.GetSelectedPuzzleTile(Camera);

            if (cell != null) {
                // A drag starts only on a press over a tile that is not a hole, and only when no
                // drag is already under way.
                if (Input.GetMouseButtonDown(0) && !Drag && !Progress.IsHole(cell.RealPosition)) {
                    Drag = true;
                    SelectedRealCoord = cell.RealPosition;
                    // The selection goes on the tile whose array entry equals the pressed
                    // position; FindIndex is expected to find it, since its Value is read
                    // directly.
                    GridManager.ShowSelection(GridManager.PuzzleTile[Progress.Array.FindIndex(i => i.IsEqual(cell.RealPosition)).Value], 1f);
                }

                // A move is tried only while no effect is playing, so a drag faster than the
                // animation waits for it to end.
                if (Drag && Input.GetMouseButton(0) && !FxController.InProcess()) {
                    if (Progress.CanMove(SelectedRealCoord, cell.RealPosition)) {
                        var result = Progress.Move(SelectedRealCoord, cell.RealPosition);
                        FxController.Execute(result);
                        SelectedRealCoord = cell.RealPosition;
                    }
                }
            }

            // Releasing anywhere, even off the grid, ends the drag and hides the selection.
            if (Drag && !Input.GetMouseButton(0)) {
                Drag = false;
                GridManager.HideSelection();
            }
        }
    }
}
