/*
 * Plays the visual side of each move. Execute queues every FxProcess a MoveResult yields, and
 * StartReady launches the pending ones whose dependencies have all left the Unfinished set. Start
 * maps each process type to a call on the grid, eye controller, panels, sound or state machine. It
 * returns an IFxObject when the effect takes time, and null when the effect is done at once.
 * OnUpdate ticks the running objects, retires the finished ones, starts what they unblocked and
 * redraws the bonus bars. The public Refresh and Select methods redraw panels straight from
 * LevelProgress, outside the process queue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataBaseLib;
using UnityEngine;
using Utils;

namespace GameLogic
{
	// Plays the effects of every MoveResult of LevelProgress on the grid, the eye controller and the panels:
	// a process starts once the processes it waits on have finished, and lasts as long as its effect does.
	public class MosaicFxController
	{
		private readonly LevelProgress LevelProgress;
		private readonly LevelData LevelData;
		private readonly PaletteData PaletteData;
		private readonly MosaicGridManager MosaicGridManager;
		private readonly MosaicEyeController MosaicEyeController;
		private readonly MosaicSceneHierarchy MosaicSceneHierarchy;
		private readonly TargetManager TargetManager;
		private readonly MosaicRightPanelGui MosaicRightPanelGui;
		private readonly MosaicTopPanelGui MosaicTopPanelGui;
		private readonly WinResultPanelGui WinResultPanelGui;
		private readonly LoseResultPanelGui LoseResultPanelGui;
		private readonly QuestionPanelGui QuestionPanelGui;
		private readonly MosaicMessagePanelGui MosaicMessagePanelGui;
		private readonly IStateMachine StateMachine;

		/// <summary>
		/// Processes not yet started, kept in the order the MoveResult yielded them; StartReady
		/// scans them in this order.
		/// </summary>
		private readonly List<FxProcess> PendingList = new List<FxProcess>();
		/// <summary>
		/// Started processes whose effect object is still running, keyed by process so the process
		/// can leave Unfinished when its object finishes.
		/// </summary>
		private readonly Dictionary<FxProcess, IFxObject> RunningMap = new Dictionary<FxProcess, IFxObject>();
		/// <summary>
		/// Every queued process stays here from Execute until its effect ends, whether pending or
		/// running. A dependency counts as done exactly when it is absent, so one that was never
		/// queued never blocks.
		/// </summary>
		private readonly HashSet<FxProcess> Unfinished = new HashSet<FxProcess>();

		public MosaicFxController(LevelProgress levelProgress, PaletteData paletteData, MosaicGridManager mosaicGridManager, MosaicEyeController mosaicEyeController,
			MosaicSceneHierarchy mosaicSceneHierarchy, TargetManager targetManager, MosaicRightPanelGui mosaicRightPanelGui, MosaicTopPanelGui mosaicTopPanelGui,
			WinResultPanelGui winResultPanelGui, LoseResultPanelGui loseResultPanelGui, QuestionPanelGui questionPanelGui, MosaicMessagePanelGui mosaicMessagePanelGui,
			IStateMachine stateMachine)
		{
			LevelProgress = levelProgress;
			LevelData = levelProgress.LevelData;
			PaletteData = paletteData;
			MosaicGridManager = mosaicGridManager;
			MosaicEyeController = mosaicEyeController;
			MosaicSceneHierarchy = mosaicSceneHierarchy;
			TargetManager = targetManager;
			MosaicRightPanelGui = mosaicRightPanelGui;
			MosaicTopPanelGui = mosaicTopPanelGui;
			WinResultPanelGui = winResultPanelGui;
			LoseResultPanelGui = loseResultPanelGui;
			QuestionPanelGui = questionPanelGui;
			MosaicMessagePanelGui = mosaicMessagePanelGui;
			StateMachine = stateMachine;
		}

		/// <summary>
		/// Queues the move's processes and starts at once those that are ready, so instant effects
		/// apply in this call rather than on the next frame.
		/// </summary>
		public void Execute(MoveResult moveResult)
		{
			// An unable move still plays the error sound and still queues whatever processes it
			// yields.
			if (moveResult.Unable)
			{
				SoundManager.Instance.Play(SoundType.ButtonError);
			}
			// All processes are added before StartReady runs, so a dependency that comes later in
			// the traversal is already in Unfinished and still holds its dependents back.
			foreach (var fxProcess in moveResult.TraverseFxProcess())
			{
				PendingList.Add(fxProcess);
				Unfinished.Add(fxProcess);
			}
			StartReady();
		}

		public void OnUpdate(float elapse)
		{
			// The snapshot is needed because finished entries are removed inside the loop, and a
			// Dictionary cannot be modified while it is enumerated.
			foreach (var pair in RunningMap.ToList())
			{
				pair.Value.OnUpdate(elapse);
				// A finished object leaves both collections, and this is what lets its dependents
				// start in the StartReady call below.
				if (pair.Value.Finished)
				{
					RunningMap.Remove(pair.Key);
					Unfinished.Remove(pair.Key);
				}
			}
			// Objects started here were not in the snapshot, so they get their first OnUpdate on
			// the next frame.
			StartReady();

			// the bonuses also charge with time, which no process reports
			RefreshAllBonus();
		}

		// Starts, in their order, the pending processes whose dependencies are all finished, until none is ready.
		private void StartReady()
		{
			bool started;
			// The scan repeats because an instant process leaves Unfinished and can unblock an
			// entry earlier in the list. For example, with pending [B waits on A, A], the first
			// pass skips B and runs A, the second pass starts B, and a third pass finds nothing. A
			// process that becomes a running object does not set started, because it stays in
			// Unfinished until OnUpdate.
			do
			{
				started = false;
				// Iterates over a copy because started entries are removed from PendingList during
				// the loop.
				foreach (var fxProcess in PendingList.ToList())
				{
					if (fxProcess.Dependencies.All(dependency => !Unfinished.Contains(dependency)))
					{
						PendingList.Remove(fxProcess);
						var fxObject = Start(fxProcess);
						// A null result, or an object that is already finished (such as a
						// DelayFxObject of 0), means the effect is over, so it never enters
						// RunningMap.
						if (fxObject != null && !fxObject.Finished)
						{
							RunningMap[fxProcess] = fxObject;
						}
						else
						{
							Unfinished.Remove(fxProcess);
							started = true;
						}
					}
				}
			}
			while (started);
		}

		/// <summary>
		/// Dispatches on the runtime type of the process. Cases that return null take effect
		/// immediately; the returned object decides how long dependents wait.
		/// </summary>
		private IFxObject Start(FxProcess fxProcess)
		{
			switch (fxProcess)
			{
				case TimeoutFxProcess timeout:
					return new DelayFxObject(timeout.Timeout);
				case StartMosaicFxProcess _:
					MosaicGridManager.RefreshClear();
					RefreshColorButtons();
					return null;
				// A restart rebuilds the group renders, hides both result panels and redraws every
				// panel from LevelProgress.
				case RestartMosaicFxProcess _:
					MosaicGridManager.GenerateGroupRender();
					WinResultPanelGui.SetVisible(false);
					LoseResultPanelGui.SetVisible(false);
					RefreshAll();
					return null;
				case MosaicSetStateFxProcess setState:
					MosaicEyeController.SetState(setState.State);
					return null;
				case MosaicSetStarCountFxProcess starCount:
					MosaicTopPanelGui.SetStarCount(starCount.StarCount);
					return null;
				case ShowCellFxProcess _:
					return ShowCells();
				case ShowGridFxProcess _:
					MosaicGridManager.ShowGrid();
					MosaicGridManager.ShowLineSpecular();
					return null;
				case ShowMessageFxProcess message:
					ShowMessage(message);
					return null;
				case SwitchColorFxProcess switchColor:
					MosaicGridManager.RefreshColorProgressRender();
					MosaicGridManager.MosaicGridCanvas.SetSelectedColor(switchColor.ColorIndex);
					return null;
				case SetColorButtonFlashFxProcess flash:
					MosaicGridManager.MosaicGridCanvas.SetFlashColor(flash.ColorIndex);
					return null;
				case ColorCompleteFxProcess colorComplete:
					MosaicGridManager.MosaicGridCanvas.SetColorCompleted(colorComplete.ColorIndex, true);
					return null;
				case RefreshCellFxProcess refreshCell:
					MosaicGridManager.RefreshCell(refreshCell.CellCoord, refreshCell.Animation, refreshCell.PlaySound);
					return null;
				case AddWaveFxProcess wave:
					MosaicGridManager.AddWave(wave.CellCoord, wave.Amplitude, wave.PositionModificatorType);
					return null;
				case AddGridShakeFxProcess _:
					MosaicGridManager.AddGridShake();
					return null;
				case AddExplosionFxProcess explosion:
					// The prefab path is built from the explosion type: a type X loads
					// "Gameplay/XPref". It is placed in the grid's local space at the cell, with
					// the same 4.5f argument that GetCellPosition uses.
					return new SimpleFxObject("Gameplay/" + explosion.ExplosionType + "Pref").Place(MosaicSceneHierarchy.GridGameObject, GridHelper.ToVector3Local(explosion.CellCoord, 4.5f));
				case AddElectroFxProcess electro:
					// Flies between the world positions of two cells, so it stays correct however
					// GridCenter is zoomed or panned.
					return new SimpleFxObject("Gameplay/ElectroPref", 0.3f).Fly(GetCellPosition(electro.FromCellCoord), GetCellPosition(electro.ToCellCoord));
				case BlastMoveFxProcess blastMove:
					return MosaicGridManager.BlastMove(blastMove.FromCellCoord, blastMove.ToCellCoord, blastMove.Dot, blastMove.BlastVector);
				case GroupCompleteFxProcess groupComplete:
					// Only completion plays an effect that dependents wait on; removing completion
					// is instant.
					if (groupComplete.Completed)
					{
						return MosaicGridManager.SetGroupCompletion(groupComplete.GroupProgress);
					}
					MosaicGridManager.RemoveGroupCompletion(groupComplete.GroupProgress);
					return null;
				case FigureCompleteFxProcess figureComplete:
					return MosaicGridManager.SetFigureCompletion(figureComplete.FigureProgress);
				case ShowGridResultFxProcess showGridResult:
					MosaicGridManager.ShowResult(showGridResult.Phase);
					return null;
				case FireworksFxProcess _:
					return new SimpleFxObject("Gameplay/FireworksPref", 2.0f).Place(MosaicSceneHierarchy.GridCenterGameObject, Vector3.zero);
				case UseEyeBonusFxProcess useEye:
					// The eye bonus flies from its panel button to the target cell, the reverse of
					// a picked bonus below.
					return new BonusFxObject(BonusType.Eye).Fly(MosaicRightPanelGui.GetBonusPosition(BonusType.Eye), GetCellPosition(useEye.CellCoord));
				case PickBonusFxProcess pickBonus:
					return new BonusFxObject(pickBonus.BonusType).Fly(GetCellPosition(pickBonus.CellCoord), MosaicRightPanelGui.GetBonusPosition(pickBonus.BonusType));
				case RefreshBonusFxProcess refreshBonus:
					MosaicRightPanelGui.RefreshBonus(refreshBonus.BonusType, refreshBonus.BonusState);
					return null;
				case RefreshBonusSelectionFxProcess bonusSelection:
					SelectBonus(bonusSelection.BonusType);
					return null;
				case RefreshPanelFxProcess refreshPanel:
					RefreshPanel(refreshPanel.BonusType, refreshPanel.Value);
					return null;
				case PlayMusicFxProcess playMusic:
					SoundManager.Instance.PlayMusic(playMusic.MusicType);
					return null;
				case GameLoseFxProcess _:
					LoseResultPanelGui.SetVisible(true);
					return null;
				case GameWinFxProcess gameWin:
					WinResultPanelGui.Show(gameWin.StarCount, gameWin.MoneyBefore, gameWin.MoneyAfter, gameWin.ExistMoneyReward);
					return null;
				case ShowQuestionPreDialogFxProcess _:
					QuestionPanelGui.ShowPreDialog();
					return null;
				case ShowQuestionFxProcess showQuestion:
					QuestionPanelGui.ShowQuestion(showQuestion.QuestionNumber);
					return null;
				case QuestionSetButtonSelectedFxProcess answerSelected:
					QuestionPanelGui.SetAnswerSelected(answerSelected.AnswerIndex);
					return null;
				case QuestionSetButtonStateFxProcess answerState:
					QuestionPanelGui.SetAnswerState(answerState.AnswerIndex, answerState.State);
					return null;
				case QuestionResultFxProcess _:
					QuestionPanelGui.ShowResult();
					return null;
				case QuestionResultMessageFxProcess resultMessage:
					QuestionPanelGui.ShowResultMessage(resultMessage.Correct);
					return null;
				case HideQuestionFxProcess _:
					QuestionPanelGui.Hide();
					return null;
				// Any FxProcess subclass without a case here throws when it is started, so each
				// new process type needs a case.
				default:
					throw new Exception(string.Format("Unknown fxProcess {0}", fxProcess.GetType().Name.Envelope()));
			}
		}

		// The empty cells fly in from the centre, diagonal by diagonal.
		private IFxObject ShowCells()
		{
			// Centre in row and column units: a 5 by 7 grid gives (2, 3).
			var center = new Vector2((LevelData.LevelGrid.RowCount - 1) / 2f, (LevelData.LevelGrid.ColumnCount - 1) / 2f);
			var lastTimeout = 0f;
			foreach (var cellCoord in LevelData.LevelGrid)
			{
				// The delay grows by 0.03 per step of Row + Column, so cells on one anti-diagonal
				// appear together; cell (2, 3) waits 0.15.
				var timeout = (cellCoord.Row + cellCoord.Column) * 0.03f;
				// The centre cell of an odd-sized grid gets a zero shift, and Unity normalizes a
				// zero vector to zero.
				var shift = new Vector2(cellCoord.Row, cellCoord.Column) - center;
				MosaicGridManager.ShowEmptyCell(cellCoord, shift.normalized, timeout);
				lastTimeout = Mathf.Max(lastTimeout, timeout);
			}
			// Dependents wait only until the last cell has started appearing, not until it has
			// finished. In a 5 by 7 grid, cell (4, 6) gives 0.3.
			return new DelayFxObject(lastTimeout);
		}

		private void ShowMessage(ShowMessageFxProcess message)
		{
			// Text goes to the message panel; any other type opens a dialogue through the state
			// machine.
			if (message.Type == ShowMessageFxProcess.MessageType.Text)
			{
				MosaicMessagePanelGui.Show(message.LocalizedTextType);
			}
			else
			{
				// the dialogue's OK only closes it
				StateMachine.ShowDialoguePanel(StateMachine.GetLocalizedText(message.LocalizedTextType), () => { });
			}
		}

		private Vector3 GetCellPosition(Index2<LevelGrid> cellCoord)
		{
			// Converts a cell to world space through Grid's transform, so fly effects between
			// cells and the right panel share coordinates.
			return MosaicSceneHierarchy.GridGameObject.transform.TransformPoint(GridHelper.ToVector3Local(cellCoord, 4.5f));
		}

		/// <summary>
		/// Heart sets the life text; every other bonus type sets money.
		/// </summary>
		private void RefreshPanel(BonusType bonusType, int value)
		{
			if (bonusType == BonusType.Heart)
			{
				MosaicRightPanelGui.SetLife(value);
			}
			else
			{
				MosaicRightPanelGui.SetMoney(value);
			}
		}

		// A colour the level's rules do not use has no button (in Easy mode only the first colour is played).
		private void RefreshColorButtons()
		{
			foreach (var colorProgress in LevelProgress.ColorProgressList)
			{
				// A colour is shown only if at least one of its rows has a group. A hidden button
				// never shows the completed mark.
				var visible = colorProgress.RowProgressList.Any(lineProgress => lineProgress.GroupProgressList.Any());
				// Each slot's colour is looked up in the palette through the level's
				// ColorCrystalArray entry for that slot.
				var color = PaletteData.GetColor(LevelData.ColorCrystalArray[colorProgress.ColorIndex]);
				MosaicGridManager.MosaicGridCanvas.SetColorButton(colorProgress.ColorIndex, color, visible, visible && colorProgress.Completed);
			}
			// The selection is set after the buttons so that it reflects
			// LevelProgress.SelectedColorIndex.
			MosaicGridManager.MosaicGridCanvas.SetSelectedColor(LevelProgress.SelectedColorIndex);
		}

		/// <summary>
		/// Redraws the mode, colour buttons, bonuses, selected bonus, life, money and stars from
		/// the current LevelProgress, without queuing any process.
		/// </summary>
		public void RefreshAll()
		{
			MosaicGridManager.RefreshColorProgressRender();
			RefreshMosaicMode();
			RefreshColorButtons();
			RefreshAllBonus();
			// SelectBonus also clears the hover previews left on the grid.
			SelectBonus(LevelProgress.SelectedBonusType);
			RefreshPanel(BonusType.Heart, LevelProgress.Life);
			RefreshPanel(BonusType.Money, LevelProgress.Money);
			MosaicTopPanelGui.SetStarCount(LevelProgress.StarCount);
		}

		public void RefreshAllBonus()
		{
			foreach (var pair in LevelProgress.BonusState)
			{
				MosaicRightPanelGui.RefreshBonus(pair.Key, pair.Value);
			}
		}

		public void RefreshMosaicMode()
		{
			MosaicGridManager.MosaicGridCanvas.SetMode(LevelProgress.ClickMode);
		}

		/// <summary>
		/// Switching the bonus clears the shaken cells and hides the target, so no preview of the
		/// previous bonus remains.
		/// </summary>
		public void SelectBonus(BonusType bonusType)
		{
			MosaicRightPanelGui.SetSelectedBonus(bonusType);
			MosaicGridManager.ResetShakedCell();
			TargetManager.Hide();
		}

		// Called every hovered frame: Fill and Blast shake the cells they would move, Area shows its frame.
		public void SetShakedCell(BonusType bonusType, Index2<LevelGrid> cellCoord)
		{
			switch (bonusType)
			{
				case BonusType.Fill:
					// Fill shakes only the hovered cell itself, as a zero offset.
					MosaicGridManager.SetShakedCell(cellCoord, new[] { new IndexDelta2<LevelGrid>(0, 0) });
					break;
				case BonusType.Blast:
					// The Blast pattern depends on the Blast bonus's current BonusLevelType, so
					// the preview grows as the bonus levels up.
					MosaicGridManager.SetShakedCell(cellCoord, GameplayHelper.GetBlastCellList(LevelProgress.BonusState[BonusType.Blast].BonusLevelType));
					break;
				case BonusType.Area:
					TargetManager.Show(cellCoord);
					break;
				default:
					// Any other bonus type clears the shake; Area and this case leave the target
					// as it is.
					MosaicGridManager.ResetShakedCell();
					break;
			}
		}

		public void HideAllExceptPicture()
		{
			MosaicGridManager.HideAllExceptPicture();
			MosaicEyeController.SetVisible(false);
		}

		public void ShowAll()
		{
			MosaicGridManager.ShowAll();
			MosaicEyeController.SetVisible(true);
		}

		// A pause in the chain of processes.
		private class DelayFxObject : IFxObject
		{
			/// <summary>
			/// Remaining delay, lowered by each elapse.
			/// </summary>
			private float Time;

			public DelayFxObject(float time)
			{
				Time = time;
			}

			public bool Finished
			{
				// The delay counts as finished at zero or below, so a delay of 0 is finished as
				// soon as it is created.
				get { return Time <= 0; }
			}

			public void OnUpdate(float elapse)
			{
				Time -= elapse;
			}
		}
	}
}
