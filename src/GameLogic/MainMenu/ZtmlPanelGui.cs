using UnityEngine;

namespace GameLogic
{
	// dims the screen behind an open panel
	public class ZtmlPanelGui : WindowPanelGui
	{
		private ZtmlPanelGui(GameObject gameObject)
			: base(gameObject)
		{
		}

		public static ZtmlPanelGui Find()
		{
			return new ZtmlPanelGui(RenderHelper.Find("ZtmlPanelGui"));
		}
	}
}
