/*
 * Builds and drives the visuals for the sliding-tile puzzle whose state lives in Puzzle4Progress.
 * Each solved (right) coordinate gets one Puzzle4TileRender, placed at the real cell that the
 * progress currently assigns to it. A separate grid of fixed Puzzle4TileColliderRender objects,
 * one per real cell, is what TraversePuzzleTile hands to the base class. OnUpdate advances the
 * tile animations and the selection frame each frame, and Move and ShowHoles are how moves and the
 * win sequence change the tiles.
 */
using System;
using System.Collections.Generic;
using DataBaseLib;
using UnityEngine;
using Utils;
namespace GameLogic {
	public class Puzzle4GridManager : PuzzleGridManager<Puzzle4Progress,Puzzle4TileColliderRender> {

		public readonly Array2<RightCoord,Puzzle4TileRender> PuzzleTile;
		readonly Array2<RealCoord,Puzzle4TileColliderRender> PuzzleTileCollider;
		readonly PuzzleTileSelection PuzzleTileSelection;
		readonly PuzzleTileRender PuzzleBackgroundRender;
		public Puzzle4GridManager (Puzzle4Progress puzzle4Progress,AssetBundleManager assetBundleManager):base (puzzle4Progress,assetBundleManager) {
			// The collider grid copies the counts and start indices of the right coordinate set,
			// so both grids have the same shape.
			RealCoord setInfoReal=new RealCoord (this.PuzzleProgress.SetInfoRight.Count1,this.PuzzleProgress.SetInfoRight.Count2,this.PuzzleProgress.SetInfoRight.StartIndex1,this.PuzzleProgress.SetInfoRight.StartIndex2);
			this.PuzzleTile=new Array2<RightCoord,Puzzle4TileRender> (PuzzleProgress.SetInfoRight);
			this.PuzzleTileCollider=new Array2<RealCoord,Puzzle4TileColliderRender> (setInfoReal);
			this.PuzzleTileSelection=new PuzzleTileSelection (this.PuzzleGameObject);
			this.PuzzleTileSelection.Color=PuzzleTileSelection.GreenColor;
			this.PuzzleBackgroundRender=CreateBackground (this.PuzzleTile.SetInfo,PuzzleTileRender.MaterialType.Blue,puzzle4Progress.StartSettings.LevelIndex);
			// The background's collider is switched off here, and each tile render's below, so
			// only the collider grid is offered to the base class.
			this.PuzzleBackgroundRender.SetColliderEnabled (false);
			foreach (Index2<RealCoord> puzzleColliderTileIndex in this.PuzzleTileCollider.TraverseIndex ()) {
				Puzzle4TileColliderRender puzzleTileCollider=new Puzzle4TileColliderRender (puzzleColliderTileIndex,this.PuzzleGameObject);
				this.PuzzleTileCollider.Set (puzzleColliderTileIndex,puzzleTileCollider);
			}
			foreach (Index2<RightCoord> puzzleTileIndex in this.PuzzleTile.TraverseIndex ()) {
				Index2<RealCoord> realPosition=PuzzleProgress.Array[puzzleTileIndex];
				// A tile counts as a hole when its current real cell is listed in HoleArray, and
				// Puzzle4TileRender then starts it hidden.
				Puzzle4TileRender puzzleTileRender=new Puzzle4TileRender (realPosition,this.PuzzleProgress.HoleArray.FindIndex (p=>p.IsEqual (realPosition)).IsJust,this.PuzzleGameObject,puzzleTileIndex,puzzle4Progress.StartSettings.LevelIndex,assetBundleManager);
				puzzleTileRender.SetColliderEnabled (false);

				this.PuzzleTile.Set (puzzleTileIndex,puzzleTileRender);
				this.SetScaleOffset (puzzleTileRender);
			}
		}
		public override void OnUpdate (float elapse) {
			foreach (Puzzle4TileRender puzzleTile in PuzzleTile) {
				puzzleTile.OnUpdate (elapse);
			}
			this.PuzzleTileSelection.OnUpdate (elapse);
		}
		protected override IEnumerable<Puzzle4TileColliderRender> TraversePuzzleTile() {
			return this.PuzzleTileCollider;
		}
		public void ShowSelection(Puzzle4TileRender puzzleTile,float z) {
			this.PuzzleTileSelection.Show (puzzleTile,z);
		}
		public void HideSelection() {
			this.PuzzleTileSelection.Hide ();
		}

		public void ShowHoles () {
			foreach (Puzzle4TileRender puzzleTile in PuzzleTile) {
				puzzleTile.Show ();
			}
		}
		/// <summary>
		/// Finds the tile by its solved coordinate, not by where it is now, and starts its animated
		/// slide to the target cell.
		/// </summary>
		public void Move(Index2<RightCoord> rightPosition,Index2<RealCoord> realPosition) {
			this.PuzzleTile.Get (rightPosition).MoveTo (realPosition);
		}

	}
}
