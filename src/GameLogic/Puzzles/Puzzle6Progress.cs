/*
 * Tracks the sliding puzzle as two permutations: RowArray gives, for each correct row, the row
 * position it now occupies, and ColumnArray does the same for columns. The constructor fills both
 * with the identity and shuffles them. A drag first finds the run of neighbours already in order
 * around a tile with GetRowList or GetColumnList. CanShift then checks that the run stays on the
 * board, and Shift moves it while the line it displaces jumps to the run's far end. Each change
 * returns fx processes for the view, and the puzzle is solved when both permutations are the
 * identity again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Utils;

namespace GameLogic
{
    public class Puzzle6Progress : PuzzleProgress<Puzzle6StartSettings> {
       
        /// <summary>
        /// Direction a drag runs in; GetList throws for None.
        /// </summary>
        public enum DragDirectionType {
            None,
            Horisontal,
            Vertical,
        }

        /// <summary>
        /// Grid shape in correct coordinates; Projector1 gives the row part of a cell and
        /// Projector2 the column part, matching RowArray and ColumnArray.
        /// </summary>
        public RightCoord SetInfoRight;
        public RealCoord SetInfoReal;
        /// <summary>
        /// Indexed by correct row, it holds the row position where that row currently sits;
        /// Generate makes it a permutation of the positions.
        /// </summary>
        public Array1<RightRow, Index1<RealRow>> RowArray;
        public Array1<RightColumn, Index1<RealColumn>> ColumnArray;

        public Maybe<Index2<RightCoord>> SelectedTileCoord;

        public Puzzle6Progress(System.Random random, Puzzle6StartSettings startSettings) : base(startSettings) {
            SetInfoRight = new RightCoord(StartSettings.Row, StartSettings.Column, 0, 0);
            SetInfoReal = new RealCoord(StartSettings.Row, StartSettings.Column, 0, 0);

            RowArray = new Array1<RightRow, Index1<RealRow>>(SetInfoRight.Projector1.SetInfo);
            ColumnArray = new Array1<RightColumn, Index1<RealColumn>>(SetInfoRight.Projector2.SetInfo);
            SelectedTileCoord.SetToNull();

            // Runs last because it fills the arrays built just above.
            Generate(random);
        }



        private void Generate(System.Random random) {
            // Filling with the identity before shuffling makes each array hold every position
            // exactly once before it is mixed.
            foreach (Index1<RightRow> rightRow in RowArray.TraverseIndex()) {
                RowArray.Set(rightRow, rightRow.ToOtherIndex<RealRow>());
            }
            foreach (Index1<RightColumn> rightColumn in ColumnArray.TraverseIndex()) {
                ColumnArray.Set(rightColumn, rightColumn.ToOtherIndex<RealColumn>());
            }

            RowArray.Shuffle(random);
            ColumnArray.Shuffle(random);
        }


        /// <summary>
        /// Lists the cells a drag at realCoord carries. Horisontal keeps realCoord's column and
        /// yields it at every row, so the whole column comes along. Vertical keeps the row and
        /// yields every column in it.
        /// </summary>
        public IEnumerable<Index2<RealCoord>> GetList(Index2<RealCoord> realCoord, DragDirectionType direction) {
            if (direction == DragDirectionType.Horisontal) {
                foreach (Index1<RealRow> row in SetInfoReal.Projector1.SetInfo) {
                    var realCoord2 = SetInfoReal.GetIndex(row, SetInfoReal.Projector2.GetProj(realCoord));
                    yield return realCoord2;
                }
            } else if (direction == DragDirectionType.Vertical) {
                foreach (Index1<RealColumn> column in SetInfoReal.Projector2.SetInfo) {
                    var realCoord2 = SetInfoReal.GetIndex(SetInfoReal.Projector1.GetProj(realCoord), column);
                    yield return realCoord2;
                }
            } else {
                throw new Exception();
            }
        }


        public IEnumerable<Index1<RightRow>> GetRowList(Index2<RightCoord> rightCoord) {
            return GetListGeneric<RightRow, RealRow>(rightCoord , SetInfoRight.Projector1, SetInfoReal.Projector1, RowArray);
        }

        public IEnumerable<Index1<RightColumn>> GetColumnList(Index2<RightCoord> rightCoord) {
            return GetListGeneric<RightColumn, RealColumn>(rightCoord , SetInfoRight.Projector2, SetInfoReal.Projector2, ColumnArray);
        }

        /// <summary>
        /// Collects the correct indices that form an unbroken run around the one under rightCoord.
        /// The list holds the centre first, then the lower side, then the upper side. Example with
        /// rows mapped right 0→2, 1→0, 2→1, 3→3 and centre right 1 at position 0: shift -1 reaches
        /// position -1, which is out of range, so that side stops. Shift +1 finds right 2 at
        /// position 1 and adds it. Shift +2 finds right 3 at 3, not 2, so it stops. The result is
        /// [1, 2].
        /// </summary>
        public IEnumerable<Index1<TRightIndex>> GetListGeneric<TRightIndex, TRealIndex>(
                Index2<RightCoord> rightCoord,
                IProjector<RightCoord, TRightIndex> projectorRight,
                IProjector<RealCoord, TRealIndex> projectorReal,
                Array1<TRightIndex, Index1<TRealIndex>> array
            ) where TRightIndex : SetInfo1<TRightIndex> where TRealIndex : SetInfo1<TRealIndex> {

            var list = new List<Index1<TRightIndex>>();

            Index1<TRightIndex> centerRightColumn = projectorRight.GetProj(rightCoord);
            list.Add(centerRightColumn);
            Index1<TRealIndex> centerRealColumn = array[centerRightColumn];
            Attach(centerRightColumn, centerRealColumn, list, Helper.TraverseInteger(0).Select(i => - 1 - i), projectorRight, projectorReal, array); //-1 -2 -3 -4
            Attach(centerRightColumn, centerRealColumn, list, Helper.TraverseInteger(0).Select(i => 1 + i), projectorRight, projectorReal, array);//1 2 3 4


            return list;
        }

        /// <summary>
        /// Walks outward from the centre and adds a neighbour only while its correct index and its
        /// position both differ from the centre's by the same shift. The walk ends at the first
        /// step that fails, so only a contiguous run is added.
        /// </summary>
        void Attach<TRightIndex, TRealIndex>(Index1<TRightIndex> centerRightColumn, Index1<TRealIndex> centerRealColumn, List<Index1<TRightIndex>> list,
            IEnumerable<int> shiftList, IProjector<RightCoord, TRightIndex> projectorRight, IProjector<RealCoord, TRealIndex> projectorReal, Array1<TRightIndex, Index1<TRealIndex>> array
            ) where TRightIndex : SetInfo1<TRightIndex> where TRealIndex : SetInfo1<TRealIndex> {
            foreach (var shift in shiftList) {

                var currentRealIndex = centerRealColumn.Plus(shift);
                var currentRightIndex = centerRightColumn.Plus(shift);

                // Both ranges are checked because the correct index and the position move together
                // and either can pass an edge first.
                if (!projectorReal.SetInfo.InRange(currentRealIndex) || !projectorRight.SetInfo.InRange(currentRightIndex)) {
                    break;
                }

                if (array[currentRightIndex] == currentRealIndex) {
                    list.Add(currentRightIndex);
                } else {
                    break;
                }
            }
        }

        public bool CanShiftColumn(List<Index1<RightColumn>> rightColumnList, int shift) {
            return CanShiftGeneric<RightColumn, RealColumn>(rightColumnList, shift, ColumnArray, SetInfoReal.Projector2.SetInfo);
        }



        public bool CanShiftRow(List<Index1<RightRow>> rightRowList, int shift) {
            return CanShiftGeneric<RightRow, RealRow>(rightRowList, shift, RowArray, SetInfoReal.Projector1.SetInfo);
        }

        /// <summary>
        /// True when every member's position moved by shift stays on the board; an empty list gives
        /// true.
        /// </summary>
        static bool CanShiftGeneric<T, T2>(IEnumerable<Index1<T>> rightIndexList, int shift, Array1<T, Index1<T2>> array, SetInfo1<T2> setInfo) where T : SetInfo1<T> {
            return rightIndexList.All(rightIndex => {
                var realRow = array[rightIndex];
                var offsetRow = realRow.Plus(shift);
                return setInfo.InRange(offsetRow);
            });
        }



        public MoveResult ShiftColumn(List<Index1<RightColumn>> rightColumnList, int shift) {
            return ShiftGeneric<RightColumn, RealColumn>(rightColumnList, shift, ColumnArray, p => new Puzzle6MoveColumnFxProcess(p));
        }

        public MoveResult ShiftRow(List<Index1<RightRow>> rightRowList, int shift) {
            return ShiftGeneric<RightRow, RealRow>(rightRowList, shift, RowArray, p => new Puzzle6MoveRowFxProcess(p));
        }

        /// <summary>
        /// Moves the group by shift and puts the line found just past its leading edge into the
        /// position the group leaves behind. Example with shift +1 and the group at positions 1 and
        /// 2: front is 2, back is 1 and next is 3. The line at 3 goes to 1, and the group goes to 2
        /// and 3. With a negative shift, max and min trade roles.
        /// </summary>
        public static MoveResult ShiftGeneric<TRightIndex, TRealIndex>(List<Index1<TRightIndex>> rightColumnList, int shift,
            Array1<TRightIndex, Index1<TRealIndex>> array, Func<Dictionary<Index1<TRightIndex>, Index1<TRealIndex>>, FxProcess> fxProcessConstructor) where TRightIndex : SetInfo1<TRightIndex> {
            var realColumnList = rightColumnList.Select(coord => array[coord]).ToList();
            Index1<TRealIndex> maxRealColumn = Helper.Maximize(realColumnList, i => i);
            Index1<TRealIndex> minRealColumn = Helper.Minimize(realColumnList, i => i);

            Index1<TRealIndex> frontRealColumn = shift > 0 ? maxRealColumn : minRealColumn;
            Index1<TRealIndex> backRealColumn = shift > 0 ? minRealColumn : maxRealColumn;
            Index1<TRealIndex> nextRealColumn = frontRealColumn.Plus(shift);

            // Value needs a line at nextRealColumn; in a permutation every in-range position has
            // one, which CanShift establishes beforehand.
            Index1<TRightIndex> nextRightColumn = array.FindIndex(i => i == nextRealColumn).Value;
            Index1<TRightIndex> backRightColumn = array.FindIndex(i => i == backRealColumn).Value;

            // New positions are gathered first and written afterwards, so the reads in the loop
            // below still see the old positions.
            var resultDictionary = new Dictionary<Index1<TRightIndex> , Index1<TRealIndex>>();
            resultDictionary.Add(nextRightColumn, backRealColumn);
            foreach (var rightColumn in rightColumnList) {
                resultDictionary.Add(rightColumn, array[rightColumn].Plus(shift));
            }
            foreach (var pair in resultDictionary) {
                array[pair.Key] = pair.Value;
            }

            MoveResult moveResult = new MoveResult();
            // The map from correct index to new position drives the animation.
            FxProcess fxProcess = moveResult.Add(fxProcessConstructor(resultDictionary));
            return moveResult;
        }



        public MoveResult DetachRow(List<Index1<RightRow>> draggedRightRowList) {
            return DetachGeneric<RightRow, RealRow>(draggedRightRowList, RowArray, p =>  new Puzzle6MoveRowFxProcess(p));
        }

        public MoveResult DetachColumn(List<Index1<RightColumn>> draggedRightColumnList) {
            return DetachGeneric<RightColumn, RealColumn>(draggedRightColumnList, ColumnArray, p => new Puzzle6MoveColumnFxProcess(p));
        }

        /// <summary>
        /// Leaves the arrays unchanged: it maps each dragged line to the position it already holds
        /// and animates it there. A 0.5 s timeout starts after that move, and completion is
        /// checked.
        /// </summary>
        public MoveResult DetachGeneric<TRightIndex, TRealIndex>(List<Index1<TRightIndex>> draggedRightColumnList, Array1<TRightIndex, Index1<TRealIndex>> array, Func<Dictionary<Index1<TRightIndex>, Index1<TRealIndex>>, FxProcess> fxProcessConstructor) where TRightIndex : SetInfo1<TRightIndex> {
            MoveResult result = new MoveResult();

            var resultDictionary = draggedRightColumnList.ToDictionary(rightColumn => rightColumn, rightColumn => array[rightColumn]);
            FxProcess moveFxProcess = result.Add(fxProcessConstructor(resultDictionary));

            var offsetFxProcess = result.Add(new TimeoutFxProcess(0.5f, FxProcess.GroupType.PuzzleSimple));
            offsetFxProcess.StartAfter(moveFxProcess);
            CheckComplete();
            return result;
        }




        /// <summary>
        /// Solved when every row and every column sits at the position numbered like its own index.
        /// </summary>
        public override bool IsComplete() {
            return RowArray.TraverseWithIndex().All(pair => {
                     var realRow = pair.Object;
                     return realRow.ToOtherIndex<RightRow>() == pair.Index;
                 }) &&
                   ColumnArray.TraverseWithIndex().All(pair => {
                       var realRow = pair.Object;
                       return realRow.ToOtherIndex<RightColumn>() == pair.Index;
                   });
        }

    }
}
