/*
 * Renders one sliding tile that fades in and out and glides between cells. Position and visibility
 * are animated values advanced in OnUpdate, which copies the position to the tile each frame. The
 * material colour is rewritten only when visibility changes, and the object is deactivated once
 * visibility reaches zero.
 */
using Utils;
using DataBaseLib;
using UnityEngine;
namespace GameLogic {
	public class Puzzle4TileRender:PuzzleTileRender {
		readonly Index2<RealCoord> RealPosition;
		readonly bool IsHole;
		readonly MoveableBool Visible=new MoveableBool (false);
		readonly Material Material;
		VersionFloat01 VisibleVersion=new VersionFloat01();
		readonly MoveableVector3 Position=new MoveableVector3();
		public Puzzle4TileRender (Index2<RealCoord> realPosition,bool isHole,GameObject puzzleGameObject,Index2<RightCoord> rightCoord,Index1<LevelSet> levelIndex,AssetBundleManager assetBundleManager):base (puzzleGameObject,rightCoord,levelIndex,PuzzleTileRender.PrefabType.Simple,PuzzleTileRender.MaterialType.Alpha,assetBundleManager) {
			this.RealPosition=realPosition;
			this.IsHole=isHole;
			// A hole tile is placed at its solved cell and starts fully hidden, so Show later
			// fades it in where it belongs; other tiles start visible at their current cell.
			if (this.IsHole) {
				Vector3 position=PuzzleHelper.GetPositionLocal (rightCoord,0.5f);
				this.Position.Set (position);
				this.SetCurrentPosition (position);
				this.Visible.Set (false,true);
			} else {
				Vector3 position=PuzzleHelper.GetPositionLocal (realPosition,0.5f);
				this.Position.Set (position);
				this.SetCurrentPosition (position);
				this.Visible.Set (true,true);
			}
			this.Visible.SetSpeed (2);
			this.Material=this.GameObject.GetComponent<Renderer> ().material;
		}
		public void OnUpdate (float elapse) {
			this.Visible.OnUpdate (elapse);
			this.Position.OnUpdate (elapse);
			this.SetCurrentPosition (this.Position.Current);
			VisibleVersion.Set (Visible.ValueFloat);
			if (VisibleVersion.Changed) {
				this.Material.SetColor ("_Color",RenderHelper.WhiteColor (Visible.ValueFloat));
			}
			if (Visible.IsZeroVersion.Changed) {
				this.GameObject.SetActive (Visible.NoZero ());
			}
		}
		public void MoveTo (Index2<RealCoord> realPosition) {
			Vector3 position=PuzzleHelper.GetPositionLocal (realPosition,0.5f);
            Position.MoveWithConstTime(position, 3f, Helper.Slow, false);
		}
		public void Show () {
			this.Visible.Set (true);
		}
	}
}
