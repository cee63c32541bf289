/*
 * Runs one mosaic level. Each frame it ticks the level progress, the eye controller, every panel
 * and the grid and fx managers, then turns mouse input over grid cells into moves. Panel and grid
 * actions arrive through the listener callbacks. Most of them call a LevelProgress method that
 * returns a MoveResult and pass it to FxController.Execute, so the visuals follow the model. A
 * press starts CounterManager on a cell with that button's click mode, and the matching release
 * either commits the collected cells as a move or bonus move, or stops the counter.
 */
using System.Collections.Generic;
using System.Linq;
using DataBaseLib;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Utils;

namespace GameLogic
{
	public class MosaicController : IMosaicController, MosaicRightPanelGui.IListener, LoseResultPanelGui.IListener, WinResultPanelGui.IListener, MosaicGridCanvas.IListener, QuestionPanelGui.IListener, SettingsPanelGui.IListener, HelpPanelGui.IListener, DifficultyPanelGui.IListener
	{
		private readonly MosaicSceneHierarchy MosaicSceneHierarchy;
		private readonly MosaicEyeController MosaicEyeController;
		private readonly LevelData LevelData;
		private readonly LevelNumber LevelNumber;
		private readonly LevelProgress LevelProgress;

		private readonly DimPanelGui DimPanelGui;
		private readonly SettingsPanelGui SettingsPanelGui;
		private readonly HelpPanelGui HelpPanelGui;
		private readonly DifficultyPanelGui DifficultyPanelGui;
		private readonly MosaicRightPanelGui MosaicRightPanelGui;
		private readonly MosaicTopPanelGui MosaicTopPanelGui;
		private readonly LoseResultPanelGui LoseResultPanelGui;
		private readonly WinResultPanelGui WinResultPanelGui;
		private readonly MosaicMessagePanelGui MosaicMessagePanelGui;
		private readonly QuestionPanelGui QuestionPanelGui;

		private readonly StateMachineData StateMachineData;
		private readonly IStateMachine StateMachine;
		private readonly MosaicGridManager MosaicGridManager;
		private readonly BotController BotController;
		private readonly CounterManager CounterManager;
		private readonly MosaicFxController FxController;

		private readonly TargetManager TargetManager;
		private readonly LightController LightController;

		private readonly TextGui MosaicNumberText;

		/// <summary>
		/// Pending moves for the bot cheat key. Null means a new plan is calculated on the next
		/// press, and the list is reset to null once it has been emptied.
		/// </summary>
		private List<BotMove> BotMoveList = null;

		/// <summary>
		/// Every field is assigned before RefreshAll, levelProgress.Init and the panel refreshes,
		/// because those steps read them. With autoComplete, AutoComplete runs on a BotController
		/// built over this same LevelProgress before any visuals are refreshed.
		/// </summary>
		public MosaicController(LevelData levelData, LevelNumber levelNumber, LevelProgress levelProgress, bool autoComplete,
			MosaicSceneHierarchy mosaicSceneHierarchy, MosaicEyeController mosaicEyeController,
			MosaicFxController fxController, 
			CounterManager counterManager, MosaicGridManager mosaicGridManager, TargetManager targetManager, LightController lightController,

			DimPanelGui dimPanelGui, SettingsPanelGui settingsPanelGui, HelpPanelGui helpPanelGui,
			DifficultyPanelGui difficultyPanelGui, MosaicRightPanelGui mosaicRightPanelGui, MosaicTopPanelGui mosaicTopPanelGui,
			LoseResultPanelGui loseResultPanelGui, WinResultPanelGui winResultPanelGui, MosaicMessagePanelGui mosaicMessagePanelGui,
			QuestionPanelGui questionPanelGui, StateMachineData stateMachineData,
			IStateMachine stateMachine)
		{
			FxController = fxController;

			LevelData = levelData;
			LevelNumber = levelNumber;
			MosaicSceneHierarchy = mosaicSceneHierarchy;
			MosaicEyeController = mosaicEyeController;

			CounterManager = counterManager;

			DimPanelGui = dimPanelGui;
			SettingsPanelGui = settingsPanelGui;
			HelpPanelGui = helpPanelGui;
			DifficultyPanelGui = difficultyPanelGui;
			MosaicRightPanelGui = mosaicRightPanelGui;
			MosaicTopPanelGui = mosaicTopPanelGui;
			LoseResultPanelGui = loseResultPanelGui;
			WinResultPanelGui = winResultPanelGui;
			MosaicMessagePanelGui = mosaicMessagePanelGui;
			QuestionPanelGui = questionPanelGui;

			StateMachineData = stateMachineData;
			StateMachine = stateMachine;
			MosaicGridManager = mosaicGridManager;
			TargetManager = targetManager;
			LightController = lightController;

			// The label is found by scene object name, so the mosaic scene must already be loaded
			// when the controller is built.
			MosaicNumberText = new TextGui(RenderHelper.Find("MosaicNumberText"));
			MosaicNumberText.SetText(GameplayHelper.GetSublevelTotalNumber(LevelNumber));

			LevelProgress = levelProgress;

			BotController = new BotController(LevelProgress);

			if (autoComplete)
			{
				BotController.AutoComplete();
			}

			RefreshAll();

			// Init runs after RefreshAll, and its result goes through FxController.Execute like
			// any move, so the starting state is shown by the same effects path.
			MoveResult initMoveResult = levelProgress.Init();
			FxController.Execute(initMoveResult);  // Need for setup "color attack" state
			SettingsPanelGui.RefreshSelectedLanguage();
			SettingsPanelGui.RefreshSliderPosition();
			SettingsPanelGui.RefreshButtonState(stateMachineData.SettingsManager, stateMachineData.CursorManager);
			// The chest is shown only when the level has a money reward.
			MosaicRightPanelGui.SetChestVisible(LevelProgress.ExistMoneyReward);

			RefreshDarkTheme();
		}

		/// <summary>
		/// Only these five panels are relocalized; other panels are not touched here.
		/// </summary>
		public void RefreshLocalization()
		{
			WinResultPanelGui.RefreshLocalization();
			LoseResultPanelGui.RefreshLocalization();
			SettingsPanelGui.RefreshLocalization();
			DifficultyPanelGui.RefreshLocalization();
			HelpPanelGui.RefreshLocalization();
		}

		/// <summary>
		/// The model ticks first, then the eye controller, panels and renderers. Input is handled
		/// last, so UpdateControl sees values already advanced this frame.
		/// </summary>
		public void OnUpdate(float elapse)
		{
			LevelProgress.OnUpdate(elapse);

			MosaicEyeController.OnUpdate(elapse);

			SettingsPanelGui.OnUpdate(elapse);
			HelpPanelGui.OnUpdate(elapse);
			DifficultyPanelGui.OnUpdate(elapse);
			LoseResultPanelGui.OnUpdate(elapse);
			WinResultPanelGui.OnUpdate(elapse);
			MosaicMessagePanelGui.OnUpdate(elapse);
			DimPanelGui.OnUpdate(elapse);
			MosaicGridManager.OnUpdate(elapse);
			FxController.OnUpdate(elapse);

			MosaicRightPanelGui.OnUpdate(elapse);
			MosaicTopPanelGui.OnUpdate(elapse);
			QuestionPanelGui.OnUpdate(elapse);

			UpdateControl();

			// Each press of cheat key B plays at most one bot move.
			if (StateMachineData.CheatManager.GetCheatKeyDown(KeyCode.B))
			{
				MakeBotMove();
			}
		}

		/// <summary>
		/// Plans lazily. The first press computes a full move list from a fresh BotController over
		/// the current progress. Each press then applies only the head move and removes it only
		/// when MakeMove reports success, so a rejected move is tried again on the next press.
		/// Example: a plan of 3 moves needs 3 successful presses, after which the list becomes null
		/// and the next press plans again.
		/// </summary>
		private void MakeBotMove()
		{
			if (BotMoveList == null)
			{
				BotController botController = new BotController(LevelProgress);
				BotMoveList = botController.CalcIteration();
				// An empty plan is logged as an error and no move is made on this press.
				if (!BotMoveList.Any())
				{
					Debug.LogError("No moves !!");
					return;
				}
			}
			
			if (BotMoveList.Any())
			{
				BotMove botMove = BotMoveList.First();

				Cortege2<bool, MoveResult> botMoveResult = LevelProgress.MakeMove(botMove);
				FxController.Execute(botMoveResult.Second);

				if (botMoveResult.First)
				{
					BotMoveList.RemoveAt(0);
				}
				
				if (!BotMoveList.Any())
				{
					BotMoveList = null;
				}
			}
		}

		/// <summary>
		/// On mobile a cell is returned only while the touch is held or on the frame it is
		/// released. On desktop the hovered cell is returned whenever it lies inside the level
		/// grid. Positions outside the level's range give Nothing.
		/// </summary>
		private Maybe<Index2<LevelGrid>> GetMouseCellCoord()
		{
			var mouseCellCoord = MosaicSceneHierarchy.MousePositionToCellCoord(Input.mousePosition);

			if (PlatformHelper.IsMobile())
			{
				if (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0))
				{
					if (LevelData.InRange(mouseCellCoord))
					{
						return new Maybe<Index2<LevelGrid>>(mouseCellCoord);
					}
				}
				return Maybe<Index2<LevelGrid>>.Nothing();
			}

			if (LevelData.InRange(mouseCellCoord))
			{
				return new Maybe<Index2<LevelGrid>>(mouseCellCoord);
			}

			return Maybe<Index2<LevelGrid>>.Nothing();
		}

		private void UpdateControl()
		{
			var targetCellCoord = GetMouseCellCoord();
			
			var clickMode0 = LevelProgress.ClickMode;
			// Button 0 uses the level's click mode and button 1 the other one. For example, with
			// ClickMode SetColor the left button paints and the right button sets dots, and
			// OnGridSwitchModeClick swaps them.
			var clickMode1 = LevelProgress.ClickMode == ClickMode.SetDot ? ClickMode.SetColor : ClickMode.SetDot;
			var bonusType = LevelProgress.SelectedBonusType;

			// When CounterManager.MoreCell reports true, any selected bonus is dropped. The
			// release then reads SelectedBonusType as None and commits a normal MakeMove instead
			// of MakeMoveBonus.
			if (CounterManager.MoreCell() &&  bonusType != BonusType.None)  
			{
				UnselectBonus();
			}

			// Hover, light and press handling need a cell under the pointer, the Gameplay state
			// and a focused state machine. Otherwise the light, target and shaken cell are hidden
			// and the counter is refreshed with no cell.
			if (targetCellCoord.IsJust && MosaicEyeController.LevelProgressState == LevelProgress.StateType.Gameplay &&
				StateMachine.IsStateFocused())
			{
				FxController.SetShakedCell(bonusType, targetCellCoord.Value);
				LightController.Set(targetCellCoord.Value);

				// Refreshing with the current cell lets a running drag follow the pointer from
				// cell to cell.
				CounterManager.Refresh(targetCellCoord);

				// A press only starts the counter; nothing is committed until the release.
				CheckMouseDown(targetCellCoord.Value, 0, clickMode0);
				CheckMouseDown(targetCellCoord.Value, 1, clickMode1);
			}
			else
			{
				LightController.Hide();
				TargetManager.Hide();
				MosaicGridManager.ResetShakedCell();
				CounterManager.Refresh(Maybe<Index2<LevelGrid>>.Nothing()); 
			}

			// Releases are checked even when the pointer has left the grid or the state has
			// changed, so a started drag whose mode matches the left button is still committed or
			// stopped.
			if (Input.GetMouseButtonUp(0))
			{
				if (CounterManager.Started && CounterManager.ClickMode == clickMode0)
				{
					if (CounterManager.Selected)
					{
						// A bonus applies only on the SetColor button. In SetDot mode a selected
						// bonus is ignored and the cells become an ordinary move.
						if (clickMode0 == ClickMode.SetColor && LevelProgress.SelectedBonusType != BonusType.None)
						{
							MakeMoveBonus();
						}
						else
						{
							MakeMove(CounterManager.GetMoveList(), clickMode0);
						}
					}
					else
					{
						CounterManager.Stop();
					}
				}
			}

			CheckMouseUp(0, clickMode0);
			CheckMouseUp(1, clickMode1);
		}

		private void CheckMouseDown(Index2<LevelGrid> cellCoord, int button, ClickMode buttonClickMode)
		{
			if (Input.GetMouseButtonDown(button))
			{
				CounterManager.Start(cellCoord, buttonClickMode);
			}
		}

		/// <summary>
		/// Only the button whose mode started the counter can finish it. Releasing the other button
		/// leaves the drag running.
		/// </summary>
		private void CheckMouseUp(int button, ClickMode buttonClickMode)
		{
			if (Input.GetMouseButtonUp(button))
			{
				if (CounterManager.Started && CounterManager.ClickMode == buttonClickMode)
				{
					if (CounterManager.Selected)
					{
						if (buttonClickMode == ClickMode.SetColor && LevelProgress.SelectedBonusType != BonusType.None)
						{
							MakeMoveBonus();
						}
						else
						{
							MakeMove(CounterManager.GetMoveList(), buttonClickMode);
						}
					}
					else
					{
						CounterManager.Stop();
					}
				}
			}
		}

		private void MakeMoveBonus()
		{
			// Uses the counter's cell while a drag is running. Otherwise cell (0, 0) is passed, as
			// when the Eye button applies its bonus directly.
			var cellCoord = CounterManager.Started ? CounterManager.GetCellCoord() : new Index2<LevelGrid>(0, 0);

			MoveResult moveResult = LevelProgress.MakeMoveBonus(cellCoord);
			FxController.Execute(moveResult);

			OnEndMove();
		}

		private void MakeMove(IEnumerable<Index2<LevelGrid>> cellCoordList, ClickMode clickMode)
		{
			MoveResult moveResult = LevelProgress.MakeMove(cellCoordList, clickMode);
			FxController.Execute(moveResult);

			OnEndMove();
		}
		
		/// <summary>
		/// The counter is stopped after every committed move, so the next press starts a fresh
		/// drag.
		/// </summary>
		private void OnEndMove()
		{
			CounterManager.Stop();
		}
		
		private void RefreshAll()
		{
			FxController.RefreshAll();
		}

		// IMosaicGridCanvasListener

		public void OnColorButtonClick(Index1<LevelColorSlot> index)
		{
			// Colors can be switched only during Gameplay, and a completed color cannot be
			// selected again.
			if (MosaicEyeController.LevelProgressState == LevelProgress.StateType.Gameplay)
			{
				if (!LevelProgress.ColorProgressList.Get(index).Completed)
				{
					SwitchColor(index);
				}
			}
		}

		/// <summary>
		/// Unlike OnColorButtonClick, this checks neither the state nor whether the color is
		/// complete.
		/// </summary>
		public void SwitchColor(Index1<LevelColorSlot> index)
		{
			MoveResult moveResult = LevelProgress.SwitchColor(index);
			FxController.Execute(moveResult);
		}
		
		// PanelGui - LoseResult

		public void OnLoseResultOkButtonClick()
		{
			// Restarts the same level in place rather than leaving the scene.
			MoveResult moveResult = LevelProgress.Restart();
			FxController.Execute(moveResult);
		}
		
		// PanelGui - WinResult

		public void OnWinResultOkButtonClick()
		{
			// Winning returns to the level menu for the current profile.
			GameplayHelper.SetLevelMenuState(StateMachine, StateMachineData.ProfileManager);
		}

		// PanelGui - BonusBar

		public void OnEyeButtonClick()
		{
			// Eye takes no target cell, so after selection it is applied at once while it is still
			// available.
			SelectBonus(BonusType.Eye);
			if (LevelProgress.BonusState[BonusType.Eye].IsAvailable())
			{
				MakeMoveBonus();
			}
		}

		public void OnAreaButtonClick()
		{
			// Area, Fill and Blast are only selected here. They are applied on the next SetColor
			// release over a cell.
			SelectBonus(BonusType.Area);
		}

		public void OnFillButtonClick()
		{
			SelectBonus(BonusType.Fill);
		}

		public void OnBlastButtonClick()
		{
			SelectBonus(BonusType.Blast);
		}

		public void OnCloseButtonClick()
		{
			// Settings open only from Gameplay. The dim panel is shown, and LevelProgress is told
			// so that its result can be executed.
			if (MosaicEyeController.LevelProgressState == LevelProgress.StateType.Gameplay)
			{
				SettingsPanelGui.SetVisible(true);
				DimPanelGui.SetVisible(true, false);
				MoveResult moveResult = LevelProgress.OpenSettingsPanel();
				FxController.Execute(moveResult);
			}
		}

		public void OnRestartButtonClick()
		{
			// The restart happens only in the confirm callback; dismissing the dialogue leaves the
			// level as it is.
			StateMachine.ShowDialoguePanel(StateMachineData.GetLocalizedText(LocalizedTextType.GameOverDescription), () =>
			{
				MoveResult moveResult = LevelProgress.Restart();
				FxController.Execute(moveResult);
			});
		}
		
		/// <summary>
		/// Works as a toggle: choosing the selected bonus again unselects it, and an unavailable
		/// bonus changes nothing. The model and FxController are always updated together, so the
		/// highlight matches SelectedBonusType.
		/// </summary>
		private void SelectBonus(BonusType bonusType)
		{
			if (LevelProgress.BonusState[bonusType].IsAvailable())
			{
				if (LevelProgress.SelectedBonusType == bonusType)
				{
					UnselectBonus();
				}
				else
				{
					LevelProgress.SelectedBonusType = bonusType;
					FxController.SelectBonus(bonusType);
				}
			}
		}

		private void UnselectBonus()
		{
			LevelProgress.SelectedBonusType = BonusType.None;
			FxController.SelectBonus(BonusType.None);
		}

		// Cheats

		public void CheatFillBonus()
		{
			LevelProgress.CheatFillBonus();
			FxController.RefreshAllBonus();
		}

		// MosaicGridCanvas
		public void OnGridSwitchModeClick()
		{
			// Flipping the mode also swaps the roles of the two mouse buttons, because
			// UpdateControl reads ClickMode every frame.
			if (LevelProgress.ClickMode == ClickMode.SetDot)
			{
				LevelProgress.ClickMode = ClickMode.SetColor;
			}
			else
			{
				LevelProgress.ClickMode = ClickMode.SetDot;
			}
			FxController.RefreshMosaicMode();
		}

		public void OnGridEyeStartOver()
		{
			// While the pointer is over the eye, everything except the picture is hidden; leaving
			// restores it.
			FxController.HideAllExceptPicture();
		}

		public void OnGridEyeEndOver()
		{
			FxController.ShowAll();
		}

		public void CompleteGameWin(int star)
		{
			// Cheat shortcuts that end the level through LevelProgress and show the result like a
			// normal move.
			MoveResult moveResult = LevelProgress.CheatCompleteWin(star);
			FxController.Execute(moveResult);
		}

		public void CompleteGameLose()
		{
			MoveResult moveResult = LevelProgress.CheatCompleteLose();
			FxController.Execute(moveResult);
		}

		// Question panel

		public void OnAnswerClick(Index1<AnswerSet> index)
		{
			// Answers are accepted only in QuestionShow, and the OK click only in
			// QuestionAnswered, so out-of-state clicks are ignored.
			if (MosaicEyeController.LevelProgressState == LevelProgress.StateType.QuestionShow)
			{
				MoveResult moveResult = LevelProgress.GiveAnswer(index);
				FxController.Execute(moveResult);
			}
		}

		public void OnQuestionOkButtonClick()
		{
			if (MosaicEyeController.LevelProgressState == LevelProgress.StateType.QuestionAnswered)
			{
				MoveResult moveResult = LevelProgress.QuestionOkClick();
				FxController.Execute(moveResult);
			}
		}

		public void OnQuestionPreDialogCancel()
		{
			// Cancelling the pre-question dialogue restarts the level.
			MoveResult moveResult = LevelProgress.Restart();
			FxController.Execute(moveResult);
		}

		public void OnQuestionPreDialogOk()
		{
			MoveResult moveResult = LevelProgress.MoveQuestionPreDialogOk();
			FxController.Execute(moveResult);
		}

		public void OnQuestionGoodResultClose()
		{
			// Both result panels close through QuestionOkClick, without the QuestionAnswered check
			// that OnQuestionOkButtonClick applies.
			MoveResult moveResult = LevelProgress.QuestionOkClick();
			FxController.Execute(moveResult);
		}

		public void OnQuestionBadResultClose()
		{
			MoveResult moveResult = LevelProgress.QuestionOkClick();
			FxController.Execute(moveResult);
		}

		// SettingsPanel
		public void OnSettingsOkButtonClick()
		{
			throw new ImpossibleHappenException();
		}

		public void OnSettingsSetSoundVolume(float volume)
		{
			// Volumes are written straight into the settings values; playback is not touched here.
			StateMachineData.SettingsManager.SoundVolume.Value = volume;
		}

		public void OnSettingsSetMusicVolume(float volume)
		{
			StateMachineData.SettingsManager.MusicVolume.Value = volume;
		}

		public void OnChangeFullscreen(bool fullscreen)
		{
			RenderHelper.RefreshResolution(fullscreen);
		}

		public void OnChangeCustomCursor(bool customCursor)
		{
			StateMachineData.CursorManager.UseCustomCursor = customCursor;
		}

		public void OnChangeDarkTheme(bool darkTheme)
		{
			// Stores the setting, then reapplies the theme to the light and the grid. The
			// constructor calls the same refresh so that a new level opens in the stored theme.
			StateMachineData.SettingsManager.DarkTheme.Value = darkTheme;
			RefreshDarkTheme();
		}

		public void OnSettingsDifficultyButtonClick()
		{
			// Hides settings and opens difficulty with the profile's current mode. The dim panel
			// stays visible.
			SettingsPanelGui.SetVisible(false);
			DifficultyPanelGui.Show(StateMachineData.ProfileManager.CurrentProfile.GameplayMode);
		}

		public void OnSettingsInstructionButtonClick()
		{
			HelpPanelGui.Show();
			SettingsPanelGui.SetVisible(false);
		}

		public void OnSettingsMainMenuButtonClick()
		{
			GameplayHelper.SetLevelMenuState(StateMachine, StateMachineData.ProfileManager);
		}

		public void OnSettingsBackButtonClick()
		{
			SettingsPanelGui.SetVisible(false);
			DimPanelGui.SetVisible(false, false);
			MoveResult moveResult = LevelProgress.CloseSettingsPanel();
			FxController.Execute(moveResult);
		}
		
		// HelpPanelGui

		public void OnHelpOkButtonClick()
		{
			SettingsPanelGui.SetVisible(true);
			HelpPanelGui.Hide();
		}

		// DifficultyPanel

		public void OnDifficultyWindowClose(GameplayMode gameplayMode)
		{
			// The old mode is read before SetGameplayMode so the two can be compared. An unchanged
			// mode returns to settings, while a new mode is applied to LevelProgress and the
			// player must confirm a restart or reject it.
			GameplayMode oldGameplayMode = StateMachineData.ProfileManager.CurrentProfile.GameplayMode;
			StateMachineData.ProfileManager.SetGameplayMode(gameplayMode);

			if (oldGameplayMode == gameplayMode)
			{
				SettingsPanelGui.SetVisible(true);
				DifficultyPanelGui.SetVisible(false);
			}
			else
			{
				LevelProgress.SetGameplayMode(gameplayMode);
				StateMachine.ShowDialoguePanel(StateMachineData.GetLocalizedText(LocalizedTextType.GameOverDescription),
					OnConfirmDifficulty, OnRejectDifficulty);
			}
		}

		/// <summary>
		/// Confirming restarts the level, then closes the dim and difficulty panels.
		/// </summary>
		private void OnConfirmDifficulty()
		{
			MoveResult moveResult = LevelProgress.Restart();
			FxController.Execute(moveResult);

			DimPanelGui.SetVisible(false, false);
			DifficultyPanelGui.SetVisible(false);
		}

		/// <summary>
		/// Rejecting closes the panels and tells LevelProgress that settings are closed, the same
		/// as the settings back button.
		/// </summary>
		private void OnRejectDifficulty()
		{
			DimPanelGui.SetVisible(false, false);
			DifficultyPanelGui.SetVisible(false);
			MoveResult moveResult = LevelProgress.CloseSettingsPanel();
			FxController.Execute(moveResult);
		}
		
		private void RefreshDarkTheme()
		{
			LightController.RefreshDarkTheme(); 
			MosaicGridManager.RefreshDarkTheme();
		}

		public void OnSelectLanguage(string languageId)
		{
			// Only the state machine's language is switched here; the panels are refreshed through
			// RefreshLocalization.
			StateMachine.SwitchLanguage(languageId);
		}
	}
}
