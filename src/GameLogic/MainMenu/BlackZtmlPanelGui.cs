using UnityEngine;

namespace GameLogic
{
	// darkens the screen behind the dialogue panel
	public class BlackZtmlPanelGui : WindowPanelGui
	{
		private BlackZtmlPanelGui(GameObject gameObject)
			: base(gameObject)
		{
		}

		public static BlackZtmlPanelGui Find()
		{
			return new BlackZtmlPanelGui(RenderHelper.Find("BlackZtmlPanelGui"));
		}
	}
}
