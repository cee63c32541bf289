/*
 * Builds and drives the views of puzzle 5: one render per right coordinate, placed at the real
 * coordinate the progress stores for it, a background with its collider off, a green selection
 * frame and one extra tile that starts hidden. Each frame OnUpdate advances every tile, then the
 * extra tile, then the frame. Callers move a tile by its right coordinate with Move. The extra
 * tile is placed with AdditionalPuzzleSetPosition before AdditionalPuzzleMoveTo animates it.
 */
using System.Collections.Generic;
using UnityEngine;
using Utils;

namespace GameLogic
{
    public class Puzzle5GridManager : PuzzleGridManager<Puzzle5Progress, Puzzle5TileRender> {
        public readonly Array2<RightCoord, Puzzle5TileRender> PuzzleTile;

        // Shows the piece that wraps around the opposite edge of the dragged line.
        readonly Puzzle5TileRender AdditionalPuzzleTile;

        readonly PuzzleTileSelection PuzzleTileSelection;

        public Puzzle5GridManager(Puzzle5Progress puzzle5Progress, AssetBundleManager assetBundleManager) : base(puzzle5Progress, assetBundleManager) {
            // The render grid is keyed by the progress's right-coordinate layout, the same layout
            // the constructor loop walks.
            PuzzleTile = new Array2<RightCoord, Puzzle5TileRender>(PuzzleProgress.SetInfoRight);

            CreateBackground<RightCoord>(PuzzleTile.SetInfo, PuzzleTileRender.MaterialType.Blue, puzzle5Progress.StartSettings.LevelIndex).SetColliderEnabled(false);

            PuzzleTileSelection = new PuzzleTileSelection(PuzzleGameObject);
            PuzzleTileSelection.Color = PuzzleTileSelection.GreenColor;

            foreach (var rightIndex in PuzzleTile.SetInfo) {
                // Each tile starts at the real coordinate that puzzle5Progress.Array holds for its
                // right coordinate, not at its own right coordinate, so a shuffled puzzle is drawn
                // shuffled from the first frame.
                var tile = new Puzzle5TileRender(puzzle5Progress.SetInfoReal, puzzle5Progress.Array[rightIndex], PuzzleGameObject, rightIndex, puzzle5Progress.StartSettings.LevelIndex, assetBundleManager);
                PuzzleTile.Set(rightIndex, tile);
                SetScaleOffset(tile);
            }

            // Real coordinate (-1, -1) and right coordinate (0, 0) are placeholders.
            // AdditionalPuzzleSetPosition replaces the right coordinate and the position before
            // the tile is meant to be seen.
            AdditionalPuzzleTile = new Puzzle5TileRender(puzzle5Progress.SetInfoReal, new Index2<RealCoord>(-1, -1), PuzzleGameObject, new Index2<RightCoord>(0, 0), puzzle5Progress.StartSettings.LevelIndex, assetBundleManager);
            AdditionalPuzzleTile.GameObject.name = "AdditionalTile";
            AdditionalPuzzleTile.SetColliderEnabled(false);
            AdditionalPuzzleTile.Hide();
        }

        public override void OnUpdate(float elapse) {
            foreach (var tile in PuzzleTile) {
                tile.OnUpdate(elapse);
            }
            AdditionalPuzzleTile.OnUpdate(elapse);
            PuzzleTileSelection.OnUpdate(elapse);
        }

        public Puzzle5TileRender GetPuzzleTile(Index2<RightCoord> coord) {
            return PuzzleTile[coord];
        }

        protected override IEnumerable<Puzzle5TileRender> TraversePuzzleTile() {
            return PuzzleTile;
        }

        public void ShowSelection(Puzzle5TileRender puzzleTile, float z) {
            PuzzleTileSelection.Show(puzzleTile, z);
        }

        public void HideSelection() {
            PuzzleTileSelection.Hide();
        }

        public void Move(Index2<RightCoord> rightCoord, Index2<RealCoord> realCoord) {
            PuzzleTile[rightCoord].MoveTo(realCoord);
        }

        public void AdditionalPuzzleSetPosition(Vector3 positionDelta, Index2<RealCoord> realCoord, Index2<RightCoord> rightCoord) {
            // This follows the constructor's order: the right coordinate is assigned first, then
            // SetScaleOffset is applied to the tile, then the tile is placed at realCoord shifted
            // by positionDelta.
            AdditionalPuzzleTile.RightCoord = rightCoord;
            SetScaleOffset(AdditionalPuzzleTile);
            AdditionalPuzzleTile.SetPosition(realCoord, positionDelta);
        }

        public void AdditionalPuzzleMoveTo(Index2<RealCoord> realCoord) {
            AdditionalPuzzleTile.MoveTo(realCoord);
        }
    }
}
