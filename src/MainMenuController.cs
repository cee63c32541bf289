/*
 * Runs the main menu screen by taking button callbacks from the main, top-right, help, settings,
 * profile, difficulty, layout and more-games panels and showing or hiding those panels in
 * response. Opening an overlay hides the main screen and shows the dim panel, and closing it
 * restores the main screen. OpenHelpFromSettings and OpenDifficultyFromSettings let a panel opened
 * from settings return there instead. Profile changes go through ProfileManager and
 * SettingsManager, and RefreshProfile then pushes the result into the profile list, greeting and
 * store attention icon. OnUpdate forwards frame time to each panel held here.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using DataBaseLib;
using UnityEngine;
using Utils;

namespace GameLogic {
    public class MainMenuController:
        MainPanelGui.IListener,
        MainTopRightPanelGui.IListener,
        HelpPanelGui.IListener,
        SettingsPanelGui.IListener,
        ProfilePanelGui.IListener,
        DifficultyPanelGui.IListener,
        UiMenuLayoutGui.IListener,
        UiMoreGamesGui.IListener
        {
        private readonly SceneHierarchy SceneHierarchy;

        private readonly GreetingPanel GreetingPanel;

        private readonly MainPanelGui MainPanelGui;

        private readonly MainTopRightPanelGui MainTopRightPanelGui;

        private readonly DimPanelGui DimPanelGui;

        private readonly HelpPanelGui HelpPanelGui;

        private readonly SettingsPanelGui SettingsPanelGui;

        private readonly DifficultyPanelGui DifficultyPanelGui;

        private readonly ProfilePanelGui ProfilePanelGui;

        private readonly StateMachineData StateMachineData;

        private readonly IStateMachine StateMachine;

        private readonly LogoPersPanelGui LogoPersPanelGui;

        private readonly UiMenuLayoutGui UiMenuLayoutGui;

        private readonly UiMoreGamesGui UiMoreGamesGui;

        /// <summary>
        /// Set to true when the difficulty panel is opened from settings and to false when it is
        /// opened from the play button. OnDifficultyWindowClose reads it to choose between
        /// reopening settings and going to the level menu.
        /// </summary>
        private bool OpenDifficultyFromSettings;

        /// <summary>
        /// Set to true when help is opened from the settings panel and to false when it is opened
        /// from the main panel. OnHelpOkButtonClick reads it to decide where closing help leads.
        /// </summary>
        private bool OpenHelpFromSettings;

        /// <summary>
        /// Records which overlay was last opened. Only the transitions in this class assign it.
        /// </summary>
        private StateType State;

        /// <summary>
        /// Holds whether OnEnter was told to show the close button. Every path back to the main
        /// screen shows MainTopRightPanelGui only when this is true, so a state entered without the
        /// close button keeps it hidden after dialogs close.
        /// </summary>
        private bool NeedClosePanel;

        private enum StateType {
            Main,
            Profile,
            Help,
            Settings
        }

        /// <summary>
        /// Static, so it is shared by all instances. The logo plays its full Show animation on the
        /// first ShowLogo call and uses ShowInstantly on every later call.
        /// </summary>
        private static bool _firstTimeShow = true;

        public MainMenuController(
            MainPanelGui mainPanelGui,
            GreetingPanel greetingPanel,
            MainTopRightPanelGui mainTopRightPanelGui,
            DimPanelGui dimPanelGui,
            HelpPanelGui helpPanelGui,
            SettingsPanelGui settingsPanelGui,
            DifficultyPanelGui difficultyPanelGui,
            ProfilePanelGui profilePanelGui,
            UiMenuLayoutGui uiMenuLayoutGui,
            UiMoreGamesGui uiMoreGamesGui,
            StateMachineData stateMachineData,
            IStateMachine stateMachine
            ) {
            // LogoPersPanelGui is not passed in but is looked up through the asset bundle manager
            // further down. RefreshProfile runs at the end so the profile list and greeting are
            // filled before the first OnEnter.
            GreetingPanel = greetingPanel;
            DimPanelGui = dimPanelGui;
            MainPanelGui = mainPanelGui;
            MainTopRightPanelGui = mainTopRightPanelGui;
            HelpPanelGui = helpPanelGui;
            SettingsPanelGui = settingsPanelGui;
            DifficultyPanelGui = difficultyPanelGui;
            ProfilePanelGui = profilePanelGui;
            UiMenuLayoutGui = uiMenuLayoutGui;
            UiMoreGamesGui = uiMoreGamesGui;
            StateMachineData = stateMachineData;
            StateMachine = stateMachine;
            LogoPersPanelGui = LogoPersPanelGui.Find(stateMachineData.AssetBundleManager);
            SettingsPanelGui.RefreshSelectedLanguage();
            SettingsPanelGui.RefreshSliderPosition();
            SceneHierarchy = new SceneHierarchy();
            UiMoreGamesGui.Init();
            RefreshProfile();
        }

        /// <summary>
        /// Takes one of two paths. With no current profile, the main screen is skipped and profile
        /// creation opens. OnProfileCreateButtonClick calls OnEnter again once a profile exists.
        /// </summary>
        public void OnEnter(AnimationTriggerType closeButtonAnimation, AnimationTriggerType leftArrowButtonAnimation, AnimationTriggerType rightArrowButtonAnimation) {
            // Show or ShowInstantly gives true and Hide gives false. This value is reused later by
            // every return to the main screen.
            NeedClosePanel = closeButtonAnimation == AnimationTriggerType.Show || closeButtonAnimation == AnimationTriggerType.ShowInstantly;
            if (StateMachineData.ProfileManager.CurrentProfileRecord.IsUndef()) {
                UiMenuLayoutGui.SetVisible(false, true);
                ProfilePanelGui.CreateNewProfile();
                State = StateType.Profile;
            } else {
                RefreshSettingsButtonState();
                MainTopRightPanelGui.Play(closeButtonAnimation);
                MainPanelGui.Show();
                GreetingPanel.SetVisible(true);
                UiMenuLayoutGui.SetVisible(true, true);
                ShowLogo();
            }
        }

        /// <summary>
        /// Each panel re-reads its texts. CheckSymbol then re-checks font coverage for the
        /// localized texts loaded at that point.
        /// </summary>
        public void RefreshLocalization() {
            GreetingPanel.RefreshLocalization();
            HelpPanelGui.RefreshLocalization();
            SettingsPanelGui.RefreshLocalization();
            DifficultyPanelGui.RefreshLocalization();
            ProfilePanelGui.RefreshLocalization();
            UiMenuLayoutGui.RefreshLocalization();
            UiMoreGamesGui.RefreshLocalization();
            CheckSymbol();
        }

        private void RefreshSettingsButtonState() {
            SettingsPanelGui.RefreshButtonState(StateMachineData.SettingsManager, StateMachineData.CursorManager);
        }

        /// <summary>
        /// Both branches make the logo visible and differ only in the animation trigger chosen by
        /// the static first-time flag.
        /// </summary>
        private void ShowLogo() {
            if (_firstTimeShow) {
                LogoPersPanelGui.SetVisible(true);
                LogoPersPanelGui.SetTrigger(AnimationTriggerType.Show);
                _firstTimeShow = false;
            } else {
                LogoPersPanelGui.SetVisible(true);
                LogoPersPanelGui.SetTrigger(AnimationTriggerType.ShowInstantly);
            }
        }

        public void OnUpdate(float elapse) {
            LogoPersPanelGui.OnUpdate(elapse);
            GreetingPanel.OnUpdate(elapse);
            MainPanelGui.OnUpdate(elapse);
            MainTopRightPanelGui.OnUpdate(elapse);
            DimPanelGui.OnUpdate(elapse);
            HelpPanelGui.OnUpdate(elapse);
            SettingsPanelGui.OnUpdate(elapse);
            DifficultyPanelGui.OnUpdate(elapse);
            ProfilePanelGui.OnUpdate(elapse);
            UiMenuLayoutGui.OnUpdate(elapse);
            UiMoreGamesGui.OnUpdate(elapse);
        }

        /// <summary>
        /// The IsDef test comes first, so without a current profile the icon is hidden and neither
        /// Exist query runs. With a profile, one upgradable bonus or one buyable item is enough to
        /// show it.
        /// </summary>
        public void RefreshAttention() {
            var attention = StateMachineData.ProfileManager.CurrentProfileRecord.IsDef() && (StateMachineData.ProfileManager.ExistBonusToUpgrade() || StateMachineData.ProfileManager.ExistItemToBuy());
            MainPanelGui.SetAttentionVisible(attention);
        }

        private void RefreshGreeting() {
            if (StateMachineData.ProfileManager.CurrentProfileRecord.IsDef()) {
                GreetingPanel.SetGreetingText(StateMachineData.ProfileManager.CurrentProfile.PlayerName);
            } else {
                GreetingPanel.HideGreetingText();
            }
        }

        /// <summary>
        /// Writes every slot of ProfileSet into the profile panel, passing a null name for an empty
        /// slot and marking the slot that equals CurrentProfileIndex as selected. OK is enabled
        /// only while a current profile exists. The settings buttons, greeting and attention icon
        /// are refreshed afterwards because they all depend on the current profile. Create, remove
        /// and select each call this after changing the profile data.
        /// </summary>
        private void RefreshProfile() {
            foreach (var index in SetInfoHelper.ProfileSet) {
                bool selected = index == StateMachineData.SettingsManager.CurrentProfileIndex;
                var profileRecord = StateMachineData.ProfileManager.ProfileRecord[index];
                if (profileRecord.IsDef()) {
                    ProfilePanelGui.MainProfilePanelGui.SetProfile(index, profileRecord.Profile.PlayerName, selected);
                } else {
                    ProfilePanelGui.MainProfilePanelGui.SetProfile(index, null, selected);
                }
            }
            var enableCreate = StateMachineData.ProfileManager.EnableCreate();
            var enableOk = StateMachineData.ProfileManager.CurrentProfileRecord.IsDef();
            ProfilePanelGui.MainProfilePanelGui.SetEnableCreateButton(enableCreate);
            ProfilePanelGui.MainProfilePanelGui.SetEnableOk(enableOk);
            RefreshSettingsButtonState();
            RefreshGreeting();
            RefreshAttention();
        }

        /// <summary>
        /// Tries candidate names in order and returns the first one that no defined profile uses,
        /// comparing names exactly with ==. For example, with base name P, if P and P+Digit2(1) are
        /// taken, the result is P+Digit2(2).
        /// </summary>
        public string GetNewPlayerName() {
            foreach (var name in DefaultPlayerName()) {
                bool find = SetInfoHelper.ProfileSet.Where(index => StateMachineData.ProfileManager.ProfileRecord[index].IsDef()).Any(index => StateMachineData.ProfileManager.ProfileRecord[index].Profile.PlayerName == name);
                if (!find) {
                    return name;
                }
            }
            throw new ImpossibleHappenException();
        }

        /// <summary>
        /// Lazy sequence whose first item is the bare localized player name, followed by that name
        /// with Helper.Digit2 of 1, 2, 3 and so on. The throw after the loop is reached only if
        /// TraverseInteger(1) finishes.
        /// </summary>
        private IEnumerable<string> DefaultPlayerName() {
            yield return StateMachineData.GetLocalizedText(LocalizedTextType.Player);
            foreach(var i in Helper.TraverseInteger(1)) {
                var playerName = StateMachineData.GetLocalizedText(LocalizedTextType.Player) + Helper.Digit2(i);
                yield return playerName;
            }
            throw new ImpossibleHappenException();
        }

        // MainPanelGui.IListener

        public void OnProfileButtonClick() {
            // Clears the main screen and dims the background before the profile panel opens.
            LogoPersPanelGui.SetVisible(false);
            UiMenuLayoutGui.SetVisible(false, false);
            GreetingPanel.SetVisible(false);
            MainPanelGui.Hide();
            MainTopRightPanelGui.Hide();
            DimPanelGui.SetVisible(true, false);
            ProfilePanelGui.SetVisible(true);
            State = StateType.Profile;
        }

        public void OnStoreButtonClick() {
            StateMachine.SetStoreState();
        }

        /// <summary>
        /// A profile still in Tutorial mode must pick a difficulty first. The flag is cleared so
        /// that closing the difficulty panel goes straight to the level menu. Any other mode skips
        /// the choice.
        /// </summary>
        public void OnPlayButtonClick() {
            if (StateMachineData.ProfileManager.CurrentProfile.GameplayMode == GameplayMode.Tutorial) {
                DimPanelGui.SetVisible(true, false);
                DifficultyPanelGui.Show(StateMachineData.ProfileManager.CurrentProfile.GameplayMode);
                OpenDifficultyFromSettings = false;
                MainPanelGui.Hide();
                GreetingPanel.SetVisible(false);
                MainTopRightPanelGui.Hide();
                UiMenuLayoutGui.SetVisible(false, false);
            } else {
                GameplayHelper.SetLevelMenuState(StateMachine, StateMachineData.ProfileManager);
            }
        }

        /// <summary>
        /// Mirrors the profile and settings openers, but clears OpenHelpFromSettings so that
        /// closing help restores the main screen.
        /// </summary>
        public void OnHelpButtonClick() {
            LogoPersPanelGui.SetVisible(false);
            UiMenuLayoutGui.SetVisible(false, false);
            GreetingPanel.SetVisible(false);
            DimPanelGui.SetVisible(true, false);
            OpenHelpFromSettings = false;
            HelpPanelGui.Show();
            MainPanelGui.Hide();
            MainTopRightPanelGui.Hide();
            State = StateType.Help;
        }

        public void OnSettingsButtonClick() {
            LogoPersPanelGui.SetVisible(false);
            GreetingPanel.SetVisible(false);
            DimPanelGui.SetVisible(true, false);
            SettingsPanelGui.SetVisible(true);
            UiMenuLayoutGui.SetVisible(false, false);
            MainPanelGui.Hide();
            MainTopRightPanelGui.Hide();
            State = StateType.Settings;
        }

        /// <summary>
        /// Application.Quit is handed to the dialogue panel as its action rather than being called
        /// here.
        /// </summary>
        public void OnCloseButtonClick() {
            StateMachine.ShowDialoguePanel(StateMachineData.GetLocalizedText(LocalizedTextType.QuitWarning), Application.Quit);
        }

        /// <summary>
        /// Coming from settings, only help is swapped back for settings and the dim panel stays up.
        /// Otherwise the main screen is restored and the dim panel is hidden.
        /// </summary>
        public void OnHelpOkButtonClick() {
            if (OpenHelpFromSettings) {
                HelpPanelGui.Hide();
                SettingsPanelGui.SetVisible(true);
                UiMenuLayoutGui.SetVisible(false, false);
                State = StateType.Settings;
            } else {
                LogoPersPanelGui.SetVisible(true);
                UiMenuLayoutGui.SetVisible(true, false);
                GreetingPanel.SetVisible(true);
                DimPanelGui.SetVisible(false, false);
                MainPanelGui.Show();
                if (NeedClosePanel) {
                    MainTopRightPanelGui.Show();
                }
                HelpPanelGui.Hide();
                State = StateType.Main;
            }
        }

        /// <summary>
        /// Restores the same main-screen set that the help and profile OK handlers restore.
        /// </summary>
        public void OnSettingsOkButtonClick() {
            LogoPersPanelGui.SetVisible(true);
            GreetingPanel.SetVisible(true);
            DimPanelGui.SetVisible(false, false);
            SettingsPanelGui.SetVisible(false);
            UiMenuLayoutGui.SetVisible(true, false);
            MainPanelGui.Show();
            if (NeedClosePanel) {
                MainTopRightPanelGui.Show();
            }
            State = StateType.Main;
        }

        /// <summary>
        /// The slider value is stored as given, with no clamping here.
        /// </summary>
        public void OnSettingsSetSoundVolume(float volume) {
            StateMachineData.SettingsManager.SoundVolume.Value = volume;
        }

        public void OnSettingsSetMusicVolume(float volume) {
            StateMachineData.SettingsManager.MusicVolume.Value = volume;
        }

        public void OnChangeFullscreen(bool fullscreen) {
            RenderHelper.RefreshResolution(fullscreen);
        }

        /// <summary>
        /// The toggle maps only to Expert or Normal, so Tutorial mode is never set from here.
        /// </summary>
        public void OnChangeExpertMode(bool expertMode) {
            StateMachineData.ProfileManager.SetGameplayMode(expertMode ? GameplayMode.Expert : GameplayMode.Normal);
        }

        public void OnChangeCustomCursor(bool customCursor) {
            StateMachineData.CursorManager.UseCustomCursor = customCursor;
        }

        public void OnChangeDarkTheme(bool darkTheme) {
            StateMachineData.SettingsManager.DarkTheme.Value = darkTheme;
        }

        /// <summary>
        /// The dim panel is already visible because settings was open. The flag makes closing the
        /// difficulty panel reopen settings.
        /// </summary>
        public void OnSettingsDifficultyButtonClick() {
            SettingsPanelGui.SetVisible(false);
            DifficultyPanelGui.Show(StateMachineData.ProfileManager.CurrentProfile.GameplayMode);
            OpenDifficultyFromSettings = true;
        }

        /// <summary>
        /// Hides settings and profile together and marks help as opened from settings, so OK
        /// returns to settings.
        /// </summary>
        public void OnSettingsInstructionButtonClick() {
            SettingsPanelGui.SetVisible(false);
            ProfilePanelGui.SetVisible(false);
            HelpPanelGui.Show();
            OpenHelpFromSettings = true;
            State = StateType.Help;
        }

        public void OnSettingsMainMenuButtonClick() {
            throw new ImpossibleCaseException();
        }

        public void OnSettingsBackButtonClick() {
            throw new ImpossibleHappenException();
        }

        public void OnProfileOkButtonClick() {
            LogoPersPanelGui.SetVisible(true);
            UiMenuLayoutGui.SetVisible(true, false);
            GreetingPanel.SetVisible(true);
            MainPanelGui.Show();
            if (NeedClosePanel) {
                MainTopRightPanelGui.Show();
            }
            ProfilePanelGui.SetVisible(false);
            DimPanelGui.SetVisible(false, false);
            State = StateType.Main;
        }

        /// <summary>
        /// Removal runs only through OnProfileRemoveConfirm, which is given to the dialogue panel
        /// as its action.
        /// </summary>
        public void OnProfileRemoveButtonClick() {
            StateMachine.ShowDialoguePanel(StateMachineData.GetLocalizedText(LocalizedTextType.ProfileRemoveWarning), OnProfileRemoveConfirm);
        }

        /// <summary>
        /// Removes the slot at CurrentProfileIndex, which is the selected profile, then redraws the
        /// list and its dependent views.
        /// </summary>
        private void OnProfileRemoveConfirm() {
            StateMachineData.ProfileManager.Remove(StateMachineData.SettingsManager.CurrentProfileIndex);
            RefreshProfile();
        }

        public ProfilePanelGui.CreateProfileResult CheckPlayerName(string playerName) {
            return StateMachineData.ProfileManager.CheckPlayerName(playerName);
        }

        /// <summary>
        /// Explicit implementation, so it is reachable only through ProfilePanelGui.IListener.
        /// Re-entering with Show when NeedClosePanel is true, or Hide otherwise, makes OnEnter
        /// recompute the same NeedClosePanel value.
        /// </summary>
        void ProfilePanelGui.IListener.OnProfileCreateButtonClick(string playerName) {
            DimPanelGui.SetVisible(false, false);
            StateMachineData.ProfileManager.Create(playerName);
            RefreshProfile();
            OnEnter(NeedClosePanel ? AnimationTriggerType.Show : AnimationTriggerType.Hide, AnimationTriggerType.Hide, AnimationTriggerType.Hide);
        }

        /// <summary>
        /// Selection is stored in SettingsManager, and RefreshProfile moves the highlight and
        /// refreshes the greeting for the new slot.
        /// </summary>
        public void OnProfileProfileButtonClick(Index1<ProfileSet> index) {
            StateMachineData.SettingsManager.CurrentProfileIndex = index;
            RefreshProfile();
        }

        /// <summary>
        /// The chosen mode is saved before branching, so it applies both when returning to settings
        /// and when continuing to the level menu.
        /// </summary>
        public void OnDifficultyWindowClose(GameplayMode gameplayMode) {
            DifficultyPanelGui.SetVisible(false);
            StateMachineData.ProfileManager.SetGameplayMode(gameplayMode);
            if (OpenDifficultyFromSettings) {
                SettingsPanelGui.SetVisible(true);
            } else {
                GameplayHelper.SetLevelMenuState(StateMachine, StateMachineData.ProfileManager);
            }
        }

        public void OnSelectLanguage(string languageId) {
            StateMachine.SwitchLanguage(languageId);
        }

        public void OnMoreGamesClick() {
            UiMoreGamesGui.SetVisible(true, false);
        }

        public void OnMoreGamesButtonClick(string url) {
            Application.OpenURL(url);
        }

        public void OnMoreGamesHideClick() {
            UiMoreGamesGui.SetVisible(false, false);
        }

        /// <summary>
        /// Gathers each distinct character from every localized text into a set, then tests each
        /// one against the greeting panel's font.
        /// </summary>
        public void CheckSymbol() {
            //### проверка всех символов тектов (есть ли символ в шрифте)
            var charSet = new HashSet<char>();
            foreach (LocalizedTextTable item in StateMachineData.DataBase.LocalizedTextTable.Values) {
                var text = item.TranslateText;
                foreach(var ch in text) {
                    charSet.Add(ch);
                    // Logs the whole text with this character replaced by '@', which makes its
                    // positions visible.
                    if (ch == 0x200b) {
                        Debug.Log(text.Replace(ch, '@'));
                    }
                }
            }
            var font = GreetingPanel.GetFont();
            string errorString = string.Empty;
            foreach(var ch in charSet) {
                // The numeric code is used both in the error log and for the one excluded code.
                int a = ch;
                var hasCharacter = font.HasCharacter(ch);
                if (!hasCharacter && a != 0x0d) { //### без учета этого избранного случая
                    Debug.LogError("<" + ch + "> " + a);
                    errorString += ch;
                }
            }
            // Along with one log per missing character, the missing characters are also reported
            // together in a single line.
            if (errorString.Any()) {
                Debug.LogError(errorString);
            }
        }
    }
}
