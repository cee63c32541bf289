/*
 * Component that, on Start, sets its object's Text font from FontType and its font size from Size;
 * a FontType with no mapped font throws ImpossibleCaseException.
 */
using UnityEngine;
using UnityEngine.UI;
using Utils;

namespace GameLogic
{
	public class FontControllerMono : MonoBehaviour
	{
		public FontType FontType;

		public int Size;
		
		private void Start()
		{
			// Start runs once, so changing FontType or Size later does not restyle the text.
			var text = RenderHelper.GetComponentReliable<Text>(gameObject);
			text.font = LoadFont();
			text.fontSize = Size;
		}

		private Font LoadFont()
		{
			switch (FontType)
			{
				case FontType.TextSmall:
					return RenderHelper.LoadFont("Font/Lato-BlackItalic-small");
				
				case FontType.TextMedium:
					return RenderHelper.LoadFont("Font/Lato-BlackItalic-medium");
				
				case FontType.Number:
					return RenderHelper.LoadFont("Font/Lato-Black-numbers");
				
				default:
					throw new ImpossibleCaseException();
			}
		}
	}
}
