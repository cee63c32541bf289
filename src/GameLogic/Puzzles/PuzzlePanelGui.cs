/*
 * Wraps the object that RenderHelper.Find returns for PuzzlePanelGui: Show writes the sublevel's
 * total number, as GameplayHelper formats it, and activates the object, and Hide deactivates it.
 */
using UnityEngine;

namespace GameLogic
{
    // The puzzle screen's frame with the sublevel number.
    public class PuzzlePanelGui : GameObjectGui {
        readonly TextGui PuzzleNumberText;

        PuzzlePanelGui(GameObject gameObject) : base(gameObject) {
            PuzzleNumberText = new TextGui(GetChild("PuzzleNumberText"));
        }

        public static PuzzlePanelGui Find() {
            return new PuzzlePanelGui(RenderHelper.Find("PuzzlePanelGui"));
        }

        public void Show(LevelNumber levelNumber) {
            PuzzleNumberText.SetText(GameplayHelper.GetSublevelTotalNumber(levelNumber));
            SetActive(true);
        }

        public void Hide() {
            SetActive(false);
        }
    }
}
