/*
 * Wraps the object that RenderHelper.Find returns for PuzzleTopLeftPanelGui; SetListener makes its
 * help button play the ButtonClick sound and call OnPuzzleHelpButtonClick.
 */
using DataBaseLib;
using UnityEngine;

namespace GameLogic
{
    public class PuzzleTopLeftPanelGui : GameObjectGui {
        public interface IListener {
            void OnPuzzleHelpButtonClick();
        }

        readonly ButtonGui HelpButton;

        PuzzleTopLeftPanelGui(GameObject gameObject) : base(gameObject) {
            HelpButton = new ButtonGui(GetChild("HelpButton"));
        }

        public static PuzzleTopLeftPanelGui Find() {
            return new PuzzleTopLeftPanelGui(RenderHelper.Find("PuzzleTopLeftPanelGui"));
        }

        public void SetListener(IListener listener) {
            HelpButton.SetClickAction(listener.OnPuzzleHelpButtonClick, SoundType.ButtonClick);
        }
    }
}
