/*
 * A puzzle 7 tile that eases its local position towards its real cell. The tile is placed at once
 * on construction. MoveTo can first lift it to a nearer layer so that it crosses over another
 * tile. OnUpdate has to run every frame to apply the moving position.
 */
using UnityEngine;
using Utils;

namespace GameLogic
{
    public class Puzzle7TileRender : PuzzleTileRender {
        const float TileZ = 0.5f;
        // The dragged piece passes in front of the one it swaps with.
        const float FrontZ = 0.25f;

        public Index2<RealCoord> RealCoord;

        readonly MoveableVector3 Position = new MoveableVector3();

        public Puzzle7TileRender(RealCoord setInfoRealCoord, Index2<RealCoord> realCoord, GameObject puzzleGameObject, Index2<RightCoord> rightCoord, Index1<LevelSet> levelIndex, AssetBundleManager assetBundleManager)
            : base(puzzleGameObject, rightCoord, levelIndex, PrefabType.Simple, MaterialType.Unlit, assetBundleManager) {
            RealCoord = realCoord;
            // The tile sits at its cell at once, with no animation.
            Position.Set(PuzzleHelper.GetPositionLocal(realCoord, TileZ));
            SetCurrentPosition(Position.Current);
        }

        public void MoveTo(Index2<RealCoord> realCoord, bool front) {
            RealCoord = realCoord;
            // Only z is changed here: the tile jumps to FrontZ and then eases back to TileZ along
            // with its x and y.
            if (front) {
                Vector3 position = Position.Current;
                position.z = FrontZ;
                Position.Set(position);
            }
            Position.MoveWithConstTime(PuzzleHelper.GetPositionLocal(realCoord, TileZ), 3f, Helper.Slow, false);
        }

        public void OnUpdate(float elapse) {
            Position.OnUpdate(elapse);
            SetCurrentPosition(Position.Current);
        }
    }
}
