/*
 * Wraps the scene object named LoseResultPanelGui, which has a localized caption and an OK button.
 * The click goes to the listener passed to SetListener.
 */
using DataBaseLib;
using UnityEngine;

namespace GameLogic
{
	// Shown when the lives are gone and no question is left; OK restarts the mosaic.
	public class LoseResultPanelGui : WindowPanelGui
	{
		public interface IListener
		{
			void OnLoseResultOkButtonClick();
		}

		private readonly ILocalizer Localizer;
		private readonly TextGui Caption;
		private readonly ButtonGui OkButton;

		/// <summary>
		/// The constructor is private, so instances come only from Find, which looks up the scene
		/// object.
		/// </summary>
		private LoseResultPanelGui(ILocalizer localizer, GameObject gameObject)
			: base(gameObject)
		{
			Localizer = localizer;
			Caption = new TextGui(GetChild("Caption"));
			OkButton = new ButtonGui(GetChild("OkButton"));
			RefreshLocalization();
		}

		public static LoseResultPanelGui Find(ILocalizer localizer)
		{
			return new LoseResultPanelGui(localizer, RenderHelper.Find("LoseResultPanelGui"));
		}

		public void SetListener(IListener listener)
		{
			// Calling this again replaces the button's click action.
			OkButton.SetClickAction(listener.OnLoseResultOkButtonClick);
		}

		public void RefreshLocalization()
		{
			Caption.SetText(Localizer.GetLocalizedText(LocalizedTextType.LoseResultCaption));
		}
	}
}
