/*
 * Keeps one tile render per correct coordinate, plus a background and a selection highlight. The
 * constructor places each tile at the cell Puzzle7Progress assigned it, and OnUpdate advances
 * every tile and the highlight. Move swaps the drawn cells of two tiles to mirror a swap already
 * made in the progress array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Utils;

namespace GameLogic
{
    public class Puzzle7GridManager : PuzzleGridManager<Puzzle7Progress, Puzzle7TileRender> {
        /// <summary>
        /// Indexed by correct coordinate, so a tile's slot never changes; only its RealCoord does.
        /// </summary>
        public readonly Array2<RightCoord, Puzzle7TileRender> PuzzleTile;

        readonly PuzzleTileSelection PuzzleTileSelection;

        readonly Puzzle7Progress Progress;
        readonly PuzzleTileRender PuzzleBackgroundRender;

        public Puzzle7GridManager(Puzzle7Progress puzzle7Progress, AssetBundleManager assetBundleManager) : base(puzzle7Progress, assetBundleManager) {

            Progress = puzzle7Progress;

            PuzzleTile = new Array2<RightCoord, Puzzle7TileRender>(PuzzleProgress.SetInfoRight);

            PuzzleBackgroundRender = CreateBackground<RightCoord>(PuzzleTile.SetInfo, PuzzleTileRender.MaterialType.Blue, puzzle7Progress.StartSettings.LevelIndex);
            PuzzleBackgroundRender.SetColliderEnabled(false);

            PuzzleTileSelection = new PuzzleTileSelection(PuzzleGameObject);
            PuzzleTileSelection.Color = PuzzleTileSelection.GreenColor;

            foreach (var rightIndex in PuzzleTile.SetInfo) {
                Index2<RealCoord> realIndex = puzzle7Progress.Array[rightIndex];

                var tile = new Puzzle7TileRender(puzzle7Progress.SetInfoReal, realIndex, PuzzleGameObject, rightIndex, puzzle7Progress.StartSettings.LevelIndex, assetBundleManager);

                PuzzleTile.Set(rightIndex, tile);

                SetScaleOffset(tile);
            }
        }

 

        public override void OnUpdate(float elapse) {
            foreach (var tile in PuzzleTile) {
                tile.OnUpdate(elapse);
            }

            PuzzleTileSelection.OnUpdate(elapse);
        }



        public Puzzle7TileRender GetPuzzleTile(Index2<RightCoord> coord) {
            return PuzzleTile[coord];
        }

        /// <summary>
        /// Linear search by current cell; First throws if no tile sits there.
        /// </summary>
        public Puzzle7TileRender GetPuzzleTile(Index2<RealCoord> coord) {
            return PuzzleTile.First(tile => tile.RealCoord.IsEqual(coord));
        }


        protected override IEnumerable<Puzzle7TileRender> TraversePuzzleTile() {
            return PuzzleTile;
        }


        public void ShowSelection(Puzzle7TileRender puzzleTile, float z) {
            PuzzleTileSelection.Show(puzzleTile, z);
        }

        public void HideSelection() {
            PuzzleTileSelection.Hide();
        }



        public void Move(Index2<RightCoord> rightCoord1, Index2<RightCoord> rightCoord2) {
            Puzzle7TileRender tile1 = PuzzleTile.Get(rightCoord1);
            Puzzle7TileRender tile2 = PuzzleTile.Get(rightCoord2);

            // Both cells are read before either tile moves, so each takes the other's old cell.
            var coord1 = tile1.RealCoord;
            var coord2 = tile2.RealCoord;

            tile1.MoveTo(coord2, true);
            tile2.MoveTo(coord1, false);
        }

    }
}
