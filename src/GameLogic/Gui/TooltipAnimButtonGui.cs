/*
 * An animated button that asks the state machine for a tooltip once the pointer has stayed over it
 * for TooltipDelay seconds, and hides the tooltip when the pointer leaves.
 */
using DataBaseLib;
using UnityEngine;

namespace GameLogic
{
	public class TooltipAnimButtonGui : AnimButtonGui
	{
		private const float TooltipDelay = 0.5f;

		private readonly IStateMachineShowTooltipPanel StateMachine;
		private readonly LocalizedTextType Tooltip;
		private string TooltipText;
		private float OverTime;
		private bool TooltipShown;

		public TooltipAnimButtonGui(LocalizedTextType tooltip, IStateMachineShowTooltipPanel stateMachine, GameObject gameObject)
			: base(gameObject)
		{
			Tooltip = tooltip;
			StateMachine = stateMachine;
		}

		public void SetTooltipText(string text)
		{
			TooltipText = text;
		}

		public override void OnUpdate(float elapse)
		{
			base.OnUpdate(elapse);
			if (Over)
			{
				OverTime += elapse;
				// TooltipShown limits the show request to one per hover.
				if (!TooltipShown && OverTime >= TooltipDelay)
				{
					TooltipShown = true;
					// A text set through SetTooltipText takes priority over the localized Tooltip
					// text.
					StateMachine.ShowTooltipPanel(TooltipText ?? StateMachine.GetLocalizedText(Tooltip), GetWorldPosition());
				}
			}
			else
			{
				// Leaving resets the timer, so each new hover waits the full half second again.
				OverTime = 0f;
				if (TooltipShown)
				{
					TooltipShown = false;
					StateMachine.HideTooltipPanel();
				}
			}
		}
	}
}
