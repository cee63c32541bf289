/*
 * Turns pointer input into moves for puzzle 6. While no drag is active, the tile under the pointer
 * gets the selection frame, and a press starts a drag unless an effect is still playing. Once the
 * pointer has travelled far enough, the larger axis fixes the direction and the lines that move
 * together are collected. Step then shifts them through Progress one cell at a time, passes each
 * MoveResult to FxController and plays a sound, while the grid manager draws the tiles at the
 * remaining offset. Releasing the button detaches the dragged lines and ends the drag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataBaseLib;
using UnityEngine;

namespace GameLogic
{
    // A tile is dragged sideways to move its column (with the columns glued to it) or up and down to move its row, one cell at a time.
    public class Puzzle6Controller : PuzzleController<Puzzle6StartSettings, Puzzle6Progress, Puzzle6GridManager, Puzzle6FxController> {
        /// <summary>
        /// Pointer travel, in cells, needed before a drag commits to an axis. Below it, a press can
        /// still go either way.
        /// </summary>
        const float DirectionDistance = 0.15f;

        Puzzle6Progress.DragDirectionType DragDirection;
        bool Drag;
        Puzzle6TileRender DraggedTile;
        Vector3 TileDelta;
        /// <summary>
        /// Only the list for the chosen axis is filled by SelectDirection; the other keeps whatever
        /// an earlier drag left in it.
        /// </summary>
        List<Index1<RightRow>> DraggedRowList;
        List<Index1<RightColumn>> DraggedColumnList;
        /// <summary>
        /// Filled once per drag in SelectDirection and emptied in StopDrag, so tiles from one drag
        /// never carry into the next.
        /// </summary>
        readonly List<Puzzle6TileRender> DraggedTileList = new List<Puzzle6TileRender>();

        public Puzzle6Controller(LevelNumber levelNumber, Puzzle6StartSettings puzzle6StartSettings, PuzzlePanelGui puzzlePanelGui, PuzzleTopRightPanelGui puzzleTopRightPanelGui,
            PuzzleTopLeftPanelGui puzzleTopLeftPanelGui, PuzzleHelpPanelGui puzzleHelpPanelGui, PuzzleCompletedPanelGui puzzleCompletedPanelGui,
            PuzzleWinPanelGui puzzleWinPanelGui, DimPanelGui dimPanelGui, StateMachineData stateMachineData, IStateMachine stateMachine) : base(levelNumber, puzzle6StartSettings, puzzlePanelGui, puzzleTopRightPanelGui,
            puzzleTopLeftPanelGui, puzzleHelpPanelGui, puzzleCompletedPanelGui, puzzleWinPanelGui, dimPanelGui, stateMachineData, stateMachine) {
        }

        protected override Puzzle6Progress ConstructPuzzleProgress(System.Random random, Puzzle6StartSettings startSettings) {
            return new Puzzle6Progress(random, startSettings);
        }

        protected override Puzzle6GridManager ConstructGridManager(Puzzle6Progress progress) {
            return new Puzzle6GridManager(progress, StateMachineData.AssetBundleManager);
        }

        protected override Puzzle6FxController ConstructPuzzleFxController(Puzzle6GridManager gridManager) {
            return new Puzzle6FxController(gridManager);
        }

        protected override void OnWin() {
            GridManager.HideSelection();
        }

        protected override string GetPuzzleDescription() {
            return StateMachineData.GetLocalizedText(LocalizedTextType.PuzzleDescription6);
        }

        public override void OnUpdate(float elapse) {
            base.OnUpdate(elapse);

            if (!Enable) {
                return;
            }

            if (Drag) {
                DragUpdate();
            } else {
                NoDragUpdate();
            }
        }

        void NoDragUpdate() {
            var tile = GridManager.GetSelectedPuzzleTile(Camera);
            if (tile != null) {
                GridManager.ShowSelection(tile, 1f);
                if (Input.GetMouseButtonDown(0) && !FxController.InProcess()) {
                    Drag = true;
                    DragDirection = Puzzle6Progress.DragDirectionType.None;
                    DraggedTile = tile;
                    // Tile centre minus pointer, both taken at z 0.5. Adding it back in DragUpdate
                    // cancels where on the tile the press landed, so the tile does not jump to the
                    // pointer.
                    TileDelta = PuzzleHelper.GetPositionLocal(GridManager.GetRealCoord(tile.RightCoord), 0.5f) - GridManager.GetMousePosition(Camera, 0.5f);
                }
            } else {
                GridManager.HideSelection();
            }
        }

        void DragUpdate() {
            // the pointer's offset from the dragged tile's cell
            Vector3 positionDelta = GridManager.GetMousePosition(Camera, 0.5f) + TileDelta - PuzzleHelper.GetPositionLocal(GridManager.GetRealCoord(DraggedTile.RightCoord), 0.5f);
            // The offset is kept in the plane, so the direction threshold and the drawn offset
            // ignore depth.
            positionDelta.z = 0f;
            switch (DragDirection) {
                case Puzzle6Progress.DragDirectionType.None:
                    // Example: an offset of (0.2, -0.1) has magnitude about 0.22, which is over
                    // 0.15, and |x| is larger, so the drag goes horizontal. Equal |x| and |y|
                    // choose vertical.
                    if (positionDelta.magnitude > DirectionDistance) {
                        SelectDirection(Mathf.Abs(positionDelta.x) > Mathf.Abs(positionDelta.y) ? Puzzle6Progress.DragDirectionType.Horisontal : Puzzle6Progress.DragDirectionType.Vertical);
                    }
                    break;
                case Puzzle6Progress.DragDirectionType.Horisontal:
                    positionDelta.y = 0f;
                    positionDelta.x = Step(positionDelta.x,
                        shift => Progress.CanShiftColumn(DraggedColumnList, shift),
                        shift => Progress.ShiftColumn(DraggedColumnList, shift));
                    GridManager.SetDragPosition(DraggedTileList, positionDelta);
                    break;
                case Puzzle6Progress.DragDirectionType.Vertical:
                    positionDelta.x = 0f;
                    // Local y is minus the row, so y is negated for Step and the result negated
                    // back. Example: a pointer 0.6 below the cell gives lineDelta 0.6, which
                    // shifts rows by +1 and returns -0.4, so the tiles are drawn 0.4 above their
                    // new row, on the same screen spot.
                    positionDelta.y = -Step(-positionDelta.y,
                        shift => Progress.CanShiftRow(DraggedRowList, shift),
                        shift => Progress.ShiftRow(DraggedRowList, shift));
                    GridManager.SetDragPosition(DraggedTileList, positionDelta);
                    break;
            }
            // The release is checked after this frame's shift, so a shift made on the last frame
            // is still applied before the lines are detached.
            if (!Input.GetMouseButton(0)) {
                StopDrag();
            }
        }

        // Moves the lines one cell once the pointer is half a cell past it; returns the offset left from the new cell.
        float Step(float lineDelta, Func<int, bool> canShift, Func<int, MoveResult> shift) {
            // If the lines cannot move the way the offset points, the offset is dropped to 0 and
            // the tiles snap back into their cells. At most one shift happens per frame: an offset
            // of 1.7 becomes 0.7, and the next frame shifts again.
            if ((lineDelta > 0f && !canShift(1)) || (lineDelta < 0f && !canShift(-1))) {
                return 0f;
            }
            if (lineDelta > 0.5f) {
                // The shift changes the progress at once; its MoveResult goes to FxController,
                // whose running effects block a new drag in NoDragUpdate and hold back the win
                // check.
                FxController.Execute(shift(1));
                SoundManager.Instance.Play(SoundType.PuzzleMove);
                return lineDelta - 1f;
            }
            if (lineDelta < -0.5f) {
                FxController.Execute(shift(-1));
                SoundManager.Instance.Play(SoundType.PuzzleMove);
                return lineDelta + 1f;
            }
            return lineDelta;
        }

        /// <summary>
        /// Projector2 gives the right column of a right coordinate and Projector1 its right row.
        /// The tile list therefore holds every tile whose column, or whose row, is among the lines
        /// that move together with the dragged tile.
        /// </summary>
        void SelectDirection(Puzzle6Progress.DragDirectionType directionType) {
            DragDirection = directionType;
            if (directionType == Puzzle6Progress.DragDirectionType.Horisontal) {
                // ToList fixes the set of lines for the whole drag, even as shifts change the
                // progress.
                DraggedColumnList = Progress.GetColumnList(DraggedTile.RightCoord).ToList();
                DraggedTileList.AddRange(GridManager.PuzzleTile.Where(tile => DraggedColumnList.Contains(Progress.SetInfoRight.Projector2.GetProj(tile.RightCoord))));
            } else {
                DraggedRowList = Progress.GetRowList(DraggedTile.RightCoord).ToList();
                DraggedTileList.AddRange(GridManager.PuzzleTile.Where(tile => DraggedRowList.Contains(Progress.SetInfoRight.Projector1.GetProj(tile.RightCoord))));
            }
        }

        void StopDrag() {
            // Detaching is done only when a direction was chosen. A press released before passing
            // DirectionDistance just ends the drag. DragDirection is reset when the next drag
            // starts.
            if (DragDirection == Puzzle6Progress.DragDirectionType.Horisontal) {
                FxController.Execute(Progress.DetachColumn(DraggedColumnList));
            } else if (DragDirection == Puzzle6Progress.DragDirectionType.Vertical) {
                FxController.Execute(Progress.DetachRow(DraggedRowList));
            }
            DraggedTileList.Clear();
            Drag = false;
            DraggedTile = null;
        }
    }
}
