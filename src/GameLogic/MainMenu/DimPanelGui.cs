using UnityEngine;

namespace GameLogic
{
	// dims the screen behind an open panel
	public class DimPanelGui : WindowPanelGui
	{
		private DimPanelGui(GameObject gameObject)
			: base(gameObject)
		{
		}

		public static DimPanelGui Find()
		{
			// Looked up by this exact name, with a new wrapper on every Find call.
			return new DimPanelGui(RenderHelper.Find("ZtmlPanelGui"));
		}
	}
}
