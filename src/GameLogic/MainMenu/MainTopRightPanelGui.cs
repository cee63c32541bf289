/*
 * The main menu's top-right panel, which holds one animated close button. A click calls the
 * listener's OnCloseButtonClick, Show also starts the button's show animation, and OnUpdate has to
 * be called every frame to drive the button.
 */
using DataBaseLib;
using UnityEngine;

namespace GameLogic
{
	// the close (quit) button at the top right of the main menu
	public class MainTopRightPanelGui : AnimGameObjectGui
	{
		private readonly AnimButtonGui CloseButton;

		private MainTopRightPanelGui(GameObject gameObject)
			: base(gameObject)
		{
			CloseButton = new AnimButtonGui(GetChild("CloseButton"));
		}

		public static MainTopRightPanelGui Find(IStateMachineShowTooltipPanel stateMachine)
		{
			return new MainTopRightPanelGui(RenderHelper.Find("MainTopRightPanelGui"));
		}

		public void SetListener(IListener listener)
		{
			CloseButton.SetClickAction(listener.OnCloseButtonClick, SoundType.ToggleButton);
		}

		public override void Show()
		{
			base.Show();
			CloseButton.ShowAnimation();
		}

		public void OnUpdate(float elapse)
		{
			CloseButton.OnUpdate(elapse);
		}

		public interface IListener
		{
			void OnCloseButtonClick();
		}
	}
}
