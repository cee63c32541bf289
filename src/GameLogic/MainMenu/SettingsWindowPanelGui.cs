/*
 * The settings window holds buttons, two volume sliders and three toggles, and SetListener
 * connects each control to one listener method, except Language, which calls an action supplied by
 * the owner. The state type chooses the closing buttons: OK alone in the main menu, or Main menu
 * and Back in the game. The Refresh methods copy current values into the sliders and toggles
 * without firing their change actions, so filling the window does not call the listener.
 */
using System;
using DataBaseLib;
using UnityEngine;

namespace GameLogic
{
	// the settings window: volumes, fullscreen, cursor, dark theme, difficulty, instructions, language and its closing buttons
	public class SettingsWindowPanelGui : WindowPanelGui
	{
		private readonly SettingsManager SettingsManager;

		private readonly TextGui Caption;
		private readonly ButtonGui OkButton;
		private readonly ButtonGui MainMenuButton;
		private readonly ButtonGui BackButton;
		private readonly ButtonGui DifficultyButton;
		private readonly ButtonGui InstructionButton;
		private readonly ButtonGui LanguageButton;
		private readonly SliderGui SoundSlider;
		private readonly SliderGui MusicSlider;
		private readonly ToggleGui FullscreenToggle;
		private readonly ToggleGui CustomCursorToggle;
		private readonly ToggleGui DarkThemeToggle;

		// OkButton: the main menu's window; BackButton: the game's window, with Main menu and Back
		public enum StateType
		{
			OkButton,
			BackButton,
		}

		public SettingsWindowPanelGui(StateType stateType, SettingsManager settingsManager, GameObject gameObject)
			: base(gameObject)
		{
			SettingsManager = settingsManager;
			Caption = new TextGui(GetChild("Caption"));
			OkButton = new ButtonGui(GetChild("OkButton"));
			MainMenuButton = new ButtonGui(GetChild("MainMenuButton"));
			BackButton = new ButtonGui(GetChild("BackButton"));
			DifficultyButton = new ButtonGui(GetChild("DifficultyButton"));
			InstructionButton = new ButtonGui(GetChild("InstructionButton"));
			LanguageButton = new ButtonGui(GetChild("LanguageButton"));
			SoundSlider = new SliderGui(GetChild("SoundSlider"));
			MusicSlider = new SliderGui(GetChild("MusicSlider"));
			FullscreenToggle = new ToggleGui(GetChild("FullscreenToggle"));
			CustomCursorToggle = new ToggleGui(GetChild("CustomCursorToggle"));
			DarkThemeToggle = new ToggleGui(GetChild("DarkThemeToggle"));

			// Only one layout is active: StateType.OkButton shows OK, and StateType.BackButton
			// shows Main menu and Back.
			OkButton.SetActive(stateType == StateType.OkButton);
			MainMenuButton.SetActive(stateType == StateType.BackButton);
			BackButton.SetActive(stateType == StateType.BackButton);
		}

		public void SetListener(SettingsPanelGui.IListener listener, Action onLanguageButtonClick)
		{
			OkButton.SetClickAction(listener.OnSettingsOkButtonClick, SoundType.Select2);
			MainMenuButton.SetClickAction(listener.OnSettingsMainMenuButtonClick, SoundType.Select2);
			BackButton.SetClickAction(listener.OnSettingsBackButtonClick, SoundType.Select2);
			DifficultyButton.SetClickAction(listener.OnSettingsDifficultyButtonClick, SoundType.Select2);
			InstructionButton.SetClickAction(listener.OnSettingsInstructionButtonClick, SoundType.Select2);
			LanguageButton.SetClickAction(onLanguageButtonClick, SoundType.Select2);
			SoundSlider.SetChangeAction(listener.OnSettingsSetSoundVolume);
			MusicSlider.SetChangeAction(listener.OnSettingsSetMusicVolume);
			FullscreenToggle.SetChangeAction(listener.OnChangeFullscreen);
			CustomCursorToggle.SetChangeAction(listener.OnChangeCustomCursor);
			DarkThemeToggle.SetChangeAction(listener.OnChangeDarkTheme);
		}

		public void RefreshLocalization(ILocalizer localizer)
		{
			Caption.SetText(localizer.GetLocalizedText(LocalizedTextType.SettingsButton));
			// The OK label uses NotificationCommon01, the same text as the OK button in the
			// profile list.
			OkButton.SetText(localizer.GetLocalizedText(LocalizedTextType.NotificationCommon01));
		}

		public void RefreshSliderPosition()
		{
			// Volumes are read from the SettingsManager stored at construction.
			SoundSlider.SetValue(SettingsManager.SoundVolume.Value);
			MusicSlider.SetValue(SettingsManager.MusicVolume.Value);
		}

		public void RefreshButtonState(SettingsManager settingsManager, CursorManager cursorManager)
		{
			// Fullscreen is read from Unity's Screen rather than from saved settings, so the
			// toggle shows the actual window mode.
			FullscreenToggle.SetValue(Screen.fullScreen);
			// The other two toggles use the managers passed to this call.
			CustomCursorToggle.SetValue(cursorManager.UseCustomCursor);
			DarkThemeToggle.SetValue(settingsManager.DarkTheme.Value);
		}
	}
}
