/*
 * Builds one mosaic level. It loads the level data, creates LevelProgress, the scene hierarchy,
 * the grid manager, the target and light controllers, and finds each panel in the scene. It then
 * wires the fx controller and the MosaicController over all of these, and registers that
 * controller as the listener of every panel. Update and localization are forwarded to the
 * controller, and the cheat GUI calls it through IMosaicController.
 */
using UnityEngine;

namespace GameLogic
{
	// A mosaic sublevel: builds its grid, panels and controller.
	public class MosaicState : State
	{
		private readonly MosaicController MosaicController;
		private readonly BlackDimPanelGui BlackDimPanelGui;

		public MosaicState(StateMachineData stateMachineData, IStateMachine stateMachine, LevelNumber levelNumber, IMosaicProfileManager profileManager)
			: base(stateMachineData, stateMachine)
		{
			var levelData = stateMachineData.LevelDataBase.Get(levelNumber).LevelData;
			// Difficulty and bonuses come from stateMachineData.ProfileManager, while the
			// profileManager argument is passed on to LevelProgress.
			var profile = stateMachineData.ProfileManager;
			// a profile that never chose a difficulty (the editor's test play) plays Normal
			var gameplayMode = profile.CurrentProfile.GameplayMode == GameplayMode.Tutorial ? GameplayMode.Normal : profile.CurrentProfile.GameplayMode;
			var levelProgress = new LevelProgress(levelData, levelNumber, profile.GetBonusDictionary(), false, gameplayMode, profileManager, stateMachineData.DataBase);

			// The hierarchy is created first because constructing it positions the grid, and the
			// grid, target and light controllers all take it.
			var mosaicSceneHierarchy = new MosaicSceneHierarchy(levelData);
			var mosaicEyeController = new MosaicEyeController();
			var mosaicGridManager = new MosaicGridManager(stateMachineData.ResourceReferenceManager, stateMachine, stateMachineData.SettingsManager, mosaicSceneHierarchy, levelData, levelProgress, stateMachineData.PaletteData, mosaicEyeController);
			var targetManager = new TargetManager(mosaicSceneHierarchy);
			var lightController = new LightController(mosaicSceneHierarchy, levelData, stateMachineData.SettingsManager);

			var dimPanelGui = DimPanelGui.Find();
			BlackDimPanelGui = BlackDimPanelGui.Find();
			var settingsPanelGui = SettingsPanelGui.Find(SettingsWindowPanelGui.StateType.BackButton, stateMachine, stateMachineData.ApplicationConfig, stateMachineData.SettingsManager, stateMachineData.AssetBundleManager, stateMachineData);
			var helpPanelGui = HelpPanelGui.Find(stateMachine, stateMachineData);
			var difficultyPanelGui = DifficultyPanelGui.Find(stateMachineData, stateMachine);
			var mosaicRightPanelGui = MosaicRightPanelGui.Find(mosaicEyeController);
			var mosaicTopPanelGui = MosaicTopPanelGui.Find();
			var loseResultPanelGui = LoseResultPanelGui.Find(stateMachineData);
			var winResultPanelGui = WinResultPanelGui.Find(stateMachineData);
			var mosaicMessagePanelGui = MosaicMessagePanelGui.Find(stateMachineData);
			var questionPanelGui = QuestionPanelGui.Find(stateMachineData, stateMachineData.DataBase);

			// The fx controller must exist before MosaicController, which takes it as an argument.
			var fxController = new MosaicFxController(levelProgress, stateMachineData.PaletteData, mosaicGridManager, mosaicEyeController, mosaicSceneHierarchy, targetManager,
				mosaicRightPanelGui, mosaicTopPanelGui, winResultPanelGui, loseResultPanelGui, questionPanelGui, mosaicMessagePanelGui, stateMachine);

			MosaicController = new MosaicController(levelData, levelNumber, levelProgress, false, mosaicSceneHierarchy, mosaicEyeController, fxController,
				new CounterManager(), mosaicGridManager, targetManager, lightController,
				dimPanelGui, settingsPanelGui, helpPanelGui, difficultyPanelGui, mosaicRightPanelGui, mosaicTopPanelGui,
				loseResultPanelGui, winResultPanelGui, mosaicMessagePanelGui, questionPanelGui, stateMachineData, stateMachine);

			// Listeners can only be set once MosaicController exists; until then the panels have
			// no click actions.
			mosaicGridManager.SetListener(MosaicController);
			mosaicRightPanelGui.SetListener(MosaicController);
			loseResultPanelGui.SetListener(MosaicController);
			winResultPanelGui.SetListener(MosaicController);
			questionPanelGui.SetListener(MosaicController);
			settingsPanelGui.SetListener(MosaicController);
			helpPanelGui.SetListener(MosaicController);
			difficultyPanelGui.SetListener(MosaicController);
		}

		public override void RefreshLocalization()
		{
			MosaicController.RefreshLocalization();
		}

		public override void OnUpdate(float elapse)
		{
			MosaicController.OnUpdate(elapse);
		}

		public override bool OnCheatGui()
		{
			IMosaicController mosaicController = MosaicController;
			// Each press handles exactly one cheat and returns true: "Win 1" to "Win 3" pass that
			// star count, then Lose and Fill bonuses follow. Returning false means no cheat button
			// was pressed in this GUI pass.
			foreach (var star in new[] { 1, 2, 3 })
			{
				if (GUILayout.Button("Win " + star, GUILayout.Width(180), GUILayout.Height(50)))
				{
					mosaicController.CompleteGameWin(star);
					return true;
				}
			}
			if (GUILayout.Button("Lose", GUILayout.Width(180), GUILayout.Height(50)))
			{
				mosaicController.CompleteGameLose();
				return true;
			}
			if (GUILayout.Button("Fill bonuses", GUILayout.Width(180), GUILayout.Height(50)))
			{
				mosaicController.CheatFillBonus();
				return true;
			}
			return false;
		}

		public override BlackDimPanelGui GetBlackDimPanelGui()
		{
			// Returns the panel found during construction.
			return BlackDimPanelGui;
		}
	}
}
