/*
 * Wraps a UI Text component so callers can set its text and colour and read its preferred width,
 * and on construction gives the FontControllerMono a size.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameLogic
{
	public class TextGui : GameObjectGui
	{
		private readonly Text Text;

		public TextGui(GameObject gameObject)
			: base(gameObject)
		{
			Text = gameObject.GetComponent<Text>();
			// the game's texts carry a FontControllerMono: it sets their font on Start
			var fontController = gameObject.GetComponent<FontControllerMono>();
			// A size of 0 counts as unset, so the Text's own font size is copied in.
			if (fontController.Size == 0)
				fontController.Size = Text.fontSize;
		}

		public float Width
		{
			get { return Text.preferredWidth; }
		}

		public void SetText(string text)
		{
			Text.text = text;
		}

		public void SetColor(Color color)
		{
			Text.color = color;
		}
	}
}
