/*
 * Keeps one render per right coordinate of puzzle 6 and places each tile from the progress's row
 * and column tables rather than from a stored per-tile position. A tile's real place is the real
 * row its right row maps to, crossed with the real column its right column maps to. Because of
 * that, moving whole lines only needs those two tables. MoveRow and MoveColumn animate every tile
 * of one right line to a new real line. SetDragPosition draws a set of tiles offset from their
 * computed places during a drag.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Utils;

namespace GameLogic
{
    public class Puzzle6GridManager : PuzzleGridManager<Puzzle6Progress, Puzzle6TileRender> {
        public readonly Array2<RightCoord, Puzzle6TileRender> PuzzleTile;

        readonly PuzzleTileSelection PuzzleTileSelection;

        public Puzzle6GridManager(Puzzle6Progress puzzle6Progress, AssetBundleManager assetBundleManager) : base(puzzle6Progress, assetBundleManager) {
            PuzzleTile = new Array2<RightCoord, Puzzle6TileRender>(PuzzleProgress.SetInfoRight);

            CreateBackground<RightCoord>(PuzzleTile.SetInfo, PuzzleTileRender.MaterialType.Blue, puzzle6Progress.StartSettings.LevelIndex).SetColliderEnabled(false);

            PuzzleTileSelection = new PuzzleTileSelection(PuzzleGameObject);
            PuzzleTileSelection.Color = PuzzleTileSelection.GreenColor;

            foreach (var rightIndex in PuzzleTile.SetInfo) {
                // Tiles start where the row and column tables put them, so the shuffled layout
                // shows at once.
                var tile = new Puzzle6TileRender(puzzle6Progress.SetInfoReal, GetRealCoord(rightIndex), PuzzleGameObject, rightIndex, puzzle6Progress.StartSettings.LevelIndex, assetBundleManager);
                PuzzleTile.Set(rightIndex, tile);
                SetScaleOffset(tile);
            }
        }

        // Where the piece is now: its right row and right column are each at their own real place.
        public Index2<RealCoord> GetRealCoord(Index2<RightCoord> rightCoord) {
            var setInfoRight = PuzzleProgress.SetInfoRight;
            // Example: right coordinate (2, 1) with RowArray[2] = 0 and ColumnArray[1] = 3 gives
            // real coordinate (0, 3).
            return PuzzleProgress.SetInfoReal.GetIndex(PuzzleProgress.RowArray[setInfoRight.Projector1.GetProj(rightCoord)], PuzzleProgress.ColumnArray[setInfoRight.Projector2.GetProj(rightCoord)]);
        }

        public override void OnUpdate(float elapse) {
            foreach (var tile in PuzzleTile) {
                tile.OnUpdate(elapse);
            }
            PuzzleTileSelection.OnUpdate(elapse);
        }

        protected override IEnumerable<Puzzle6TileRender> TraversePuzzleTile() {
            return PuzzleTile;
        }

        public void ShowSelection(Puzzle6TileRender puzzleTile, float z) {
            PuzzleTileSelection.Show(puzzleTile, z);
        }

        public void HideSelection() {
            PuzzleTileSelection.Hide();
        }

        public void MoveRow(Index1<RightRow> rightRow, Index1<RealRow> realRow) {
            var setInfoReal = PuzzleProgress.SetInfoReal;
            // The other axis comes from the tile's current RealCoord, so a row move leaves each
            // tile in the column it now occupies, and a column move leaves each tile in its row.
            foreach (var tile in PuzzleTile.Where(t => PuzzleProgress.SetInfoRight.Projector1.GetProj(t.RightCoord) == rightRow)) {
                tile.MoveTo(setInfoReal.GetIndex(realRow, setInfoReal.Projector2.GetProj(tile.RealCoord)));
            }
        }

        public void MoveColumn(Index1<RightColumn> rightColumn, Index1<RealColumn> realColumn) {
            var setInfoReal = PuzzleProgress.SetInfoReal;
            foreach (var tile in PuzzleTile.Where(t => PuzzleProgress.SetInfoRight.Projector2.GetProj(t.RightCoord) == rightColumn)) {
                tile.MoveTo(setInfoReal.GetIndex(setInfoReal.Projector1.GetProj(tile.RealCoord), realColumn));
            }
        }

        // The dragged tiles follow the pointer, positionDelta away from their cells.
        public void SetDragPosition(IEnumerable<Puzzle6TileRender> tileList, Vector3 positionDelta) {
            foreach (var tile in tileList) {
                // Each place is recomputed from the tables. After a shift updates them, the same
                // offset is measured from the new cell, which is why Step returns the offset left
                // from that cell.
                tile.SetPosition(GetRealCoord(tile.RightCoord), positionDelta);
            }
        }
    }
}
