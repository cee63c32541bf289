/*
 * Base for each screen state. It holds the shared data and the state machine and passes text
 * lookups to the data. It also gives empty defaults for the hooks: enter, update, IMGUI, cheat
 * IMGUI, exit, localization and the black dim panel.
 */
using DataBaseLib;

namespace GameLogic
{
	public abstract class State : ILocalizer
	{
		protected readonly StateMachineData StateMachineData;
		protected readonly IStateMachine StateMachine;

		protected State(StateMachineData stateMachineData, IStateMachine stateMachine)
		{
			StateMachineData = stateMachineData;
			StateMachine = stateMachine;
		}

		public string GetLocalizedText(LocalizedTextType type)
		{
			return StateMachineData.GetLocalizedText(type);
		}

		public virtual void RefreshLocalization()
		{
		}

		public virtual void OnUpdate(float elapse)
		{
		}

		public virtual void OnEnter(AnimationTriggerType closeButtonAnimation, AnimationTriggerType leftArrowButtonAnimation, AnimationTriggerType rightArrowButtonAnimation)
		{
		}

		public virtual void OnGui()
		{
		}

		// true when a cheat button was pressed
		public virtual bool OnCheatGui()
		{
			return false;
		}

		// the dark backdrop behind the dialogue panel
		public virtual BlackDimPanelGui GetBlackDimPanelGui()
		{
			// With null, StateMachine skips the dim panel's update entirely.
			return null;
		}

		public virtual void OnExit(bool hideCloseButton, bool hideLeftArrowButton, bool hideRightArrowButton)
		{
		}
	}
}
