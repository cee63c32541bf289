/*
 * Turns pointer input into tile swaps for the swap puzzle. Each frame after the base update, while
 * enabled, it picks the tile under the pointer, and a press starts a drag on that tile. While the
 * button is held and no fx is running, moving onto an adjacent tile swaps the two through
 * Progress.Move and hands the result to the fx controller. The remembered cell then follows the
 * dragged tile, so one drag can carry it across several cells.
 */
using DataBaseLib;
using UnityEngine;
using Utils;


namespace GameLogic
{
    public class Puzzle7Controller : PuzzleController<Puzzle7StartSettings, Puzzle7Progress, Puzzle7GridManager, Puzzle7FxController> {
        /// <summary>
        /// Drag is true between press and release; SelectedRealCoord is the cell of the dragged
        /// tile and is updated after each swap.
        /// </summary>
        bool Drag = false;
        Index2<RealCoord> SelectedRealCoord;

        public Puzzle7Controller(LevelNumber levelNumber, Puzzle7StartSettings puzzle7StartSettings, PuzzlePanelGui puzzlePanelGui, PuzzleTopRightPanelGui puzzleTopRightPanelGui,
            PuzzleTopLeftPanelGui puzzleTopLeftPanelGui, PuzzleHelpPanelGui puzzleHelpPanelGui, PuzzleCompletedPanelGui puzzleCompletedPanelGui, 
            PuzzleWinPanelGui puzzleWinPanelGui, DimPanelGui dimPanelGui, StateMachineData stateMachineData, IStateMachine stateMachine) : base(levelNumber, puzzle7StartSettings, puzzlePanelGui, puzzleTopRightPanelGui,
            puzzleTopLeftPanelGui, puzzleHelpPanelGui, puzzleCompletedPanelGui, puzzleWinPanelGui, dimPanelGui, stateMachineData, stateMachine) {

        }

        protected override Puzzle7Progress ConstructPuzzleProgress(System.Random random, Puzzle7StartSettings startSettings) {
            return new Puzzle7Progress(random, startSettings);
        }

        protected override Puzzle7GridManager ConstructGridManager(Puzzle7Progress progress) {
            return new Puzzle7GridManager(progress, StateMachineData.AssetBundleManager);
        }

        protected override Puzzle7FxController ConstructPuzzleFxController(Puzzle7GridManager gridManager) {
            return new Puzzle7FxController(gridManager);
        }

        protected override void OnWin() {
            GridManager.HideSelection();
        }

        protected override string GetPuzzleDescription() {
            return StateMachineData.GetLocalizedText(LocalizedTextType.Puzzle07);
        }

        public override void OnUpdate(float elapse) {
            base.OnUpdate(elapse);

            if (!Enable) {
                return;
            }

            var tile = GridManager.GetSelectedPuzzleTile(Camera);

            if (tile != null) {
                // Finds the correct coordinate whose tile currently sits at the picked tile's
                // cell; it is used to highlight that tile.
                Maybe<Index2<RightCoord>> currentRightCoord = Progress.Array.FindIndex(i => tile.RealCoord.IsEqual(i));

                if (currentRightCoord.IsJust && Input.GetMouseButtonDown(0)  && !Drag) {
                    Drag = true;
                    SelectedRealCoord = tile.RealCoord;
                    GridManager.ShowSelection(GridManager.PuzzleTile.Get(currentRightCoord.Value), 1f);
                }


                if (Drag && Input.GetMouseButton(0)) {
                    // Waiting for running fx keeps a new swap from starting while the previous one
                    // is still animating.
                    if (!FxController.InProcess()) {
                        if (SelectedRealCoord.NotEqual(tile.RealCoord)) {
                            if (Progress.CanMove(SelectedRealCoord, tile.RealCoord)) {
                                var result = Progress.Move(SelectedRealCoord, tile.RealCoord);
                                FxController.Execute(result);
                                // After the swap the dragged tile sits at tile.RealCoord, so the
                                // drag continues from there.
                                SelectedRealCoord = tile.RealCoord;
                            }
                        }
                    }
                }
            }

            // released anywhere, inside the grid or out of it
            if (Drag && !Input.GetMouseButton(0)) {
                Drag = false;
                GridManager.HideSelection();
            }
        }
    }

}
