/*
 * Builds the level menu from scene objects found by name and gives all three panels one
 * LevelMenuController as their listener. It then forwards localization, per-frame updates and
 * entering to that controller.
 */
namespace GameLogic
{
	// The level menu: the sublevel boxes of the current level.
	public class LevelMenuState : State
	{
		private readonly LevelMenuController LevelMenuController;
		private readonly BlackDimPanelGui BlackDimPanelGui;

		public LevelMenuState(StateMachineData stateMachineData, IStateMachine stateMachine)
			: base(stateMachineData, stateMachine)
		{
			var levelBoxContainerGui = LevelBoxContainerGui.Find(stateMachineData, stateMachine, stateMachineData.AssetBundleManager);
			var levelHelpPanelGui = LevelHelpPanelGui.Find();
			var levelMenuPanelGui = LevelMenuPanelGui.Find();
			BlackDimPanelGui = BlackDimPanelGui.Find();

			// Created before the SetListener calls because each of them takes the controller; its
			// constructor already fills the boxes.
			LevelMenuController = new LevelMenuController(levelBoxContainerGui, levelHelpPanelGui, levelMenuPanelGui, stateMachineData, stateMachine);

			levelBoxContainerGui.SetListener(LevelMenuController);
			levelHelpPanelGui.SetListener(LevelMenuController);
			levelMenuPanelGui.SetListener(LevelMenuController);
		}

		public override void RefreshLocalization()
		{
			LevelMenuController.RefreshLocalization();
		}

		public override void OnUpdate(float elapse)
		{
			LevelMenuController.OnUpdate(elapse);
		}

		public override void OnEnter(AnimationTriggerType closeButtonAnimation, AnimationTriggerType leftArrowButtonAnimation, AnimationTriggerType rightArrowButtonAnimation)
		{
			LevelMenuController.OnEnter(closeButtonAnimation, leftArrowButtonAnimation, rightArrowButtonAnimation);
		}

		public override BlackDimPanelGui GetBlackDimPanelGui()
		{
			// The dim panel is found in the constructor and only handed to the caller here.
			return BlackDimPanelGui;
		}
	}
}
