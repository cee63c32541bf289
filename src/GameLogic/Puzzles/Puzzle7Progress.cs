/*
 * Holds the swap puzzle state in Array, which maps each correct cell to the cell where its tile
 * now sits. The constructor starts from the identity and makes up to 50 random swaps of distinct
 * cells. Move swaps the tiles at two neighbouring cells, checks completion and returns the fx for
 * the view. The puzzle is solved when every tile is back at its own cell.
 */
using System.Linq;
using Utils;
using System;

namespace GameLogic
{
    public class Puzzle7Progress : PuzzleProgress<Puzzle7StartSettings> {

        public RightCoord SetInfoRight;
        public RealCoord SetInfoReal;

        public Array2<RightCoord, Index2<RealCoord>> Array;

        public Maybe<Index2<RightCoord>> SelectedTileCoord;

        public Puzzle7Progress(System.Random random, Puzzle7StartSettings startSettings) : base(startSettings) {
            SetInfoRight = new RightCoord(StartSettings.Row, StartSettings.Column, 0, 0);
            SetInfoReal = new RealCoord(StartSettings.Row, StartSettings.Column, 0, 0);

            Array = new Array2<RightCoord, Index2<RealCoord>>(SetInfoRight);
            SelectedTileCoord.SetToNull();

            Generate(random);
        }

        void Generate(System.Random random) {
            foreach (Index2<RightCoord> rightIndex2 in SetInfoRight) {
                Array.Set(rightIndex2,  rightIndex2.ToOtherIndex<RealCoord>());
            }
            // Draws that pick the same cell twice are skipped, not retried, so fewer than 50 swaps
            // can happen.
            foreach (var t in Helper.Traverse(50)) {
                var coord1 = SetInfoRight.GetRandom(random);
                var coord2 = SetInfoRight.GetRandom(random);
                if (coord1 != coord2) {
                    Array.Swap(coord1, coord2);
                }
            }
        }

        public bool CanMove(Index2<RealCoord> realPosition1, Index2<RealCoord> realPosition2) {
            return realPosition1.IsNear(realPosition2);
        }

        public MoveResult Move(Index2<RealCoord> realPosition1, Index2<RealCoord> realPosition2) {
            // Move requires CanMove and throws otherwise.
            if (!CanMove(realPosition1, realPosition2)) {
                throw new Exception();
            }

            // Finds which tiles sit at the two cells; swapping their entries exchanges the cells
            // they occupy.
            var rightPosition1 = Array.FindIndex(i => i.IsEqual(realPosition1)).Value;
            var rightPosition2 = Array.FindIndex(i => i.IsEqual(realPosition2)).Value;
            Array.Swap(rightPosition1, rightPosition2);

            // Checked after the swap so it sees the new layout.
            CheckComplete();

            MoveResult moveResult = new MoveResult();
            // The fx names the tiles by correct coordinate, which is how the grid manager indexes
            // its renders.
            var fxProcess = moveResult.Add(new MirrorMovePuzzleFxProcess(rightPosition1, rightPosition2));
            var deltaFx = moveResult.Add(new TimeoutFxProcess(0.333f, FxProcess.GroupType.PuzzleSimple));
            return moveResult;
        }


        public override bool IsComplete() {
            return Array.TraverseWithIndex().All(pair => {
                var realIndex = pair.Object;
                return realIndex.ToOtherIndex<RightCoord>() == pair.Index;
            });
        }
    }
}
