/*
 * Handles mouse input for the row and column shifting puzzle. While no drag is active,
 * NoDragUpdate highlights the tile under the cursor, and a press starts a drag. DragUpdate waits
 * for the pointer to pass a small threshold and then locks the drag to one axis. From then on it
 * places the dragged tile, the rest of its row or column and one extra tile supplied by Progress
 * at the pointer's offset each frame. Releasing the button calls StopDrag, which commits the shift
 * through Progress.Move, runs the resulting effects and resets the drag fields.
 */
using System;
using DataBaseLib;
using System.Collections.Generic;
using UnityEngine;
using Utils;
namespace GameLogic {
	public class Puzzle5Controller:PuzzleController <Puzzle5StartSettings,Puzzle5Progress,Puzzle5GridManager,Puzzle5FxController> {
		Puzzle5Progress.DragDirectionType DragDirection;
		bool Drag;
		Puzzle5TileRender DraggedTile;
		/// <summary>
		/// Offset from the pointer to the tile's position at press time, so the tile keeps its grip
		/// point instead of jumping under the cursor.
		/// </summary>
		Vector3 TileDelta;
		Vector3 TileStart;
		/// <summary>
		/// Part-cell offset of the dragged line along the chosen axis, which is passed to
		/// Progress.Move on release.
		/// </summary>
		Vector3 PositionDelta;
		/// <summary>
		/// Whole-cell offset from the dragged tile's RealCoord to the clamped cell under the
		/// pointer.
		/// </summary>
		IndexDelta2<RealCoord> Shift;
		/// <summary>
		/// Tracks the Shift component on the drag axis, so the move sound plays only when the line
		/// crosses into another cell.
		/// </summary>
		VersionValue<int> ShiftVersion=new VersionValue<int>(0);
		readonly List<Puzzle5TileRender> DraggedTileList= new List<Puzzle5TileRender> ();
		public Puzzle5Controller (LevelNumber levelNumber,Puzzle5StartSettings puzzle5StartSettings,PuzzlePanelGui puzzlePanelGui,PuzzleTopRightPanelGui puzzleTopRightPanelGui,PuzzleTopLeftPanelGui puzzleTopLeftPanelGui,PuzzleHelpPanelGui puzzleHelpPanelGui,PuzzleCompletedPanelGui puzzleCompletedPanelGui,PuzzleWinPanelGui puzzleWinPanelGui,DimPanelGui dimPanelGui,StateMachineData stateMachineData,IStateMachine stateMachine):base (levelNumber,puzzle5StartSettings,puzzlePanelGui,puzzleTopRightPanelGui,puzzleTopLeftPanelGui,puzzleHelpPanelGui,puzzleCompletedPanelGui,puzzleWinPanelGui,dimPanelGui,stateMachineData,stateMachine) {

		}
		protected override Puzzle5Progress ConstructPuzzleProgress(System.Random random,Puzzle5StartSettings startSettings) {
			return new Puzzle5Progress(random,startSettings);
		}
		protected override Puzzle5GridManager ConstructGridManager(Puzzle5Progress progress) {
			return new Puzzle5GridManager(progress,this.StateMachineData.AssetBundleManager);
		}
		protected override Puzzle5FxController ConstructPuzzleFxController(Puzzle5GridManager gridManager) {
			return new Puzzle5FxController(gridManager);
		}
		void DragUpdate () {
			Vector3 mousePosition=GridManager.GetMousePosition(Camera,0.5f);
			Vector3 tilePosition=mousePosition+TileDelta;
			Vector3 deltaDirect=TileStart-tilePosition;
			switch (DragDirection) {
				case Puzzle5Progress.DragDirectionType.None:
					deltaDirect.z=0;
					// Example: a pointer offset of (0.1, -0.2) has a length of about 0.22, which
					// passes 0.15, and because |x| < |y| the drag locks to Vertical; z was zeroed
					// so it does not count.
					if (deltaDirect.magnitude>0.15f){
						if (Mathf.Abs(deltaDirect.x)>Mathf.Abs(deltaDirect.y)) {
							SelectDirection (Puzzle5Progress.DragDirectionType.Horisontal);
						} else {
							SelectDirection (Puzzle5Progress.DragDirectionType.Vertical);
						}
					}
					break;
				case Puzzle5Progress.DragDirectionType.Horisontal:
					RealCoord setInfoReal=Progress.SetInfoReal;
					bool isMin;
					bool isMax;
					// A horizontal drag varies the column index and keeps the row of the dragged
					// tile.
					Index2<RealCoord> realCoord=DragUpdateDirection (tilePosition,setInfoReal.Projector2,setInfoReal.Projector1,out isMin,out isMax);
 					Vector3 tileRealPosition=PuzzleHelper.GetPositionLocal (realCoord,0.5f);
					PositionDelta=tilePosition-tileRealPosition;
					PositionDelta.y=0f;
					// At the first or last column the line may not move further outward, so the
					// outward part of the offset is dropped.
					if (isMin&&PositionDelta.x<0) {
						PositionDelta.x=0f;
					}
					if (isMax&&PositionDelta.x>0) {
						PositionDelta.x=0f;
					}
					Shift=realCoord.Minus (DraggedTile.RealCoord);
					// The other tiles of the line follow with the same Shift and offset, and
					// Progress supplies one more tile that the grid manager places with the same
					// offset.
					DraggedTile.SetPosition (realCoord,PositionDelta);
					SetDragShift (PositionDelta);
					Index2<RightCoord> additionalPuzzleTileRight;
					Index2<RealCoord> additionalPuzzleTileReal;
					this.Progress.GetAdditionalPuzzleTile (DraggedTile.RealCoord,DragDirection,PositionDelta,Shift,out additionalPuzzleTileRight,out additionalPuzzleTileReal);
					this.GridManager.AdditionalPuzzleSetPosition (PositionDelta,additionalPuzzleTileReal,additionalPuzzleTileRight);
					ShiftVersion.Set(Shift.Column);
					if (ShiftVersion.Changed) {
						SoundManager.Instance.Play(SoundType.PuzzleMove);
					}
					break;
				case Puzzle5Progress.DragDirectionType.Vertical:
					setInfoReal=Progress.SetInfoReal;
                    realCoord=DragUpdateDirection (tilePosition,setInfoReal.Projector1,setInfoReal.Projector2,out isMin,out isMax);
 					tileRealPosition=PuzzleHelper.GetPositionLocal (realCoord,0.5f);
					PositionDelta=tilePosition-tileRealPosition;
					PositionDelta.x=0f;
					// Rows are clamped the same way but with the sign tests reversed: at the
					// minimum row a positive y is dropped, and at the maximum row a negative y.
					if (isMin&&PositionDelta.y>0) {
						PositionDelta.y=0f;
					}
					if (isMax&&PositionDelta.y<0) {
						PositionDelta.y=0f;
					}
					Shift=realCoord.Minus (DraggedTile.RealCoord);
					DraggedTile.SetPosition (realCoord,PositionDelta);
					SetDragShift (PositionDelta);
					this.Progress.GetAdditionalPuzzleTile (DraggedTile.RealCoord,DragDirection,PositionDelta,Shift,out additionalPuzzleTileRight,out additionalPuzzleTileReal);
					this.GridManager.AdditionalPuzzleSetPosition (PositionDelta,additionalPuzzleTileReal,additionalPuzzleTileRight);
					ShiftVersion.Set(Shift.Row);
					if (ShiftVersion.Changed) {
						SoundManager.Instance.Play(SoundType.PuzzleMove);
					}
					break;
			}
			// Release is checked after positioning, so StopDrag commits this frame's Shift and
			// PositionDelta.
			if (Input.GetMouseButton(0)==false) {
				StopDrag ();
			}
		}
		void StopDrag () {
			// A press released before the threshold picked a direction commits no move.
			if (DragDirection!=Puzzle5Progress.DragDirectionType.None) {
				MoveResult moveResult=this.Progress.Move (DraggedTile.RealCoord,DragDirection,Shift,PositionDelta);
				this.FxController.Execute (moveResult);
			}
			this.DraggedTileList.Clear ();
			this.Drag=false;
			this.DraggedTile=null;
		}
		void SetDragShift (Vector3 positionDelta) {
			foreach (Puzzle5TileRender puzzleTile in this.DraggedTileList) {
				// Shifted cells are reduced with SetInfoReal.Mod before positioning, so an offset
				// past the end of the line still maps to a grid cell.
				Index2<RealCoord> realPosition=puzzleTile.RealCoord.Plus (this.Shift);
				realPosition=this.Progress.SetInfoReal.Mod (realPosition);
				puzzleTile.SetPosition (realPosition, positionDelta);
			}
		}

		void SelectDirection (Puzzle5Progress.DragDirectionType directionType) {
			DragDirection=directionType;
			// Collects the tiles of the dragged tile's row or column as listed by
			// Progress.GetList, leaving out the dragged tile itself.
			foreach (Index2<RightCoord> rightPosition in Progress.GetList(DraggedTile.RealCoord,directionType)) {
				if (DraggedTile.RightCoord!=rightPosition) {
					DraggedTileList.Add (GridManager.GetPuzzleTile(rightPosition));
				}
			}
		}
		/// <summary>
		/// Converts a pointer position to a real cell, clamps its index on the varying axis to the
		/// set's minimum and maximum, and copies the fixed axis from the dragged tile. It also
		/// reports whether the result lies on either bound; a pointer past the last column clamps
		/// to the maximum index and sets isMax.
		/// </summary>
		Index2<RealCoord> DragUpdateDirection<T1,T2>(Vector3 tilePosition,IProjector<RealCoord,T1> projectorVar,IProjector<RealCoord,T2> projectorConst,out bool isMin,out bool isMax) where T1:SetInfo1<T1> where T2:SetInfo1<T2>{
			Index2<RealCoord> realCoord=PuzzleHelper.GetCoord<RealCoord> (tilePosition);
			Index1<T1> indexVar=projectorVar.GetProj (realCoord);
			Index1<T1> indexVarMin=projectorVar.SetInfo.MinIndex;
			Index1<T1> indexVarMax=projectorVar.SetInfo.MaxIndex;
			if (indexVar.Compare(indexVarMin)==CompareResult.Less) {
				projectorVar.SetProj (ref realCoord,indexVarMin);
			}
			if (indexVar.Compare (indexVarMax)==CompareResult.Greater) {
				projectorVar.SetProj (ref realCoord,indexVarMax);
			}

			projectorConst.CopyProj (ref realCoord,DraggedTile.RealCoord);
			isMin=projectorVar.GetProj (realCoord)==indexVarMin;
			isMax=projectorVar.GetProj (realCoord)==indexVarMax;
			return realCoord;
		}
		void NoDragUpdate () {
			Puzzle5TileRender selectedTile=GridManager.GetSelectedPuzzleTile (Camera);
			if (selectedTile!=null) {
				// Only a tile whose real cell is one of the values in Progress.Array is
				// highlighted and can be grabbed.
				if (Progress.Array.FindIndex (i=>selectedTile.RealCoord==i).IsJust) {
					GridManager.ShowSelection (selectedTile,1);
					if (Input.GetMouseButtonDown(0)&&!Drag) {
						Drag=true;
						DragDirection=Puzzle5Progress.DragDirectionType.None;
						DraggedTile=selectedTile;
						Shift=new IndexDelta2<RealCoord> (0,0);
						PositionDelta=Vector3.zero;
						// TileStart is the reference point for the direction threshold in
						// DragUpdate.
						TileStart=selectedTile.CurrentPosition;
                        Vector3 mousePosition = GridManager.GetMousePosition(Camera, 0.5f);
						Vector3 puzzlePosition = selectedTile.CurrentPosition;
						TileDelta=puzzlePosition-mousePosition;
					}
				}
			} else {
				GridManager.HideSelection();
			}
		}
		protected override void OnWin() {
			GridManager.HideSelection ();
		}
		protected override string GetPuzzleDescription() {
			return StateMachineData.GetLocalizedText(LocalizedTextType.PuzzleDescription5);
		}
		public override void OnUpdate(float elapse) {
			base.OnUpdate(elapse);
			// The base update always runs, but input is ignored while Enable is false.
			if (Enable==false)return;
			if (Drag) {
				DragUpdate ();
			} else {
				NoDragUpdate ();
			}
		}
	}
}
