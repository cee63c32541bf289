/*
 * Adds showing a tooltip text at a position, and hiding it, to localization.
 */
using UnityEngine;

namespace GameLogic
{
	public interface IStateMachineShowTooltipPanel : ILocalizer
	{
		void ShowTooltipPanel(string text, Vector3 position);
		void HideTooltipPanel();
	}
}
