/*
 * Set resets a button to new text, unselected and Normal, while SetState switches the Correct and
 * Incorrect children so that at most one of them shows.
 */
using UnityEngine;

namespace GameLogic
{
	// One answer button of the question panel.
	public class AnswerGui : ButtonGui
	{
		public enum StateType
		{
			Normal,
			Correct,
			Incorrect
		}

		public AnswerGui(GameObject gameObject)
			: base(gameObject)
		{
		}

		public void Set(string text)
		{
			SetText(text);
			SetSelected(false);
			SetState(StateType.Normal);
		}

		public void SetSelected(bool selected)
		{
			GetChild("Selection").SetActive(selected);
		}

		public void SetState(StateType stateType)
		{
			// Normal hides both children.
			GetChild("Correct").SetActive(stateType == StateType.Correct);
			GetChild("Incorrect").SetActive(stateType == StateType.Incorrect);
		}
	}
}
