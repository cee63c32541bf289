/*
 * The state changes and shared dialogs that states can request, on top of the inherited tooltip
 * and localization calls.
 */
using System;

namespace GameLogic
{
	public interface IStateMachine : IStateMachineShowTooltipPanel
	{
		void SetMainMenuState();
		void SetLevelMenuState();
		void SetMosaicState(LevelNumber levelNumber, IMosaicProfileManager profileManager);
		void SetPuzzleState(LevelNumber levelNumber);
		void SetStoreState();
		void SetEditorState();
		void ShowDialoguePanel(string text, Action onOk);
		void ShowDialoguePanel(string text, Action onOk, Action onCancel);
		void SwitchLanguage(string languageId);
		bool IsStateFocused();
	}
}
