/*
 * Wraps the object that RenderHelper.Find returns for PuzzleTopRightPanelGui; SetListener makes
 * its close button play the ButtonClick sound and call the listener's OnPuzzleCloseButtonClick.
 */
using DataBaseLib;
using UnityEngine;

namespace GameLogic
{
    public class PuzzleTopRightPanelGui : GameObjectGui {
        public interface IListener {
            void OnPuzzleCloseButtonClick();
        }

        readonly ButtonGui CloseButton;

        PuzzleTopRightPanelGui(GameObject gameObject) : base(gameObject) {
            CloseButton = new ButtonGui(GetChild("CloseButton"));
        }

        public static PuzzleTopRightPanelGui Find() {
            return new PuzzleTopRightPanelGui(RenderHelper.Find("PuzzleTopRightPanelGui"));
        }

        public void SetListener(IListener listener) {
            CloseButton.SetClickAction(listener.OnPuzzleCloseButtonClick, SoundType.ButtonClick);
        }
    }
}
