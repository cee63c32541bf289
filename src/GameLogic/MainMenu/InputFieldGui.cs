/*
 * Wraps a UI InputField so callers can read and set its text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameLogic
{
	public class InputFieldGui : GameObjectGui
	{
		private readonly InputField InputField;

		public InputFieldGui(GameObject gameObject)
			: base(gameObject)
		{
			InputField = gameObject.GetComponent<InputField>();
		}

		public string Text
		{
			get { return InputField.text; }
		}

		public void SetText(string text)
		{
			// The new value replaces whatever the player has typed.
			InputField.text = text;
		}
	}
}
