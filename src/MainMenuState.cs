/*
 * Main menu state for the state machine. The constructor finds each panel in the scene, builds a
 * single MainMenuController and registers it as the listener of eight panels. Localization, update
 * and enter calls are forwarded to that controller. OnGui and OnCheatGui draw immediate-mode debug
 * buttons, and OnExit hides the top-right panel when the state machine asks for it.
 */
using DataBaseLib;
using UnityEngine;

namespace GameLogic {
    public class MainMenuState:
        State {

        private readonly GreetingPanel GreetingPanel;

        private readonly MainPanelGui MainPanelGui;

        private readonly MainTopRightPanelGui MainTopRightPanelGui;

        private readonly DimPanelGui DimPanelGui;

        private readonly BlackDimPanelGui BlackDimPanelGui;

        private readonly HelpPanelGui HelpPanelGui;

        private readonly SettingsPanelGui SettingsPanelGui;

        private readonly DifficultyPanelGui DifficultyPanelGui;

        private readonly ProfilePanelGui ProfilePanelGui;

        private readonly UiMenuLayoutGui UiMenuLayoutGui;

        private readonly UiMoreGamesGui UiMoreGamesGui;

        private readonly MainMenuController MainMenuController;

        /// <summary>
        /// Panels are found before the controller is built because it takes them as arguments.
        /// Listeners are set only after the controller exists. BlackDimPanelGui is not given to the
        /// controller and is reached only through GetBlackDimPanelGui.
        /// </summary>
        public MainMenuState(
            StateMachineData stateMachineData,
            IStateMachine stateMachine
            ) : base(stateMachineData, stateMachine) {

            GreetingPanel = GreetingPanel.Find(this);
            MainPanelGui = MainPanelGui.Find(stateMachine);
            MainTopRightPanelGui = MainTopRightPanelGui.Find(stateMachine);
            DimPanelGui = DimPanelGui.Find();
            HelpPanelGui = HelpPanelGui.Find(stateMachine, stateMachineData);
            SettingsPanelGui = SettingsPanelGui.Find(SettingsWindowPanelGui.StateType.OkButton, stateMachine, stateMachineData.ApplicationConfig, stateMachineData.SettingsManager, stateMachineData.AssetBundleManager, stateMachineData);
            DifficultyPanelGui = DifficultyPanelGui.Find(stateMachineData, stateMachine);
            ProfilePanelGui = ProfilePanelGui.Find(stateMachine, stateMachineData);
            BlackDimPanelGui = BlackDimPanelGui.Find();
            UiMenuLayoutGui = UiMenuLayoutGui.Find(stateMachineData);
            UiMoreGamesGui = UiMoreGamesGui.Find(stateMachineData);

            MainMenuController = new MainMenuController(MainPanelGui, GreetingPanel, MainTopRightPanelGui, DimPanelGui, HelpPanelGui, SettingsPanelGui, DifficultyPanelGui, ProfilePanelGui, UiMenuLayoutGui, UiMoreGamesGui, stateMachineData, stateMachine);

            MainPanelGui.SetListener(MainMenuController);
            MainTopRightPanelGui.SetListener(MainMenuController);
            HelpPanelGui.SetListener(MainMenuController);
            SettingsPanelGui.SetListener(MainMenuController);
            ProfilePanelGui.SetListener(MainMenuController);
            DifficultyPanelGui.SetListener(MainMenuController);
            UiMenuLayoutGui.SetListener(MainMenuController);
            UiMoreGamesGui.SetListener(MainMenuController);
        }

        public override void RefreshLocalization() {
            MainMenuController.RefreshLocalization();
        }

        public override void OnUpdate(float elapse) {
            MainMenuController.OnUpdate(elapse);
        }

        /// <summary>
        /// The arrow animations are passed through, although the controller bases its decision only
        /// on the close-button animation.
        /// </summary>
        public override void OnEnter(AnimationTriggerType closeButtonAnimation, AnimationTriggerType leftArrowButtonAnimation, AnimationTriggerType rightArrowButtonAnimation) {
            MainMenuController.OnEnter(closeButtonAnimation, leftArrowButtonAnimation, rightArrowButtonAnimation);
        }

        /// <summary>
        /// Draws extra buttons only when a current profile exists and its player name equals the
        /// literal exactly. Checking for null first keeps PlayerName from being read without a
        /// profile. The reset button sets PurchaseUnlockAllLevels back to false.
        /// </summary>
        public override void OnGui() {
            if (StateMachineData.ProfileManager.CurrentProfile != null && StateMachineData.ProfileManager.CurrentProfile.PlayerName == "debugtester") {
                if (GUILayout.Button("Editor", GUILayout.Width(180), GUILayout.Height(50))) {
                    StateMachine.SetEditorState();
                }
                if (GUILayout.Button("Reset purchase", GUILayout.Width(180), GUILayout.Height(50))) {
                    StateMachineData.SettingsManager.PurchaseUnlockAllLevels.Value = false;
                }
            }
        }

        /// <summary>
        /// Returns true if any button was clicked during this call. The complete-all button is
        /// drawn every time, and the rest appear only while SuperCheatEnabled is set.
        /// </summary>
        public override bool OnCheatGui() {
            bool result = false;
            if (GUILayout.Button("Complete all levels", GUILayout.Width(180), GUILayout.Height(50))) {
                StateMachineData.ProfileManager.CheatCompleteAll();
                result = true;
            }
            if (StateMachineData.CheatManager.SuperCheatEnabled) {
                if (GUILayout.Button("Editor", GUILayout.Width(180), GUILayout.Height(50))) {
                    StateMachine.SetEditorState();
                    result = true;
                }
                if (GUILayout.Button("Reset current profile", GUILayout.Width(180), GUILayout.Height(50))) {
                    StateMachineData.ProfileManager.Reset();
                    result = true;
                }
                if (GUILayout.Button("Reset all profiles", GUILayout.Width(180), GUILayout.Height(50))) {
                    StateMachineData.SettingsManager.ResetAllProfile();
                    result = true;
                }
                if (GUILayout.Button("Reset purchase", GUILayout.Width(180), GUILayout.Height(50))) {
                    StateMachineData.SettingsManager.PurchaseUnlockAllLevels.Value = false;
                    result = true;
                }
                // Draws one button per language in UsedLanguageList. These buttons switch the
                // language on DataBase directly, whereas the settings panel goes through
                // StateMachine.SwitchLanguage.
                foreach(var languageId in StateMachineData.ApplicationConfig.UsedLanguageList) {
                    if (GUILayout.Button(languageId, GUILayout.Width(180), GUILayout.Height(50))) {
                        StateMachineData.DataBase.SwitchLanguage(languageId);
                        result = true;
                    }
                }
            }
            return result;
        }

        public override BlackDimPanelGui GetBlackDimPanelGui() {
            return BlackDimPanelGui;
        }

        /// <summary>
        /// Only the close-button flag is acted on here, and the arrow flags have no effect in this
        /// state.
        /// </summary>
        public override void OnExit(bool hideCloseButton, bool hideLeftArrowButton, bool hideRightArrowButton) {
            if (hideCloseButton) {
                MainTopRightPanelGui.Hide();
            }
        }
    }
}
