/*
 * Puzzle 5 tiles take puzzle 6's render unchanged, passing every constructor argument through.
 */
using UnityEngine;
using Utils;

namespace GameLogic
{
    // The same clipped, sliding tile as puzzle 6.
    public class Puzzle5TileRender : Puzzle6TileRender {
        public Puzzle5TileRender(RealCoord setInfoRealCoord, Index2<RealCoord> realCoord, GameObject puzzleGameObject, Index2<RightCoord> rightCoord, Index1<LevelSet> levelIndex, AssetBundleManager assetBundleManager)
            : base(setInfoRealCoord, realCoord, puzzleGameObject, rightCoord, levelIndex, assetBundleManager) {
        }
    }
}
