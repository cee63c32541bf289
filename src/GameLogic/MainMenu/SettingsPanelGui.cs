/*
 * Coordinates the settings window and the language window: showing or hiding the settings always
 * hides the language window, the Language button swaps settings for languages, and choosing a
 * language swaps back before the outer listener is told. The outer listener is passed to the
 * settings window, while this object registers itself as the language window's listener. Per-frame
 * updates and refresh calls are forwarded to both windows.
 */
namespace GameLogic
{
	// the settings window and the language window it opens
	public class SettingsPanelGui : LanguageWindowPanelGui.IListener
	{
		private readonly ILocalizer Localizer;
		private readonly SettingsWindowPanelGui SettingsWindowPanelGui;
		private readonly LanguageWindowPanelGui LanguageWindowPanelGui;
		private IListener Listener;

		private SettingsPanelGui(ILocalizer localizer, SettingsWindowPanelGui settingsWindowPanelGui, LanguageWindowPanelGui languageWindowPanelGui)
		{
			Localizer = localizer;
			SettingsWindowPanelGui = settingsWindowPanelGui;
			LanguageWindowPanelGui = languageWindowPanelGui;
		}

		public static SettingsPanelGui Find(
			SettingsWindowPanelGui.StateType stateType,
			IStateMachineShowTooltipPanel stateMachine,
			ApplicationConfig applicationConfig,
			SettingsManager settingsManager,
			AssetBundleManager assetBundleManager,
			ILocalizer localizer)
		{
			return new SettingsPanelGui(
				localizer,
				new SettingsWindowPanelGui(stateType, settingsManager, RenderHelper.Find("SettingsPanelGui")),
				new LanguageWindowPanelGui(localizer, applicationConfig, settingsManager, assetBundleManager, RenderHelper.Find("LanguageWindowPanelGui")));
		}

		public void SetListener(IListener listener)
		{
			Listener = listener;
			// The Language button goes to OnLanguageButtonClick instead of the outer listener,
			// because only this class can swap the two windows.
			SettingsWindowPanelGui.SetListener(listener, OnLanguageButtonClick);
			// The language choice comes here first so the settings window can be restored before
			// the outer listener reacts.
			LanguageWindowPanelGui.SetListener(this);
		}

		public void SetVisible(bool visible)
		{
			SettingsWindowPanelGui.SetVisible(visible);
			// The language window is hidden whenever the settings window is shown or hidden.
			LanguageWindowPanelGui.SetVisible(false);
		}

		private void OnLanguageButtonClick()
		{
			SettingsWindowPanelGui.SetVisible(false);
			LanguageWindowPanelGui.SetVisible(true);
		}

		/// <summary>
		/// This is an explicit interface implementation, because the outer IListener declares the
		/// same method; the outer listener is called only after the settings window is shown again.
		/// </summary>
		void LanguageWindowPanelGui.IListener.OnSelectLanguage(string languageId)
		{
			SetVisible(true);
			Listener.OnSelectLanguage(languageId);
		}

		public void RefreshSelectedLanguage()
		{
			LanguageWindowPanelGui.RefreshSelectedLanguage();
		}

		public void RefreshSliderPosition()
		{
			SettingsWindowPanelGui.RefreshSliderPosition();
		}

		public void RefreshButtonState(SettingsManager settingsManager, CursorManager cursorManager)
		{
			SettingsWindowPanelGui.RefreshButtonState(settingsManager, cursorManager);
		}

		public void RefreshLocalization()
		{
			SettingsWindowPanelGui.RefreshLocalization(Localizer);
			LanguageWindowPanelGui.RefreshLocalization();
		}

		/// <summary>
		/// Both windows are updated every frame, even while hidden, so a fade that has started can
		/// finish.
		/// </summary>
		public void OnUpdate(float elapse)
		{
			SettingsWindowPanelGui.OnUpdate(elapse);
			LanguageWindowPanelGui.OnUpdate(elapse);
		}

		public interface IListener : LanguageWindowPanelGui.IListener
		{
			void OnSettingsOkButtonClick();
			void OnSettingsSetSoundVolume(float volume);
			void OnSettingsSetMusicVolume(float volume);
			void OnChangeFullscreen(bool fullscreen);
			void OnChangeCustomCursor(bool customCursor);
			void OnChangeDarkTheme(bool darkTheme);
			void OnSettingsDifficultyButtonClick();
			void OnSettingsInstructionButtonClick();
			void OnSettingsMainMenuButtonClick();
			void OnSettingsBackButtonClick();
		}
	}
}
