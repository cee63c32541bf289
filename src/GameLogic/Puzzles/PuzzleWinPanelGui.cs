/*
 * The win window: Show writes the money reward with a leading plus, e.g. 50 as "+50", and makes
 * the window visible. The OK button reports through the listener given to SetListener, with the
 * ButtonClick sound.
 */
using DataBaseLib;
using UnityEngine;

namespace GameLogic
{
    // The reward of the solved puzzle; OK leads back to the level menu.
    public class PuzzleWinPanelGui : WindowPanelGui {
        public interface IListener {
            void OnPuzzleWinOkButtonClick();
        }

        readonly TextGui MoneyText;
        readonly ButtonGui OkButton;

        PuzzleWinPanelGui(GameObject gameObject) : base(gameObject) {
            MoneyText = new TextGui(GetChild("MoneyText"));
            OkButton = new ButtonGui(GetChild("OkButton"));
        }

        public static PuzzleWinPanelGui Find() {
            return new PuzzleWinPanelGui(RenderHelper.Find("PuzzleWinPanelGui"));
        }

        public void SetListener(IListener listener) {
            OkButton.SetClickAction(listener.OnPuzzleWinOkButtonClick, SoundType.ButtonClick);
        }

        public void Show(int money) {
            MoneyText.SetText("+" + money);
            SetVisible(true);
        }
    }
}
