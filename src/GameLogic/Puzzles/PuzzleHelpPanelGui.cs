/*
 * The help window that shows the puzzle's description and reports its OK button to a listener.
 * Find builds it from RenderHelper.Find with the name PuzzleHelpPanelGui, and the button's click
 * is wired only through SetListener.
 */
using DataBaseLib;
using UnityEngine;

namespace GameLogic
{
    // The rules of the puzzle.
    public class PuzzleHelpPanelGui : WindowPanelGui {
        public interface IListener {
            void OnPuzzleHelpOkButtonClick();
        }

        readonly TextGui DescriptionText;
        readonly ButtonGui OkButton;

        PuzzleHelpPanelGui(GameObject gameObject) : base(gameObject) {
            DescriptionText = new TextGui(GetChild("DescriptionText"));
            OkButton = new ButtonGui(GetChild("OkButton"));
        }

        public static PuzzleHelpPanelGui Find() {
            return new PuzzleHelpPanelGui(RenderHelper.Find("PuzzleHelpPanelGui"));
        }

        public void SetListener(IListener listener) {
            // A click plays the Select2 sound and calls the listener's handler.
            OkButton.SetClickAction(listener.OnPuzzleHelpOkButtonClick, SoundType.Select2);
        }

        public void SetDescription(string description) {
            DescriptionText.SetText(description);
        }
    }
}
