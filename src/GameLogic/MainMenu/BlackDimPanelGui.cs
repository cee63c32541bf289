using UnityEngine;

namespace GameLogic
{
	// darkens the screen behind the dialogue panel
	public class BlackDimPanelGui : WindowPanelGui
	{
		private BlackDimPanelGui(GameObject gameObject)
			: base(gameObject)
		{
		}

		public static BlackDimPanelGui Find()
		{
			// The scene object has to exist under exactly this name.
			return new BlackDimPanelGui(RenderHelper.Find("BlackZtmlPanelGui"));
		}
	}
}
