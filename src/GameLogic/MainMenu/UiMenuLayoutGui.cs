/*
 * The main menu's corner panel, with a More games button and an expert-mode toggle that are both
 * reported to the listener. Each frame it also sets the toggle from the current profile's gameplay
 * mode without firing the change action, so the toggle follows mode changes made elsewhere.
 */
using DataBaseLib;
using UnityEngine;

namespace GameLogic
{
	// the main menu's corner controls: More games and the expert mode switch
	public class UiMenuLayoutGui : WindowPanelGui
	{
		private readonly ProfileManager ProfileManager;
		private readonly ButtonGui MoreGamesButton;
		private readonly ToggleGui ExpertModeToggle;

		private UiMenuLayoutGui(ProfileManager profileManager, GameObject gameObject)
			: base(gameObject)
		{
			ProfileManager = profileManager;
			MoreGamesButton = new ButtonGui(GetChild("MoreGamesButton"));
			ExpertModeToggle = new ToggleGui(GetChild("ExpertModeToggle"));
		}

		public static UiMenuLayoutGui Find(StateMachineData stateMachineData)
		{
			return new UiMenuLayoutGui(stateMachineData.ProfileManager, RenderHelper.Find("UiMenuLayoutGui"));
		}

		public void SetListener(IListener listener)
		{
			MoreGamesButton.SetClickAction(listener.OnMoreGamesClick, SoundType.Select2);
			ExpertModeToggle.SetChangeAction(listener.OnChangeExpertMode);
		}

		public void RefreshLocalization()
		{
			// its buttons are pictures: no text to translate
		}

		/// <summary>
		/// The base update runs first so the panel's fade advances before the toggle is
		/// synchronised.
		/// </summary>
		public override void OnUpdate(float elapse)
		{
			base.OnUpdate(elapse);
			// Skipped unless CurrentProfileRecord.IsDef() holds; in that case the toggle keeps its
			// last value.
			if (ProfileManager.CurrentProfileRecord.IsDef())
			{
				ExpertModeToggle.SetValue(ProfileManager.CurrentProfile.GameplayMode == GameplayMode.Expert);
			}
		}

		public interface IListener
		{
			void OnMoreGamesClick();
			void OnChangeExpertMode(bool expertMode);
		}
	}
}
