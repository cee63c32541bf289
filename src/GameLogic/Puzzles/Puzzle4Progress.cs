/*
 * Holds the state of a sliding-tile puzzle with one or more holes and applies moves to it. Array
 * maps each tile's solved (right) coordinate to the real cell it occupies now, and HoleArray lists
 * the real cells of the holes; SwapWithHole updates both together. The constructor starts from the
 * solved layout, and Generate scrambles it using only slides that CanMove allows. Move checks a
 * player move, updates the state and returns a MoveResult of animation processes, adding a
 * shift-back and win sequence when the puzzle is solved.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Utils;
using DataBaseLib;
using UnityEngine;
namespace GameLogic {

	public class Puzzle4Progress : PuzzleProgress<Puzzle4StartSettings> {

		/// <summary>
		/// Matches the four cases of GetDelta, because random.Next(DirectionCount) yields 0 to 3.
		/// </summary>
		public const int DirectionCount = 4;
		public RightCoord SetInfoRight;
		public RealCoord SetInfoReal;
		public Array2<RightCoord,Index2<RealCoord>> Array;
		public Array1<HoleSetInfo,Index2<RealCoord>> HoleArray;
		public Maybe<Index2<RightCoord>> SelectedTileCoord;
		
		public Puzzle4Progress (System.Random random,Puzzle4StartSettings startSettings):base (startSettings) {
			this.SetInfoRight=new RightCoord (this.StartSettings.Row,this.StartSettings.Column,0,0);
			this.SetInfoReal=new RealCoord (this.StartSettings.Row,this.StartSettings.Column,0,0);
			this.Array=new Array2<RightCoord,Index2<RealCoord>> (this.SetInfoRight);
			this.SelectedTileCoord.SetToNull ();
			this.Generate (random);
		}
		void Generate (System.Random random) {
			foreach (Index2<RightCoord> rightIndex in Array.TraverseIndex()) {
				Array.Set (rightIndex,rightIndex.ToOtherIndex<RealCoord> ());
			}
			// Holes start in the last rows of the last column: with a 4 by 4 grid and 2 holes,
			// hole 0 is at (2,3) and hole 1 is at (3,3).
			int holeCount=this.StartSettings.Hole;
			this.HoleArray=new Array1<HoleSetInfo,Index2<RealCoord>> (new HoleSetInfo(holeCount));
			foreach (Index1<HoleSetInfo> holeArrayIndex in HoleArray.TraverseIndex()) {
				HoleArray[holeArrayIndex]=new Index2<RealCoord> (this.SetInfoRight.Count1-holeCount+holeArrayIndex.Value,this.SetInfoRight.Count2-1);
			}
			List<Index1<HoleSetInfo>> holes=this.HoleArray.TraverseIndex ().ToList();
			// Each iteration slides one random hole up to four steps in one random direction;
			// random.Next(5) can return 0, and then that iteration changes nothing.
			foreach (int iterationIndex in Helper.Traverse(this.StartSettings.Iteration)) {
				// Выбираем рандомную дырку
				Index1<HoleSetInfo> hole=Helper.GetRandom (holes,random);
				// Получаем рандомное направление
				int direction=random.Next(DirectionCount);
				// Получаем рандомное количество сдвигов
				int shiftCount=random.Next(5);
				IndexDelta2<RealCoord> delta=GetDelta (direction);
				// Делаем несколько сдвигов
				foreach (int shiftCountIndex in Helper.Traverse(shiftCount)) {
					Index2<RealCoord> realPosition1=HoleArray[hole];
					Index2<RealCoord> realPosition2=realPosition1.Plus (delta);
					// The hole stops early at the grid edge or when the next cell is another hole,
					// since CanMove rejects a hole as the cell to move.
					if (SetInfoReal.InRange(realPosition2)&&CanMove(realPosition2,realPosition1)) {
						Index2<RightCoord> rightPosition1;
						Index2<RightCoord> rightPosition2;
						SwapWithHole(realPosition2,realPosition1,out rightPosition1,out rightPosition2);
						HoleArray[hole]=realPosition2;
					} else {
						break;
					}
				}
			}
		}
		IndexDelta2<RealCoord> GetDelta (int direction) {
			switch (direction) {
				case 0:
					return new IndexDelta2<RealCoord> (-1,0);
				case 1:
					return new IndexDelta2<RealCoord> (1,0);
				case 2:
					return new IndexDelta2<RealCoord> (0,-1);
				case 3:
					return new IndexDelta2<RealCoord> (0,1);
				default:
					throw new ImpossibleHappenException();
			}
		}

		/// <summary>
		/// Returns true only when the cells pass IsNear, the first is a tile and the second is a
		/// hole, so two holes or two tiles never swap.
		/// </summary>
		public bool CanMove(Index2<RealCoord> realPosition1,Index2<RealCoord> realPosition2) {
			if (realPosition1.IsNear(realPosition2)) {
				Maybe<Index1<HoleSetInfo>> holeIndex1=this.HoleArray.FindIndex (i=>i.IsEqual(realPosition1));
				Maybe<Index1<HoleSetInfo>> holeIndex2=this.HoleArray.FindIndex (i=>i.IsEqual(realPosition2));
				if (holeIndex1.IsNothing&&holeIndex2.IsJust) {
					return true;
				}
			}
			return false;
		}


		public MoveResult Move (Index2<RealCoord> realPosition1,Index2<RealCoord> realPosition2) {
			// Callers must pass a tile cell followed by a neighbouring hole cell; anything else
			// throws.
			if (!CanMove(realPosition1,realPosition2))throw new Exception();

			Index2<RightCoord> rightPosition1;
			Index2<RightCoord> rightPosition2;
			this.SwapWithHole (realPosition1,realPosition2,out rightPosition1,out rightPosition2);
			this.CheckComplete ();

			MoveResult moveResult=new MoveResult ();
			// The tile whose solved coordinate is rightPosition1 slides into the former hole cell
			// realPosition2, and a 0.3 timeout runs after that slide.
			FifteenMovePuzzleFxProcess movePuzzle=moveResult.Add<FifteenMovePuzzleFxProcess> (new FifteenMovePuzzleFxProcess(rightPosition1,realPosition2));
			TimeoutFxProcess timeout=moveResult.Add<TimeoutFxProcess> (new TimeoutFxProcess(0.3f,FxProcess.GroupType.PuzzleSimple));
			timeout.StartAfter (movePuzzle);
			// A layout shifted one column to the right also counts as solved, so after the pause
			// the whole picture is animated back into place.
			if (this.IsCompleteRight()) {
				ShiftAllLeft (moveResult,timeout);
			}
			// The dummy waits for every process added so far, so the holes fade in and the win
			// timeout starts only after all movement has finished.
			if (this.IsComplete()) {
				DummyFxProcess dummy=moveResult.Add<DummyFxProcess> (new DummyFxProcess());
				dummy.StartAfter (moveResult.TraverseFxProcess());
				FifteenShowHoleFxProcess fifteenShowHole=moveResult.Add<FifteenShowHoleFxProcess>(new FifteenShowHoleFxProcess());
				fifteenShowHole.StartAfter (dummy);
				TimeoutFxProcess winScreenTimeout=moveResult.Add<TimeoutFxProcess>(new TimeoutFxProcess(1,FxProcess.GroupType.PuzzleSimple));
				winScreenTimeout.StartAfter (dummy);
			}
			return moveResult;
		}
		/// <summary>
		/// Adds one animation per Array entry, holes included, toward the real cell that equals its
		/// solved coordinate, all starting after fxProcess; Array itself stays unchanged.
		/// </summary>
		void ShiftAllLeft (MoveResult moveResult,FxProcess fxProcess) {
			foreach (ObjectIndexPair<Index2<RightCoord>,Index2<RealCoord>> pair in this.Array.TraverseWithIndex()) {
				Index2<RightCoord> rightPosition=pair.Index;
				Index2<RealCoord> realPosition=rightPosition.ToOtherIndex<RealCoord> ();
				FifteenMovePuzzleFxProcess movePuzzle=moveResult.Add<FifteenMovePuzzleFxProcess> (new FifteenMovePuzzleFxProcess(rightPosition,realPosition));
				movePuzzle.StartAfter (fxProcess);
			}
		}
		// Пока значения realPosition1,realPosition2 специально не меняем, так как это можно заметить. Мы просто перемещаем места
		void SwapWithHole (Index2<RealCoord> realPosition1,Index2<RealCoord> realPosition2,out Index2<RightCoord> rightPosition1,out Index2<RightCoord> rightPosition2) {
			// realPosition2 must be a hole and realPosition1 must be a value in Array; the out
			// parameters return the solved coordinates of the two swapped entries.
			Maybe<Index1<HoleSetInfo>> holeIndex=this.HoleArray.FindIndex (i=>i.IsEqual(realPosition2));
			if (holeIndex.IsNothing){
				throw new ImpossibleHappenException();
			}
			rightPosition1=this.Array.FindIndex (i=>i.IsEqual(realPosition1)).Value;
			rightPosition2=this.Array.FindIndex (i=>i.IsEqual(realPosition2)).Value;
			this.Array[rightPosition1]=realPosition2;
			this.Array[rightPosition2]=realPosition1;
			// The hole keeps its index in HoleArray but now sits where the tile was.
			this.HoleArray[holeIndex.Value]=realPosition1;
		}

		public override bool IsComplete () {
			return IsCompleteLeft ()||IsCompleteRight ();
		}

		public bool IsCompleteLeft() {
			return this.Array.TraverseWithIndex().All (pair=>{
				// Every non-hole tile must sit on its own solved cell.
				return IsHole (pair.Object)||pair.Index==pair.Object.ToOtherIndex<RightCoord> ();
			});
		}
		public bool IsCompleteRight() {
			return this.Array.TraverseWithIndex().All (pair=>{
				// Every non-hole tile must sit one column right of its solved cell: a tile solved
				// at (1,0) passes when it is at real (1,1).
				return IsHole (pair.Object)||pair.Index==pair.Object.Plus(new IndexDelta2<RealCoord> (0,-1)).ToOtherIndex<RightCoord> ();
			});
		}
		public bool IsHole (Index2<RealCoord> realCoord) {
			return this.HoleArray.FindIndex (p=>p.IsEqual(realCoord)).IsJust ;
		}
	}
}
