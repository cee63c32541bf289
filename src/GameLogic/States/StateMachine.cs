/*
 * Switches states through a two-frame handshake and runs the current state each frame. A Set…State
 * call only records the scene, music and a factory. On the next OnUpdate the old state exits and
 * its scene loads; on the one after, the new state is created, its music plays, texts refresh and
 * it enters. The very first state is entered at once, without loading a scene. Each frame also
 * syncs the language, ties the black dim to the dialogue, and advances focus, sound, web and log
 * services.
 */
using System;
using DataBaseLib;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GameLogic
{
	// runs the current state, switches states, and owns what all states share: the dialogue and tooltip panels, music, language
	public class StateMachine : IStateMachine
	{
		private readonly StateMachineData StateMachineData;
		private readonly DialoguePanelGui DialoguePanelGui;
		private readonly TooltipPanelGui TooltipPanelGui;
		private State State;
		/// <summary>
		/// Non-null means a switch is pending. A later Set call before it runs replaces the target.
		/// </summary>
		private Func<State> NextState;
		private string NextSceneName;
		private MusicType NextMusicType;
		/// <summary>
		/// True only across the frame between LoadScene and the new state's creation.
		/// </summary>
		private bool SceneLoading;

		public StateMachine(StateMachineData stateMachineData)
		{
			StateMachineData = stateMachineData;
			DialoguePanelGui = DialoguePanelGui.Find();
			TooltipPanelGui = TooltipPanelGui.Find();
		}

		public void SetMainMenuState()
		{
			SetState("MainMenu", MusicType.Menu, () => new MainMenuState(StateMachineData, this));
		}

		public void SetLevelMenuState()
		{
			SetState("LevelMenu", MusicType.Menu, () => new LevelMenuState(StateMachineData, this));
		}

		public void SetMosaicState(LevelNumber levelNumber, IMosaicProfileManager profileManager)
		{
			SetState("Mosaic", MusicType.Game, () => new MosaicState(StateMachineData, this, levelNumber, profileManager));
		}

		public void SetPuzzleState(LevelNumber levelNumber)
		{
			SetState("Puzzle", MusicType.Game, () => new PuzzleState(StateMachineData, this, levelNumber));
		}

		public void SetStoreState()
		{
			SetState("Store", MusicType.Menu, () => new StoreState(StateMachineData, this));
		}

		public void SetEditorState()
		{
			SetState("Editor", MusicType.Menu, () => new EditorState(StateMachineData, this));
		}

		// each state has its scene; the scene loads at the end of the frame that leaves the old state, and the new state starts in the next
		private void SetState(string sceneName, MusicType musicType, Func<State> createState)
		{
			NextSceneName = sceneName;
			NextMusicType = musicType;
			NextState = createState;
		}

		private void EnterNextState()
		{
			var closeButtonAnimation = AnimationTriggerType.Show;
			if (State != null)
			{
				// Trace of a switch: frame one calls OnExit, LoadScene and sets the flag, then
				// returns. Frame two clears the flag and falls through to create the state.
				if (!SceneLoading)
				{
					State.OnExit(true, true, true);
					SceneManager.LoadScene(NextSceneName);
					SceneLoading = true;
					return;
				}
				SceneLoading = false;
				// After a scene switch the new state's buttons appear instantly; only the first
				// state gets the Show animation.
				closeButtonAnimation = AnimationTriggerType.ShowInstantly;
			}
			var createState = NextState;
			// NextState is cleared before the factory runs, so a Set call made inside the new
			// state's constructor queues one more switch.
			NextState = null;
			DialoguePanelGui.SetVisible(false, true);
			TooltipPanelGui.SetVisible(false, true);
			State = createState();
			StateMachineData.LogMessager.Log(LogMessageType.StateMachine, "enter", State.GetType().Name);
			StateMachineData.SoundManager.PlayMusic(NextMusicType);
			// Texts are refreshed before OnEnter, so the state is shown already localized.
			RefreshLocalization();
			State.OnEnter(closeButtonAnimation, closeButtonAnimation, closeButtonAnimation);
		}

		public void OnUpdate(float elapse)
		{
			StateMachineData.LogMessager.NewFrame();
			if (NextState != null)
				EnterNextState();
			RefreshLanguage();
			// On the frame LoadScene was called, the old state gets no update, though its dim
			// panel is still driven below.
			if (!SceneLoading)
				State.OnUpdate(elapse);
			var blackDimPanelGui = State.GetBlackDimPanelGui();
			if (blackDimPanelGui != null)
			{
				blackDimPanelGui.SetVisible(DialoguePanelGui.Visible, false);
				blackDimPanelGui.OnUpdate(elapse);
			}
			DialoguePanelGui.OnUpdate(elapse);
			TooltipPanelGui.OnUpdate(elapse);
			StateMachineData.FocusManager.OnFrameEnd();
			// The focus manager closes this frame and opens the next only after the state and all
			// panels have run.
			StateMachineData.FocusManager.OnFrameStart();
			StateMachineData.SoundManager.OnUpdate(elapse);
			StateMachineData.WebManager.OnUpdate();
			StateMachineData.LogMessager.OnUpdate();
		}

		public void OnGui()
		{
			// the states' IMGUI (the debugtester buttons, the editor) is for testers, as the cheats are
			if (StateMachineData.CheatManager.CheatEnabled)
				State.OnGui();
			StateMachineData.CheatManager.OnGui(State);
		}

		public void OnApplicationQuit()
		{
			StateMachineData.LogMessager.OnApplicationQuit();
		}

		public void ShowDialoguePanel(string text, Action onOk)
		{
			ShowDialoguePanel(text, onOk, null);
		}

		public void ShowDialoguePanel(string text, Action onOk, Action onCancel)
		{
			HideTooltipPanel();
			DialoguePanelGui.Show(text, onOk, onCancel);
		}

		public bool IsStateFocused()
		{
			// False while a dialogue is open or a switch is queued; PuzzleController.Enable relies
			// on it to block moves.
			return !DialoguePanelGui.Visible && NextState == null;
		}

		public void SwitchLanguage(string languageId)
		{
			StateMachineData.DataBase.SwitchLanguage(languageId);
			// Applies the new language in the same frame instead of waiting for the next OnUpdate.
			RefreshLanguage();
		}

		// the texts may be switched through StateMachineData.DataBase too: keep the choice and refresh the screen
		private void RefreshLanguage()
		{
			var languageId = StateMachineData.DataBase.LanguageId;
			// When the database and the saved setting already agree, the call returns here, so
			// running it every frame costs one comparison.
			if (StateMachineData.SettingsManager.LanguageId.Value == languageId)
				return;
			StateMachineData.SettingsManager.LanguageId.Value = languageId;
			RefreshLocalization();
		}

		private void RefreshLocalization()
		{
			DialoguePanelGui.RefreshLocalization(StateMachineData);
			State.RefreshLocalization();
		}

		public string GetLocalizedText(LocalizedTextType type)
		{
			return StateMachineData.GetLocalizedText(type);
		}

		public void ShowTooltipPanel(string text, Vector3 position)
		{
			TooltipPanelGui.Show(text, position);
		}

		public void HideTooltipPanel()
		{
			TooltipPanelGui.Hide();
		}
	}
}
