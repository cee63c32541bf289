/*
 * Draws one tile of the sliding puzzle at its current cell. MoveTo animates the tile to a new
 * cell, and SetPosition places it at a cell plus an offset. Each frame, OnUpdate advances the
 * animation and clips the tile's unit square to the board, so a tile sliding past an edge shrinks
 * instead of drawing outside.
 */
using UnityEngine;
using Array = System.Array;
using Utils;

namespace GameLogic
{
    public class Puzzle6TileRender : PuzzleTileRender {
        public RealCoord SetInfoRealCoord;

        public Index2<RealCoord> RealCoord;

        private readonly MoveableVector3 Position = new MoveableVector3();

        float MoveZ;


        public Puzzle6TileRender(RealCoord setInfoRealCoord, Index2<RealCoord> realCoord, GameObject puzzleGameObject, Index2<RightCoord> rightCoord, Index1<LevelSet> levelIndex, AssetBundleManager assetBundleManager)
            : base(puzzleGameObject, rightCoord, levelIndex, PrefabType.Simple, MaterialType.Unlit, assetBundleManager) {
            SetInfoRealCoord = setInfoRealCoord;
            RealCoord = realCoord;
            Position.Set(PuzzleHelper.GetPositionLocal(realCoord , 0.5f));
        }

        public void MoveTo(Index2<RealCoord> realCoord) {
            RealCoord = realCoord;
            var deltaPosition = PuzzleHelper.GetPositionLocal(realCoord, 0.5f);
            Position.MoveWithConstTime(deltaPosition, 3f, Helper.Slow, false);
        }

        public void SetPosition(Index2<RealCoord> realCoord, Vector3 positionDelta) {
            Position.Set(PuzzleHelper.GetPositionLocal(realCoord, 0.5f) + positionDelta);
            Visible = true;
        }


        /// <summary>
        /// The board spans x from -0.5 to ColumnCount-0.5 and y from 0.5 down to -RowCount+0.5,
        /// with rows growing downward. Example: a tile centred at x -0.3 gives x1 -0.8, which is
        /// clipped to -0.5, and x2 0.2. That yields width 0.7 and centre -0.15.
        /// </summary>
        public void OnUpdate(float elapse) {
            Position.OnUpdate(elapse);

            var currentPosition = Position.Current;

            float x1 = currentPosition.x - 0.5f;
            float x2 = currentPosition.x + 0.5f;

            float y1 = currentPosition.y + 0.5f;
            float y2 = currentPosition.y - 0.5f;

            Helper.LimitDown(ref x1, -0.5f);
            Helper.LimitUp(ref x2, SetInfoRealCoord.ColumnCount - 1 + 0.5f);
            Helper.LimitUp(ref y1, 0.5f);
            Helper.LimitDown(ref y2, - SetInfoRealCoord.RowCount + 1 - 0.5f);

            var xCenter = (x1 + x2) / 2;
            var yCenter = (y1 + y2) / 2;

            var xScale = x2 - x1;
            var yScale = y1 - y2;

            SetCurrentScale(new Vector3(xScale, yScale, 1));
            SetCurrentPosition(new Vector3(xCenter, yCenter, currentPosition.z));

            // The tile is hidden when it is clipped to almost nothing or after Hide; SetPosition
            // makes it visible again.
            GameObject.SetActive(xScale > 0.01f && yScale > 0.01f && Visible);
        }

        bool Visible = true;
        public void Hide() {
            Visible = false;
            GameObject.SetActive(false);
        }
    }
}
