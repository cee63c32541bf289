/*
 * Wraps the scene object named PuzzleCompletedPanelGui. Show loads the level's small background
 * sprite from the asset bundle manager and shows the panel.
 */
using UnityEngine;
using Utils;

namespace GameLogic
{
    // The whole picture, shown when the puzzle is solved.
    public class PuzzleCompletedPanelGui : WindowPanelGui {
        readonly AssetBundleManager AssetBundleManager;
        readonly ImageGui PuzzleImage;

        PuzzleCompletedPanelGui(AssetBundleManager assetBundleManager, GameObject gameObject) : base(gameObject) {
            AssetBundleManager = assetBundleManager;
            PuzzleImage = new ImageGui(GetChild("PuzzleImage"));
        }

        public static PuzzleCompletedPanelGui Find(AssetBundleManager assetBundleManager) {
            return new PuzzleCompletedPanelGui(assetBundleManager, RenderHelper.Find("PuzzleCompletedPanelGui"));
        }

        public void Show(Index1<LevelSet> levelIndex) {
            // The sprite name is puzzle_ followed by Helper.Digit2 of the level index and then
            // _small.
            PuzzleImage.SetSprite(AssetBundleManager.Load<Sprite>(AssetBundleManager.AssetType.PuzzleBackgroundsSmall, string.Format("puzzle_{0}_small", Helper.Digit2(levelIndex.Value))));
            SetVisible(true);
        }
    }
}
