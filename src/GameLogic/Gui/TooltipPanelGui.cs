/*
 * Finds the tooltip panel in the scene and keeps it across scene loads; Show sets the text, moves
 * the panel to the given position and fades it in, and Hide fades it out.
 */
using UnityEngine;

namespace GameLogic
{
	// the tooltip shown by IStateMachineShowTooltipPanel over a hovered button
	public class TooltipPanelGui : WindowPanelGui
	{
		private readonly TextGui Text;

		private TooltipPanelGui(GameObject gameObject)
			: base(gameObject)
		{
			Text = new TextGui(GetChild("Text"));
			// Replaces the speed of 3 set by the base constructor, so the tooltip fades twice as
			// fast as other windows.
			VisibleValue.SetSpeed(6f);
			UnityEngine.Object.DontDestroyOnLoad(gameObject);
		}

		public static TooltipPanelGui Find()
		{
			return new TooltipPanelGui(RenderHelper.Find("TooltipPanelGui"));
		}

		public void Show(string text, Vector3 position)
		{
			Text.SetText(text);
			GameObject.transform.position = position;
			SetVisible(true);
		}

		public void Hide()
		{
			SetVisible(false);
		}
	}
}
