/*
 * Holds where each piece of a cyclic-shift puzzle is. Array maps every piece's right coordinate to
 * its current real coordinate. Generation starts from the solved layout and applies 30 random row
 * or column shifts, and because each shift is a bijection the layout stays a permutation. Move
 * works out which tile wraps around the edge and then shifts the line. It next checks for
 * completion and returns a shift effect followed by a 0.333-second timeout.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Utils;

namespace GameLogic
{
    // A row or a column of the picture is shifted cyclically.
    public class Puzzle5Progress : PuzzleProgress<Puzzle5StartSettings> {

        public enum DragDirectionType {
            None,
            Horisontal,
            Vertical,
        }

        const int ShuffleCount = 30;

        /// <summary>
        /// Both coordinate sets use the row and column counts of the start settings, with indexes
        /// starting at 0.
        /// </summary>
        public RightCoord SetInfoRight;
        public RealCoord SetInfoReal;

        public Array2<RightCoord, Index2<RealCoord>> Array;

        public Puzzle5Progress(System.Random random, Puzzle5StartSettings startSettings) : base(startSettings) {
            SetInfoRight = new RightCoord(StartSettings.Row, StartSettings.Column, 0, 0);
            SetInfoReal = new RealCoord(StartSettings.Row, StartSettings.Column, 0, 0);

            // Array is indexed by right coordinate and stores the real coordinate.
            Array = new Array2<RightCoord, Index2<RealCoord>>(SetInfoRight);

            Generate(random);
        }

        // Random cyclic shifts: every start can be solved.
        void Generate(System.Random random) {
            // Starts solved: each piece sits at the real cell with the same row and column.
            foreach (Index2<RightCoord> rightIndex in SetInfoRight) {
                Array.Set(rightIndex, rightIndex.ToOtherIndex<RealCoord>());
            }
            foreach (var t in Helper.Traverse(ShuffleCount)) {
                var realCoord = SetInfoReal.GetRandom(random);
                // A random shift of 0 leaves the line unchanged, so fewer than 30 shifts may
                // actually take effect.
                if (random.Next(2) == 0) {
                    ShiftLine(realCoord, DragDirectionType.Horisontal, new IndexDelta2<RealCoord>(0, random.Next(StartSettings.Column)));
                } else {
                    ShiftLine(realCoord, DragDirectionType.Vertical, new IndexDelta2<RealCoord>(random.Next(StartSettings.Row), 0));
                }
            }
        }

        // The tiles now in the real row (Horisontal) or real column (Vertical) of realCoord.
        public IEnumerable<Index2<RightCoord>> GetList(Index2<RealCoord> realCoord, DragDirectionType direction) {
            // Filters by the piece's current real row or column, not by its right coordinate.
            return Array.TraverseWithIndex()
                .Where(pair => direction == DragDirectionType.Horisontal ? pair.Object.Value1 == realCoord.Value1 : pair.Object.Value2 == realCoord.Value2)
                .Select(pair => pair.Index)
                .ToList();
        }

        // The tile that wraps around the edge while the line is dragged by shift and positionDelta, and the off-grid cell it shows at.
        public void GetAdditionalPuzzleTile(Index2<RealCoord> realCoord, DragDirectionType direction, Vector3 positionDelta, IndexDelta2<RealCoord> shift,
            out Index2<RightCoord> additionalRightCoord, out Index2<RealCoord> additionalRealCoord) {
            Index2<RealCoord> edgeCoord;
            if (direction == DragDirectionType.Horisontal) {
                bool right = positionDelta.x > 0;
                edgeCoord = new Index2<RealCoord>(realCoord.Value1, right ? StartSettings.Column - 1 : 0);
                additionalRealCoord = new Index2<RealCoord>(realCoord.Value1, right ? -1 : StartSettings.Column);
            } else {
                bool down = positionDelta.y < 0;
                edgeCoord = new Index2<RealCoord>(down ? StartSettings.Row - 1 : 0, realCoord.Value2);
                additionalRealCoord = new Index2<RealCoord>(down ? -1 : StartSettings.Row, realCoord.Value2);
            }
            // With 4 columns, a rightward drag and shift (0, 1), the edge is column 3, the source
            // is column 3 - 1 = 2, and the off-grid cell is column -1.
            var sourceCoord = SetInfoReal.Mod(edgeCoord.Plus(new IndexDelta2<RealCoord>(-shift.Value1, -shift.Value2)));
            // Value is safe here because Array is a permutation of all real cells and sourceCoord
            // is wrapped back into range.
            additionalRightCoord = Array.FindIndex(i => i == sourceCoord).Value;
        }

        public MoveResult Move(Index2<RealCoord> realCoord, DragDirectionType direction, IndexDelta2<RealCoord> shift, Vector3 positionDelta) {
            Index2<RightCoord> additionalRightCoord;
            Index2<RealCoord> additionalRealCoord;
            // This has to run before ShiftLine, because it reads the pre-shift positions.
            GetAdditionalPuzzleTile(realCoord, direction, positionDelta, shift, out additionalRightCoord, out additionalRealCoord);

            var dictionary = ShiftLine(realCoord, direction, shift);

            // Completion is checked against the new positions.
            CheckComplete();

            MoveResult moveResult = new MoveResult();
            moveResult.Add(new ShiftFxProcess(dictionary, positionDelta, additionalRealCoord, additionalRightCoord));
            moveResult.Add(new TimeoutFxProcess(0.333f, FxProcess.GroupType.PuzzleSimple));
            return moveResult;
        }

        Dictionary<Index2<RightCoord>, Index2<RealCoord>> ShiftLine(Index2<RealCoord> realCoord, DragDirectionType direction, IndexDelta2<RealCoord> shift) {
            // Every target is wrapped with Mod: with 4 columns, a tile at column 3 shifted by 2
            // lands at column 1.
            var dictionary = GetList(realCoord, direction).ToDictionary(rightCoord => rightCoord, rightCoord => SetInfoReal.Mod(Array[rightCoord].Plus(shift)));
            foreach (var pair in dictionary) {
                Array[pair.Key] = pair.Value;
            }
            return dictionary;
        }

        public override bool IsComplete() {
            // Solved when every piece's real coordinate equals its right coordinate.
            return Array.TraverseWithIndex().All(pair => pair.Object.ToOtherIndex<RightCoord>() == pair.Index);
        }
    }
}
