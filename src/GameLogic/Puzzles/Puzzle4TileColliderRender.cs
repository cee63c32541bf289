/*
 * Creates one stationary object per real grid cell from the collider prefab. Each object is
 * parented to the puzzle object at unit scale and placed at its cell's local position at depth
 * argument 0. Position, rotation and scale are set once in the constructor, and the grid manager
 * hands these objects, not the moving tile renders, to the base class.
 */
using System;
using DataBaseLib;
using Utils;
using UnityEngine;
namespace GameLogic {
	public class Puzzle4TileColliderRender: IPuzzleTileRender{
		public readonly Index2<RealCoord> RealPosition;
		public Puzzle4TileColliderRender (Index2<RealCoord> realPosition,GameObject puzzleGameObject) {
			this.RealPosition=realPosition;
			this.GameObject=RenderHelper.CreateGameObject ("Puzzle/PuzzleTileColliderPref");
			this.GameObject.transform.SetParent (puzzleGameObject.transform);
			this.GameObject.transform.localScale=RenderHelper.FloatToScale (1f);
			this.CurrentScale=RenderHelper.FloatToScale (1f);
			this.GameObject.name=String.Format ("TileCollider_{0}_{1}",RealPosition.Value1,RealPosition.Value2);
			this.CurrentPosition=PuzzleHelper.GetPositionLocal (realPosition,0f);
			this.GameObject.transform.localPosition=CurrentPosition;
			this.CurrentRotation=Quaternion.identity;
		}
		public GameObject GameObject {
			get;
			private set;
		}
		public Vector3 CurrentPosition {
			get;
			private set;
		}
		public Quaternion CurrentRotation {
			get;
			private set;
		}
		public Vector3 CurrentScale {
			get;
			private set;
		}
	}
}
