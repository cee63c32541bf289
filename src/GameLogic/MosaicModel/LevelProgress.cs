/*
 * Holds the state of one nonogram-style mosaic level and applies every player action to it. Each
 * action mutates the model at once and returns a MoveResult of effect processes, ordered with
 * StartAfter, for the view to play. Opened cells are shared by all colors, while each
 * ColorProgress keeps its own dot and mistake maps plus its row, column, group and figure
 * completion flags. A move changes cells first, then runs the completion checks. Those checks may
 * auto-dot cells, switch the selected color, or end the game through CheckGameComplete. Clear
 * rebuilds the state, and Init or Restart must follow it to emit the opening effects and enter
 * Gameplay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataBaseLib;
using UnityEngine;
using Utils;

namespace GameLogic
{
	public class LevelProgress
	{
		/// <summary>
		/// Delay in seconds between successive cells of one move. Each opened cell, or each cell
		/// auto-dotted by a completed line or color, waits one more step: the third cell waits 0.10
		/// s.
		/// </summary>
		private const float MoveTimeout = 0.05f;
		/// <summary>
		/// Delay per ring of the Fill bonus spread: a cell reached at iteration 2 starts after 0.30
		/// s.
		/// </summary>
		private const float FillMoveTimeout = 0.15f;

		/// <summary>
		/// Of these, the code assigns State to Start, Gameplay, Win, Lose, QuestionPre,
		/// QuestionShow and QuestionAnswered. SettingsPanel is only sent to the view through
		/// MosaicSetStateFxProcess and never stored in State.
		/// </summary>
		public enum StateType
		{
			Start,
			Gameplay,
			Win,
			Lose,
			QuestionPre,
			QuestionShow,
			QuestionAnswered,
			SettingsPanel
		}
		
		/// <summary>
		/// Mode currently in force. It starts as Unsellected so that the first
		/// RefreshLevelDataFilter sees a change and builds the filter and group lists.
		/// </summary>
		public GameplayMode GameplayMode;
		/// <summary>
		/// Pending mode. It is applied only when Clear runs, so SetGameplayMode takes effect on the
		/// next restart.
		/// </summary>
		private GameplayMode GameplayModeAfterRestart;
		
		public readonly System.Random Random;
		public readonly DataBaseLib.DataBase DataBase;
		public readonly IMosaicProfileManager ProfileManager;

		public readonly LevelData LevelData;
		public readonly LevelNumber LevelNumber;
		/// <summary>
		/// One progress record per color slot, each holding that color's dot and mistake maps and
		/// line, group and figure completion.
		/// </summary>
		public readonly Array1<LevelColorSlot, ColorProgress> ColorProgressList;
		/// <summary>
		/// Open flags shared by all colors. An opened cell counts as revealed in every color's
		/// lines.
		/// </summary>
		public readonly Array2<LevelGrid, bool> CellOpened;
		/// <summary>
		/// Bonus lying on each cell. Unknown means no bonus, and a picked bonus is reset to
		/// Unknown.
		/// </summary>
		public readonly Array2<LevelGrid, BonusType> CellBonusType;
		public readonly BonusLevelType LifeBonusLevelType;
		/// <summary>
		/// Charge state of the four usable bonuses (Eye, Area, Fill, Blast). Entries are replaced
		/// with clones rather than changed in place.
		/// </summary>
		public readonly Dictionary<BonusType, BonusState> BonusState = new Dictionary<BonusType, BonusState>();
		/// <summary>
		/// Coins granted per Money pickup, read from the sublevel table at construction.
		/// </summary>
		private readonly int CoinMoney;

		public readonly bool ExistMoneyReward;
		
		public ILevelDataFilter LevelDataFilter;
		
		public ClickMode ClickMode;
		public Index1<LevelColorSlot> SelectedColorIndex;
		public BonusType SelectedBonusType;

		public int Money;
		public int Life;
		public int Mistake;
		public bool Completed;
		/// <summary>
		/// Question offered on a loss. It is set to null once shown, so a later loss in the same
		/// attempt goes straight to Lose.
		/// </summary>
		private QuestionNumber QuestionNumber;

		/// <summary>
		/// Cached so that CheckGameComplete can detect a change and emit a star update only when
		/// the count moves.
		/// </summary>
		public int StarCount;
		public StateType State;
		
		/// <summary>
		/// bonusLevelType must hold entries for Heart, Eye, Area, Fill and Blast, since each is
		/// read with the Dictionary indexer, which throws on a missing key. With init false the
		/// caller must call Init before play, because only Init or Restart sets State to Gameplay.
		/// </summary>
		public LevelProgress(LevelData levelData, LevelNumber levelNumber, Dictionary<BonusType, BonusLevelType> bonusLevelType, bool init, GameplayMode gameplayMode, IMosaicProfileManager profileManager, DataBase dataBase)
		{
			// Unsellected is rejected because RefreshLevelDataFilter has no filter for it, and it
			// is the sentinel used to force the first rebuild.
			if (gameplayMode == GameplayMode.Unsellected)
			{
				throw new Exception();
			}
			
			// Deliberately differs from GameplayModeAfterRestart, so that Clear's
			// RefreshLevelDataFilter creates LevelDataFilter and the group lists on first use.
			GameplayMode = GameplayMode.Unsellected;

			GameplayModeAfterRestart = gameplayMode;
			DataBase = dataBase;
			ProfileManager = profileManager;
			Random = new System.Random();
			LevelData = levelData;
			LevelNumber = levelNumber;
			LifeBonusLevelType = bonusLevelType[BonusType.Heart];
			var totalBonusFillTimeSecond = GameplayHelper.GetTotalBonusFillTimeSecond(gameplayMode);
			BonusState.Add(BonusType.Eye, new BonusState(BonusType.Eye, bonusLevelType[BonusType.Eye], 0, totalBonusFillTimeSecond));
			BonusState.Add(BonusType.Area, new BonusState(BonusType.Area, bonusLevelType[BonusType.Area], 0, totalBonusFillTimeSecond));
			BonusState.Add(BonusType.Fill, new BonusState(BonusType.Fill, bonusLevelType[BonusType.Fill], 0, totalBonusFillTimeSecond));
			BonusState.Add(BonusType.Blast, new BonusState(BonusType.Blast, bonusLevelType[BonusType.Blast], 0, totalBonusFillTimeSecond));
			CoinMoney = DataBaseHelper.GetSublevelTable(DataBase, levelNumber.Sublevel).Coin;
			ExistMoneyReward = profileManager.ExistMoneyReward(LevelNumber);
			ColorProgressList = new Array1<LevelColorSlot, ColorProgress>(SetInfoHelper.LevelColorSlot);
			// Every color slot gets its own progress over the full grid, even colors that never
			// appear in a given line.
			foreach (var colorIndex in ColorProgressList.TraverseIndex())
			{
				ColorProgressList.Set(colorIndex, new ColorProgress(colorIndex, levelData.LevelGrid, levelData));
			}
			CellOpened = new Array2<LevelGrid, bool>(LevelData.LevelGrid);
			CellBonusType = new Array2<LevelGrid, BonusType>(LevelData.LevelGrid);
			// Clear needs the arrays and color progress above to exist, since it resets them and
			// generates bonuses onto CellBonusType.
			Clear();
			if (init)
			{
				Init();
			}
		}

		/// <summary>
		/// Resets the level to a fresh attempt. The filter refresh must come first because
		/// GenerateBonus and the group lists read LevelDataFilter. Stars come out as 3 because
		/// Mistake is zeroed just before. A new question is drawn, so each attempt can offer one.
		/// </summary>
		private void Clear()
		{
			RefreshLevelDataFilter();
			
			State = StateType.Start;
			Life = GameplayHelper.GetLifeCount(LifeBonusLevelType);
			Mistake = 0;
			Money = 0;
			// The lowest color slot is selected at start. CheckColorProgressComplete moves the
			// selection later when that color finishes.
			SelectedColorIndex = SetInfoHelper.LevelColorSlot.MinIndex;
			StarCount = GetStarCount();
			QuestionNumber = ProfileManager.GetRandomQuestion();
			GenerateBonus();

			// Every cell is closed again. Dots and mistakes are per color and are cleared in the
			// loop below.
			foreach (var cellCoord in CellOpened.TraverseIndex())
			{
				CellOpened.Set(cellCoord, false);
			}

			// Only completion flags are reset here. The group lists themselves are rebuilt only
			// when the mode changes in RefreshLevelDataFilter.
			foreach (var colorProgress in ColorProgressList)
			{
				colorProgress.Completed = false;

				foreach (var cellCoord in colorProgress.CellMistake.TraverseIndex())
				{
					colorProgress.CellMistake.Set(cellCoord, false);
					colorProgress.CellDot.Set(cellCoord, false);
				}

				foreach (var lineProgress in colorProgress.RowProgressList)
				{
					lineProgress.Completed = false;

					foreach (var groupProgress in lineProgress.GroupProgressList)
					{
						groupProgress.Completed = false;
					}
				}
				
				foreach (var lineProgress in colorProgress.ColumnProgressList)
				{
					lineProgress.Completed = false;
					
					foreach (var groupProgress in lineProgress.GroupProgressList)
					{
						groupProgress.Completed = false;
					}
				}

				foreach (var figureProgress in colorProgress.FigureProgressList)
				{
					figureProgress.Completed = false;
				}
			}
			
			// The Eye bonus starts each attempt charged, while Area, Fill and Blast start empty
			// and fill through pickups and OnUpdate.
			BonusState[BonusType.Eye] = BonusState[BonusType.Eye].CloneFill();
			BonusState[BonusType.Area] = BonusState[BonusType.Area].CloneEmpty();
			BonusState[BonusType.Fill] = BonusState[BonusType.Fill].CloneEmpty();
			BonusState[BonusType.Blast] = BonusState[BonusType.Blast].CloneEmpty();
		}

		/// <summary>
		/// Scatters bonuses over cells whose logic color is not empty. Placement runs in order:
		/// money first (only when the level still grants a money reward), then 3 hearts, then 16
		/// bonuses of random usable types. Each draw is guarded by Any, so an empty candidate list
		/// places nothing.
		/// </summary>
		private void GenerateBonus()
		{
			foreach (var cellCoord in CellBonusType.TraverseIndex())
			{
				CellBonusType.Set(cellCoord, BonusType.Unknown);
			}
			
			var notEmptyCellCoordList = LevelData.LevelGrid.Where(cellCoord => GameplayHelper.NotEmptyColor(LevelDataFilter.GetColorLogic(cellCoord))).ToList();

			// Integer division turns the level's money total into a count of coin pickups. For
			// example, 100 money at 25 per coin places 4 Money bonuses.
			var moneyCount = (DataBaseHelper.GetLevelMoney(DataBase, LevelNumber) / DataBaseHelper.GetSublevelTable(DataBase, LevelNumber.Sublevel).Coin);
			if (ExistMoneyReward)
			{
				foreach (var index in Helper.Traverse(moneyCount))
				{
					if (notEmptyCellCoordList.Any())
					{
						var cellCoord = notEmptyCellCoordList.PeekRandom(Random);
						CellBonusType.Set(cellCoord, BonusType.Money);
					}
				}
			}

			foreach (var index in Helper.Traverse(3))
			{
				if (notEmptyCellCoordList.Any())
				{
					var cellCoord = notEmptyCellCoordList.PeekRandom(Random);
					CellBonusType.Set(cellCoord, BonusType.Heart);
				}
			}

			var bonusTypeList = SetInfoHelper.OnlyBonusType;
			
			foreach (var index in Helper.Traverse(16))
			{
				if (notEmptyCellCoordList.Any())
				{
					var cellCoord = notEmptyCellCoordList.PeekRandom(Random);
					var bonusType = bonusTypeList.GetRandom(Random);
					CellBonusType.Set(cellCoord, bonusType);
				}
			}
		}

		/// <summary>
		/// Starts a new attempt with a fresh MoveResult. The overload below lets QuestionOkClick
		/// append restart effects to a result it already holds.
		/// </summary>
		public MoveResult Restart()
		{
			MoveResult moveResult = new MoveResult();
			return Restart(moveResult);
		}

		/// <summary>
		/// Restart shows no start message and links no grid intro, because InitNewGame gets a null
		/// predecessor and effects disabled. Lines empty of a color are still auto-completed
		/// silently. The Gameplay state effect waits for the restart effect.
		/// </summary>
		public MoveResult Restart(MoveResult moveResult)
		{
			Clear();
			InitNewGame(moveResult, null, false);
			var restartMosaicFxProcess = moveResult.Add(new RestartMosaicFxProcess());
			State = StateType.Gameplay;
			var mosaicSetStateFxProcess = moveResult.Add(new MosaicSetStateFxProcess(StateType.Gameplay));
			mosaicSetStateFxProcess.StartAfter(restartMosaicFxProcess);
			return moveResult;
		}

		/// <summary>
		/// Builds the opening sequence: start effect, Start state, a 0.5 s pause, cell reveal, then
		/// grid reveal. Line initialization and the start message hang off the grid reveal. The
		/// final Gameplay state effect waits for every effect added before it.
		/// </summary>
		public MoveResult Init()
		{
			MoveResult moveResult = new MoveResult();
			var startMosaicFxProcess = moveResult.Add(new StartMosaicFxProcess());
			var mosaicSetStateFxProcess1 = moveResult.Add(new MosaicSetStateFxProcess(StateType.Start));
			var timeoutFxProcess = moveResult.Add(new TimeoutFxProcess(0.5f, FxProcess.GroupType.ShowGrid));
			var showCellFxProcess = moveResult.Add(new ShowCellFxProcess());
			var showGridFxProcess = moveResult.Add(new ShowGridFxProcess());
			showCellFxProcess.StartAfter(timeoutFxProcess);
			showGridFxProcess.StartAfter(showCellFxProcess);
			InitNewGame(moveResult, showGridFxProcess, true);
			State = StateType.Gameplay;
			var mosaicSetStateFxProcess2 = moveResult.Add(new MosaicSetStateFxProcess(StateType.Gameplay));
			mosaicSetStateFxProcess2.StartAfter(moveResult.TraverseFxProcess());
			return moveResult;
		}

		/// <summary>
		/// fxProcess, when not null, is the predecessor for the star display and for auto-dot
		/// effects of empty lines. enableFx controls whether those auto-dots and the start message
		/// are shown at all.
		/// </summary>
		private void InitNewGame(MoveResult moveResult, FxProcess fxProcess, bool enableFx)
		{
			var mosaicSetStarCountFxProcess = moveResult.Add(new MosaicSetStarCountFxProcess(StarCount));
			if (fxProcess != null)
			{
				mosaicSetStarCountFxProcess.StartAfter(fxProcess);
			}
			foreach (var colorIndex in SetInfoHelper.LevelColorSlot)
			{
				InitColorProgress(ColorProgressList.Get(colorIndex), moveResult, fxProcess, enableFx);
			}
			ShowStartMessage(moveResult, enableFx);
		}

		/// <summary>
		/// Only the very first sublevel of the very first level gets the message box form. Every
		/// other level shows a plain text message. Both start after all effects already queued.
		/// </summary>
		private void ShowStartMessage(MoveResult moveResult, bool enableFx)
		{
			if (enableFx)
			{
				if (LevelNumber.Level == SetInfoHelper.LevelSet.MinIndex && LevelNumber.Sublevel == SetInfoHelper.SublevelSet.MinIndex)
				{
					var showMessageFxProcess = moveResult.Add(new ShowMessageFxProcess(ShowMessageFxProcess.MessageType.MessageBox, DataBaseLib.LocalizedTextType.T_00105));
					showMessageFxProcess.StartAfter(moveResult.TraverseFxProcess());
				}
				else
				{
					var showMessageFxProcess = moveResult.Add(new ShowMessageFxProcess(ShowMessageFxProcess.MessageType.Text, DataBaseLib.LocalizedTextType.T_00096));
					showMessageFxProcess.StartAfter(moveResult.TraverseFxProcess());
				}
			}
		}

		/// <summary>
		/// Recomputes this color's groups for every row and every column from the current filter's
		/// logic colors. Called whenever the mode changes.
		/// </summary>
		private void GenerateGroupColorProgress(ColorProgress colorProgress)
		{
			foreach (var row in LevelData.LevelGrid.LevelRow)
			{
				GenerateGroupLineProgress(colorProgress.ColorIndex, colorProgress.RowProgressList.Get(row), GetRowLine(row));
			}
			foreach (var column in LevelData.LevelGrid.LevelColumn)
			{
				GenerateGroupLineProgress(colorProgress.ColorIndex, colorProgress.ColumnProgressList.Get(column), GetColumnLine(column));
			}
		}

		/// <summary>
		/// At level start, lines containing no cells of this color are completed and fully dotted
		/// straight away. Effects are shown only for the selected color and only when enableFx is
		/// set. The color itself may then complete with no effects.
		/// </summary>
		private void InitColorProgress(ColorProgress colorProgress, MoveResult moveResult, FxProcess fxProcess, bool enableFx)
		{
			foreach (var row in LevelData.LevelGrid.LevelRow)
			{
				// Effects are emitted only for the selected color. Other colors still get their
				// dots set in the model.
				CheckRowCompleteIfEmpty(colorProgress, row, moveResult, fxProcess, colorProgress.ColorIndex == SelectedColorIndex && enableFx);
			}

			foreach (var column in LevelData.LevelGrid.LevelColumn)
			{
				CheckColumnCompleteIfEmpty(colorProgress, column, moveResult, fxProcess, colorProgress.ColorIndex == SelectedColorIndex && enableFx);
			}

			CheckColorProgressCompleteIfEmpty(colorProgress);
		}

		/// <summary>
		/// Yields the logic color of each cell in the row, then one extra empty color. The trailing
		/// empty color closes a group that runs to the last column.
		/// </summary>
		private IEnumerable<Index1<LevelColorSlot>> GetRowLine(Index1<LevelRow> row)
		{
			foreach (var column in LevelData.LevelGrid.LevelColumn)
			{
				yield return LevelDataFilter.GetColorLogic(LevelData.LevelGrid.GetIndex(row, column));
			}

			yield return LevelColorSlot.EmptyColor();
		}
		
		/// <summary>
		/// Same as GetRowLine but down a column, again with a trailing empty color to close a final
		/// group.
		/// </summary>
		private IEnumerable<Index1<LevelColorSlot>> GetColumnLine(Index1<LevelColumn> column)
		{
			foreach (var row in LevelData.LevelGrid.LevelRow)
			{
				yield return LevelDataFilter.GetColorLogic(LevelData.LevelGrid.GetIndex(row, column));
			}

			yield return LevelColorSlot.EmptyColor();
		}

		/// <summary>
		/// Splits a line into runs of currentColorIndex. When a run starts it records firstPos. On
		/// the first different color it adds a group of length i - firstPos and advances
		/// groupIndex. Example for colors A,A,B,A plus the trailing empty: groups (length 2 at 0,
		/// index 0) and (length 1 at 3, index 1), and both get GroupCount 2.
		/// </summary>
		private void GenerateGroupLineProgress<T1>(Index1<LevelColorSlot> currentColorIndex, LineProgress<T1> lineProgress, IEnumerable<Index1<LevelColorSlot>> line)
		{
			var needEnable = false;
			int firstPos = -1;
			int groupIndex = 0;
			lineProgress.GroupProgressList.Clear();
			foreach (var pair in line.TraverseWithIndex())
			{
				var colorIndex = pair.Object;
				int i = pair.Index;
				if (!needEnable)
				{
					if (colorIndex.IsEqual(currentColorIndex))
					{
						needEnable = true;
						firstPos = i;
					}
				}
				else
				{
					if (colorIndex.NotEqual(currentColorIndex))
					{
						lineProgress.GroupProgressList.Add(new GroupProgress(i - firstPos, firstPos, lineProgress.LineType, lineProgress.Index.Value, groupIndex));
						++groupIndex;
						needEnable = false;
					}
				}
			}

			// GroupCount is known only after the whole line is scanned, so it is filled in
			// afterwards.
			foreach (var groupProgress in lineProgress.GroupProgressList)
			{
				groupProgress.GroupCount = groupIndex;
			}
		}

		/// <summary>
		/// The Boolean reports whether a cell move was actually made. If the bot wants another
		/// color, this call only switches to it and returns false, so the caller must call again to
		/// play the cell.
		/// </summary>
		public Cortege2<bool, MoveResult> MakeMove(BotMove botMove)
		{
			if (SelectedColorIndex != botMove.SelectedColorIndex)
			{
				return new Cortege2<bool, MoveResult>(false, SwitchColor(botMove.SelectedColorIndex));
			}

			MoveResult moveResult = MakeMove(new[] { botMove.CellCoord }, botMove.ClickMode);

			// A bot move is expected to be deduced, so any mistake it causes raises an exception
			// rather than costing the level.
			if (moveResult.MistakeCount > 0)
			{
				throw new System.Exception("BOT MISTAKE !");
			}
			
			return new Cortege2<bool, MoveResult>(true, moveResult);
		}

		/// <summary>
		/// Forces a win with the chosen star count by setting Mistake to the value GetStarCount
		/// maps to it: 1 star is Mistake 100 with Life 1, 2 stars is Mistake 1, and 3 stars is
		/// Mistake 0. Any other star value leaves Mistake unchanged. It acts only in the Gameplay
		/// state, because CheckGameComplete checks State.
		/// </summary>
		public MoveResult CheatCompleteWin(int star)
		{
			MoveResult moveResult = new MoveResult();
			Completed = true;

			switch (star)
			{
				case 1:
					Mistake = 100;
					break;
				case 2:
					Mistake = 1;
					break;
				case 3:
					Mistake = 0;
					break;
			}
			
			Life = 1;
			CheckGameComplete(moveResult);
			return moveResult;
		}

		/// <summary>
		/// Life -1 makes CompletedLose true. CheckGameComplete tests the loss before the win, so
		/// setting Completed does not turn this into a win, and a pending question still leads to
		/// QuestionPre.
		/// </summary>
		public MoveResult CheatCompleteLose()
		{
			MoveResult moveResult = new MoveResult();
			Completed = true;
			Life = -1;
			CheckGameComplete(moveResult);
			return moveResult;
		}

		/// <summary>
		/// Changes only the selection. The flash check then recomputes which color button, if any,
		/// should hint the player.
		/// </summary>
		public MoveResult SwitchColor(Index1<LevelColorSlot> colorIndex)
		{
			SelectedColorIndex = colorIndex;
			MoveResult moveResult = new MoveResult();
			moveResult.Add(new SwitchColorFxProcess(colorIndex, false, FxProcess.GroupType.SwitchColor));
			CheckColorButtonFlash(moveResult);
			return moveResult;
		}

		/// <summary>
		/// Applies whichever bonus is selected. The centerCellCoord is ignored by Eye. A selection
		/// of Unknown, Heart or Money throws, so callers must have an Eye, Area, Fill or Blast
		/// bonus selected.
		/// </summary>
		public MoveResult MakeMoveBonus(Index2<LevelGrid> centerCellCoord)
		{
			switch (SelectedBonusType)
			{
				case BonusType.Eye:
					return MakeMoveEye();
				case BonusType.Area:
					return MakeMoveArea(centerCellCoord);
				case BonusType.Fill:
					return MakeMoveFill(centerCellCoord);
				case BonusType.Blast:
					return MakeMoveBlast(centerCellCoord);
				default:
					throw new Exception(SelectedBonusType.ToString());
			}
		}
		
		/// <summary>
		/// Opens up to eyeCellCount random unopened cells of the selected color, without any risk
		/// of mistakes. The candidate list is rebuilt on every iteration, so a cell opened earlier
		/// is never drawn again. If the selected color finishes mid-loop,
		/// CheckColorProgressComplete switches SelectedColorIndex, and later draws come from the
		/// new color.
		/// </summary>
		private MoveResult MakeMoveEye()
		{
			var bonusState = BonusState[BonusType.Eye];
			
			var eyeCellCount = GameplayHelper.GetEyeCellCount(bonusState.BonusLevelType);
			MoveResult moveResult = new MoveResult();
			
			// Nothing to reveal. The selection is cleared but the charge is kept (used is false),
			// and the result is flagged Unable.
			if (!LevelData.LevelGrid.Any(AvailableToOpen))
			{
				ResetBonusProgress(BonusType.Eye, moveResult, false);
				moveResult.Unable = true;
				return moveResult;
			}

			List<FxProcess> fxProcessList = new List<FxProcess>();
			
			foreach (var index in Helper.Traverse(eyeCellCount))
			{
				// Method group resolution picks the AvailableToOpen(Index2) overload, which tests
				// the logic color against the current selection.
				var notEmptyCellCoordList = LevelData.LevelGrid.Where(AvailableToOpen).ToList();
				
				if (notEmptyCellCoordList.Any())
				{
					var randomCellCoord = notEmptyCellCoordList.GetRandom(Random);
					var levelChangeset = LevelChangeset.SetColor(randomCellCoord);
					levelChangeset.Apply(this);
					var useEyeBonusFxProcess = moveResult.Add(new UseEyeBonusFxProcess(randomCellCoord));
					var refreshCellFxProcess = moveResult.Add(new RefreshCellFxProcess(randomCellCoord, true, true, FxProcess.GroupType.BonusCellOpen));
					var addWaveFxProcess = moveResult.Add(new AddWaveFxProcess(randomCellCoord, 0.4f, PositionModificatorType.Impact));
					var addExplosionFxProcess = moveResult.Add(new AddExplosionFxProcess(randomCellCoord, ExplosionType.PuzleWaveRed));
					refreshCellFxProcess.StartAfter(useEyeBonusFxProcess);
					addWaveFxProcess.StartAfter(useEyeBonusFxProcess);
					addExplosionFxProcess.StartAfter(useEyeBonusFxProcess);

					AddRefreshFxProcess(randomCellCoord, moveResult, useEyeBonusFxProcess);
					CheckCompleteCell(levelChangeset, moveResult, useEyeBonusFxProcess);
					fxProcessList.Add(useEyeBonusFxProcess);
				}
			}

			// The shake starts only after every cell's use effect, so it plays once for the whole
			// reveal.
			var addGridShakeFxProcess = moveResult.Add(new AddGridShakeFxProcess());
			addGridShakeFxProcess.StartAfter(fxProcessList);
			
			ResetBonusProgress(BonusType.Eye, moveResult, true);
			CheckColorButtonFlash(moveResult);
			return moveResult;
		}

		/// <summary>
		/// Reveals a pattern of cells around the center, given by the bonus level's offset list.
		/// Each eligible cell is opened if its logic color matches the selection and dotted
		/// otherwise, so the Area bonus never causes a mistake.
		/// </summary>
		private MoveResult MakeMoveArea(Index2<LevelGrid> centerCellCoord)
		{
			var bonusState = BonusState[BonusType.Area];
			
			MoveResult moveResult = new MoveResult();
			// Shared zero-delay anchor for all per-cell refreshes and completion effects of this
			// move.
			var timeoutFxProcess = moveResult.Add(new TimeoutFxProcess(0f, FxProcess.GroupType.CellOpenTimeout));
			// At least one offset cell must be eligible. Otherwise the result is Unable and,
			// unlike Eye, the bonus stays selected and charged.
			if (!GameplayHelper.GetAreaCellList(bonusState.BonusLevelType).Select(deltaCellCoord => centerCellCoord.Plus(deltaCellCoord)).Any(CanOpenAreaCell))
			{
				moveResult.Unable = true;
				return moveResult;
			}
			
			foreach (var deltaCellCoord in GameplayHelper.GetAreaCellList(bonusState.BonusLevelType))
			{
				var cellCoord = centerCellCoord.Plus(deltaCellCoord);
				
				if (CanOpenAreaCell(cellCoord))
				{
					var colorIndex = LevelDataFilter.GetColorLogic(cellCoord);
					
					var levelChangeset = colorIndex.IsEqual(SelectedColorIndex) ? LevelChangeset.SetColor(cellCoord) : LevelChangeset.SetDot(cellCoord, SelectedColorIndex);
					levelChangeset.Apply(this);
					var refreshCellFxProcess = moveResult.Add(new RefreshCellFxProcess(cellCoord, true, true, FxProcess.GroupType.BonusCellOpen));
					
					AddRefreshFxProcess(cellCoord, moveResult, timeoutFxProcess);
					CheckCompleteCell(levelChangeset, moveResult, timeoutFxProcess);
				}
			}

			moveResult.Add(new AddExplosionFxProcess(centerCellCoord, ExplosionType.PuzleWaveRed));
			moveResult.Add(new AddWaveFxProcess(centerCellCoord, 0.4f, PositionModificatorType.Wave));
			moveResult.Add(new AddGridShakeFxProcess());
			
			ResetBonusProgress(BonusType.Area, moveResult, true);
			CheckColorButtonFlash(moveResult);
			return moveResult;
		}

		/// <summary>
		/// Eligible means inside the grid, not yet opened, and not dotted for the selected color.
		/// Out-of-range offsets near the border are skipped this way.
		/// </summary>
		private bool CanOpenAreaCell(Index2<LevelGrid> cellCoord)
		{
			return LevelData.InRange(cellCoord) && !CellOpened.Get(cellCoord) && !ColorProgressList.Get(SelectedColorIndex).CellDot.Get(cellCoord);
		}

		/// <summary>
		/// Always deselects the bonus. When used, it swaps in an empty clone of the charge state
		/// and tells the bonus panel to refresh. The selection refresh is emitted in both cases.
		/// </summary>
		private void ResetBonusProgress(BonusType bonusType, MoveResult moveResult, bool used)
		{
			SelectedBonusType = BonusType.Unknown;
			
			if (used)
			{
				var newBonusState = BonusState[bonusType].CloneEmpty();
				BonusState[bonusType] = newBonusState;
				moveResult.Add(new RefreshBonusFxProcess(bonusType, newBonusState, false, FxProcess.GroupType.RefreshBonusPanel));
			}
			moveResult.Add(new RefreshBonusSelectionFxProcess(SelectedBonusType));
		}
		
		/// <summary>
		/// Spreads from an opened cell of the selected color through connected cells of that color,
		/// for up to iterationCount rings. Every reached cell that is neither opened nor dotted
		/// gets opened if it matches and dotted if not. The non-matching border therefore gets
		/// marked without mistakes.
		/// </summary>
		private MoveResult MakeMoveFill(Index2<LevelGrid> centerCellCoord)
		{
			var bonusState = BonusState[BonusType.Fill];
			
			MoveResult moveResult = new MoveResult();
			// The center must be inside the grid, opened, and of the selected logic color.
			// Otherwise the move is Unable and the bonus stays selected.
			if (!BonusAffectOnCell(centerCellCoord))
			{
				moveResult.Unable = true;
				return moveResult;
			}
			var iterationCount = GameplayHelper.GetFillIterationCount(bonusState.BonusLevelType);
			var colorProgress = ColorProgressList.Get(SelectedColorIndex);

			foreach (var cortege in GetFillCellCoordList(centerCellCoord, iterationCount, SelectedColorIndex))
			{
				var cellCoord = cortege.First;
				var previousCellCoord = cortege.Second;
				var iteration = cortege.Third;
				// Each ring is delayed by FillMoveTimeout times its iteration, so the spread plays
				// outward from the center.
				var timeoutFxProcess = moveResult.Add(new TimeoutFxProcess(FillMoveTimeout * iteration, FxProcess.GroupType.CellOpenTimeout));

				if (!CellOpened.Get(cellCoord))
				{
					if (!colorProgress.CellDot.Get(cellCoord))
					{
						var isEqual = LevelDataFilter.GetColorLogic(cellCoord).IsEqual(SelectedColorIndex);
						var levelChangeset = isEqual ? LevelChangeset.SetColor(cellCoord) : LevelChangeset.SetDot(cellCoord, SelectedColorIndex);
						levelChangeset.Apply(this);
						var refreshCellFxProcess = moveResult.Add(new RefreshCellFxProcess(cellCoord, true, true, FxProcess.GroupType.BonusCellOpen));
						refreshCellFxProcess.StartAfter(timeoutFxProcess);
						AddRefreshFxProcess(cellCoord, moveResult, timeoutFxProcess);
						CheckCompleteCell(levelChangeset, moveResult, timeoutFxProcess);
					}
				}

				// An arc is drawn from the cell that discovered this one, but only when this cell
				// ended up opened. Dotted border cells get no arc.
				if (iteration > 0)
				{
					if (CellOpened.Get(cellCoord))
					{
						var addElectroFxProcess = moveResult.Add(new AddElectroFxProcess(previousCellCoord, cellCoord));
						addElectroFxProcess.StartAfter(timeoutFxProcess);
					}
				}
			}

			moveResult.Add(new AddWaveFxProcess(centerCellCoord, 0.4f, PositionModificatorType.Wave));
			
			ResetBonusProgress(BonusType.Fill, moveResult, true);
			CheckColorButtonFlash(moveResult);
			return moveResult;
		}

		/// <summary>
		/// Moves opened and dotted cells from the blast area to random other places, then re-checks
		/// completion. All removals are applied before any placement, so a cell that falls back to
		/// its own position is removed and then restored.
		/// </summary>
		private MoveResult MakeMoveBlast(Index2<LevelGrid> centerCellCoord)
		{
			var bonusState = BonusState[BonusType.Blast];
			
			MoveResult moveResult = new MoveResult();
			var blastCoordList = GameplayHelper.GetBlastCellList(bonusState.BonusLevelType).Select(centerCellCoord.Plus).ToList();
			var blastMoveList = GenerateBlastMoveList(blastCoordList);
			if (!blastMoveList.Any())
			{
				moveResult.Unable = true;
				return moveResult;
			}

			foreach (var blastMove in blastMoveList)
			{
				var levelChangeset = blastMove.RemoveLevelChangeset;
				levelChangeset.Apply(this);
			}

			// Groups and lines that lost opened cells to the removal are marked incomplete again
			// before the cells are placed elsewhere.
			RefreshCompletionAll(moveResult, null);
			
			foreach (var blastMove in blastMoveList)
			{
				var levelChangeset = blastMove.SetLevelChangeset;
				levelChangeset.Apply(this);
				// Direction from the removed cell to the center, normalized in grid-local space.
				// For example, center (5,5) and removed (4,5) give (1,0).
				var direction = centerCellCoord.Minus(blastMove.RemoveLevelChangeset.CellCoord);
				var vector = GridHelper.CellCoordShiftToVector3Local(new Vector2(direction.Value1, direction.Value2)).normalized;
				var blastMoveFxProcess = moveResult.Add(new BlastMoveFxProcess(blastMove.RemoveLevelChangeset.CellCoord, blastMove.SetLevelChangeset.CellCoord, blastMove.SetLevelChangeset.ClickMode == ClickMode.SetDot, vector, FxProcess.GroupType.Blast));
				var addExplosionFxProcess = moveResult.Add(new AddExplosionFxProcess(blastMove.SetLevelChangeset.CellCoord, ExplosionType.PuzleWaveRed));
				addExplosionFxProcess.StartAfter(blastMoveFxProcess);
				CheckCompleteCell(blastMove.SetLevelChangeset, moveResult, blastMoveFxProcess);
			}

			moveResult.Add(new AddWaveFxProcess(centerCellCoord, 1f, PositionModificatorType.Wave));
			moveResult.Add(new AddGridShakeFxProcess());
			moveResult.Add(new AddExplosionFxProcess(centerCellCoord, ExplosionType.Explosion1));
			var addGridShakeFxProcess = moveResult.Add(new AddGridShakeFxProcess());
			// The closing shake waits for every Blast-group move effect.
			addGridShakeFxProcess.StartAfter(moveResult.TraverseFxProcess(FxProcess.GroupType.Blast));
			
			ResetBonusProgress(BonusType.Blast, moveResult, true);
			CheckColorButtonFlash(moveResult);
			return moveResult;
		}

		/// <summary>
		/// Plans the blast moves for cells the blast can affect, as judged by BonusAffectOnCell. An
		/// opened cell goes to a random unopened cell of the same visual color. A dotted cell goes
		/// to a random cell that can still be dotted. When no target is left, the cell maps to
		/// itself. Each chosen target is removed from the other kind's candidate list, so an open
		/// and a dot never land on the same cell.
		/// </summary>
		private List<BlastMove> GenerateBlastMoveList(IEnumerable<Index2<LevelGrid>> areaCellCoordList)
		{
			var result = new List<BlastMove>();
			var cellDotMap = ColorProgressList.Get(SelectedColorIndex).CellDot;
			// Candidate open targets for every color slot: unopened cells whose visual color
			// equals that slot, built with the predicate-returning AvailableToOpen overload.
			var colorCellCoordList = SetInfoHelper.LevelColorSlot.ToDictionary(colorIndex => colorIndex, colorIndex => this.LevelData.LevelGrid.Where(AvailableToOpen(colorIndex)).ToList());
			var restCellCoordList = this.LevelData.LevelGrid.Where(AvailableToDot).ToList();
			foreach (var cellCoord in areaCellCoordList)
			{
				if (BonusAffectOnCell (cellCoord))
				{
					if (CellOpened.Get (cellCoord))
					{
						var colorIndex = LevelDataFilter.GetColorVisual (cellCoord);
						if (colorCellCoordList[colorIndex].Any ())
						{
							var newCellCoord = colorCellCoordList[colorIndex].PeekRandom (Random);
							result.Add (new BlastMove (cellCoord, newCellCoord, colorIndex, false));
							restCellCoordList.Remove (newCellCoord);
						}
						else
						{
							result.Add (new BlastMove (cellCoord, cellCoord, SelectedColorIndex, false));
						}
					}
					else if (cellDotMap.Get (cellCoord))
					{
						if (restCellCoordList.Any ())
						{
							var newCellCoord = restCellCoordList.PeekRandom (Random);
							result.Add (new BlastMove (cellCoord, newCellCoord, SelectedColorIndex, true)); 
							foreach (var list in colorCellCoordList.Values)
							{
								list.Remove (newCellCoord);
							}
						}
						else
						{
							result.Add (new BlastMove (cellCoord, cellCoord, SelectedColorIndex, true));
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Returns a predicate rather than a bool. It tests the visual color, while the overload
		/// below tests the logic color against the current selection.
		/// </summary>
		private Func<Index2<LevelGrid>, bool> AvailableToOpen(Index1<LevelColorSlot> colorIndex)
		{
			return 
				cellCoord => LevelDataFilter.GetColorVisual(cellCoord).IsEqual(colorIndex) && 
				             !CellOpened.Get(cellCoord);
		}

		private bool AvailableToOpen(Index2<LevelGrid> cellCoord)
		{
			return LevelDataFilter.GetColorLogic(cellCoord).IsEqual(SelectedColorIndex) && !CellOpened.Get(cellCoord);
		}

		/// <summary>
		/// A cell can take a dot of the selected color if it is empty-colored, or of another color
		/// and still unopened. In both cases it must not already carry that dot.
		/// </summary>
		private bool AvailableToDot(Index2<LevelGrid> cellCoord)
		{
			var colorIndex = LevelDataFilter.GetColorLogic(cellCoord);
			return
				    (GameplayHelper.IsEmptyColor(colorIndex) || 
				     (colorIndex.NotEqual(SelectedColorIndex) && 
				      !CellOpened.Get(cellCoord))) && 
				    !ColorProgressList.Get(SelectedColorIndex).CellDot.Get(cellCoord);
		}
		
		/// <summary>
		/// Tells whether the selected bonus acts on a specific cell. Eye and Area never target a
		/// single cell. Fill needs an opened cell of the selected color. Blast accepts an opened
		/// cell of the selected color or a cell dotted for it, but never a cell marked as a
		/// mistake. With no bonus selected this throws.
		/// </summary>
		public bool BonusAffectOnCell(Index2<LevelGrid> cellCoord)
		{
			switch (SelectedBonusType)
			{
				case BonusType.Eye:
				{
					return false;
				}
				case BonusType.Area:
				{
					return false;
				}
				case BonusType.Fill:
				{
					return LevelData.InRange (cellCoord) && CellOpened.Get (cellCoord) && LevelDataFilter.GetColorLogic (cellCoord).IsEqual (SelectedColorIndex);
				}
				case BonusType.Blast:
				{
					if (!LevelData.InRange(cellCoord))
					{
						return false;
					}
					var colorProgress = ColorProgressList.Get (SelectedColorIndex);
					if (colorProgress.CellMistake.Get (cellCoord))
					{
						return false;
					}
					if (CellOpened.Get (cellCoord))
					{
						return (LevelDataFilter.GetColorLogic (cellCoord).IsEqual (SelectedColorIndex));
					}
					return colorProgress.CellDot.Get (cellCoord);
				}
				default:
					throw new ImpossibleCaseException();
			}
		}

		/// <summary>
		/// Breadth-first spread from the center over iterationCount rings. Each entry holds the
		/// cell, the cell that discovered it and its ring number, with the center as ring 0. Only
		/// cells whose logic color equals colorIndex expand further, so cells of other colors are
		/// reached as a border but go no further. For example, with 2 rings the center's neighbors
		/// are ring 1, and neighbors of the matching ring-1 cells are ring 2.
		/// </summary>
		private List<Cortege3<Index2<LevelGrid>, Index2<LevelGrid>, int>> GetFillCellCoordList(Index2<LevelGrid> centerCellCoord, int iterationCount, Index1<LevelColorSlot> colorIndex)
		{
			var result = new List<Cortege3<Index2<LevelGrid>, Index2<LevelGrid>, int>>()
			{
				new Cortege3<Index2<LevelGrid>, Index2<LevelGrid>, int>(centerCellCoord, centerCellCoord, 0),
			};
			var processed = new Dictionary<Index2<LevelGrid>, Index2<LevelGrid>>() { { centerCellCoord, centerCellCoord } };
			var queue = new Dictionary<Index2<LevelGrid>, Index2<LevelGrid>>() { { centerCellCoord, centerCellCoord } };
			var nextQueue = new Dictionary<Index2<LevelGrid>, Index2<LevelGrid>>();

			foreach (var index in Helper.Traverse(iterationCount))
			{
				foreach (var pair in queue)
				{
					var cellCoord = pair.Key;
					if (LevelDataFilter.GetColorLogic(cellCoord).IsEqual(colorIndex))
					{
						foreach (var nearCellCoord in ArrayHelper.TraverseNear(cellCoord))
						{
							// The first frontier cell to reach a neighbor becomes its recorded
							// predecessor. Later discoverers in the same ring are ignored.
							if (LevelData.InRange(nearCellCoord) && !processed.ContainsKey(nearCellCoord) && !nextQueue.ContainsKey(nearCellCoord))
							{
								nextQueue.Add(nearCellCoord, cellCoord);
							}
						}
					}
				}

				// After the swap, nextQueue holds the old frontier, so it is cleared for reuse
				// while queue becomes the new ring.
				Helper.Swap(ref queue, ref nextQueue);
				nextQueue.Clear();

				foreach (var pair in queue)
				{
					var cellCoord = pair.Key;
					var previousCellCoord = pair.Value;
					processed.Add(cellCoord, previousCellCoord);
					result.Add(new Cortege3<Index2<LevelGrid>, Index2<LevelGrid>, int>(cellCoord, previousCellCoord, index + 1));
				}
			}

			return result;
		}

		/// <summary>
		/// Entry point for player taps and drags. The same coordinate list is handled as color
		/// placements or dot placements, depending on clickMode.
		/// </summary>
		public MoveResult MakeMove(IEnumerable<Index2<LevelGrid>> cellCoordList, ClickMode clickMode)
		{
			switch (clickMode)
			{
				case ClickMode.SetColor:
					return MakeMoveColor(cellCoordList);
				case ClickMode.SetDot:
					return MakeMoveDot(cellCoordList);
				default:
					throw new ImpossibleCaseException();
			}
		}

		/// <summary>
		/// Plays the cells in order, giving each changed cell the next MoveTimeout stagger. Skipped
		/// cells do not advance the timer. The loop stops as soon as Life goes negative, so cells
		/// after a losing mistake are not touched.
		/// </summary>
		private MoveResult MakeMoveColor(IEnumerable<Index2<LevelGrid>> cellCoordList)
		{
			var moveResult = new MoveResult();
			float timeout = 0f;
			var cellMoveInfoList = new List<CellMoveInfo>();
			foreach (var cellCoord in cellCoordList)
			{
				var cellMoveInfo = MakeMoveColor(SelectedColorIndex, cellCoord, moveResult, timeout);
				if (cellMoveInfo != null)
				{
					timeout += MoveTimeout;
					cellMoveInfoList.Add(cellMoveInfo);
				}
				if (Life < 0)
				{
					break;
				}
			}

			// All cell changes of the move are already in place when pickups and completion are
			// checked, so those checks see the whole batch.
			return CheckCellMoveInfoList(moveResult, cellMoveInfoList);
		}
		
		/// <summary>
		/// Mirror of MakeMoveColor for dot placement, with the same stagger and the same early stop
		/// on loss.
		/// </summary>
		private MoveResult MakeMoveDot(IEnumerable<Index2<LevelGrid>> cellCoordList)
		{
			var moveResult = new MoveResult();
			float timeout = 0f;
			var cellMoveInfoList = new List<CellMoveInfo>();
			foreach (var cellCoord in cellCoordList)
			{
				var cellMoveInfo = MakeMoveDot(SelectedColorIndex, cellCoord, moveResult, timeout);
				if (cellMoveInfo != null)
				{
					timeout += MoveTimeout;
					cellMoveInfoList.Add(cellMoveInfo);
				}
				if (Life < 0)
				{
					break;
				}
			}

			return CheckCellMoveInfoList(moveResult, cellMoveInfoList);
		}

		/// <summary>
		/// Bonuses are collected only when the player is still alive after the whole move, and only
		/// from cells flagged CheckBonus, which only a correct color placement sets. Completion is
		/// checked for every changed cell either way.
		/// </summary>
		private MoveResult CheckCellMoveInfoList(MoveResult moveResult, IEnumerable<CellMoveInfo> cellMoveInfoList)
		{
			var needGetBonus = Life >= 0;
			
			foreach (var cellMoveInfo in cellMoveInfoList)
			{
				if (cellMoveInfo.CheckBonus && needGetBonus)
				{
					CheckPickBonus(cellMoveInfo.LevelChangeset.CellCoord, moveResult, cellMoveInfo.FxProcess);
				}
				CheckCompleteCell(cellMoveInfo.LevelChangeset, moveResult, cellMoveInfo.FxProcess);
			}

			CheckColorButtonFlash(moveResult);
			return moveResult;
		}

		/// <summary>
		/// Uses the bot to count, per color, the color moves and dot moves it can find, then picks
		/// a color button to flash. There is no flash in Expert or while the selected color still
		/// has color moves. Otherwise the color with the most color moves flashes. If no color has
		/// any, there is no flash when the selection has dot moves, else the color with the most
		/// dot moves flashes.
		/// </summary>
		private void CheckColorButtonFlash(MoveResult moveResult)
		{
			var botController = new BotController(this);

			var colorCountMap =
				new Dictionary<Index1<LevelColorSlot>, Cortege2<int, int>>();

			foreach (var colorProgress in ColorProgressList)
			{
				var moveList = new List<BotMove>();
				botController.CalcIterationColor(moveList, colorProgress);
				colorCountMap[colorProgress.ColorIndex] = new Cortege2<int, int>(moveList.Count(move => move.ClickMode == ClickMode.SetColor), moveList.Count(move => move.ClickMode == ClickMode.SetDot));
			}

			if (GameplayMode == GameplayMode.Expert)
			{
				moveResult.Add(new SetColorButtonFlashFxProcess(Maybe<Index1<LevelColorSlot>>.Nothing()));
			}
			else
			{
				if (colorCountMap[SelectedColorIndex].First > 0)
				{
					moveResult.Add(new SetColorButtonFlashFxProcess(Maybe<Index1<LevelColorSlot>>.Nothing()));
				}
				else if (colorCountMap.Any(pair => pair.Value.First > 0))
				{
					var color = colorCountMap.Select(pair => new Cortege2<Index1<LevelColorSlot>, int>(pair.Key, pair.Value.First)).MaximizeCustom(pair => pair.Second, CompareHelper.CompareInt);
					moveResult.Add(new SetColorButtonFlashFxProcess(new Maybe<Index1<LevelColorSlot>>(color.First)));
				}
				else
				{
					if (colorCountMap[SelectedColorIndex].Second > 0)
					{
						moveResult.Add(new SetColorButtonFlashFxProcess(Maybe<Index1<LevelColorSlot>>.Nothing()));
					}
					else
					{
						var color = colorCountMap.Select(pair => new Cortege2<Index1<LevelColorSlot>, int>(pair.Key, pair.Value.Second)).MaximizeCustom(pair => pair.Second, CompareHelper.CompareInt);
						moveResult.Add(new SetColorButtonFlashFxProcess(new Maybe<Index1<LevelColorSlot>>(color.First)));
					}
				}
			}
		}
		
		/// <summary>
		/// Applies one color placement. Opened cells and cells dotted in this color are skipped
		/// with null. A correct guess opens the cell and dots it in every other color. A wrong
		/// guess costs a life and records a mistake plus a dot in this color.
		/// </summary>
		private CellMoveInfo MakeMoveColor(Index1<LevelColorSlot> colorIndex, Index2<LevelGrid> cellCoord, MoveResult moveResult, float timeout)
		{
			if (CellOpened.Get(cellCoord))
			{
				return null;
			}
			
			if (ColorProgressList.Get(colorIndex).CellDot.Get(cellCoord))
			{
				return null;
			}
			
			var timeoutFxProcess = moveResult.Add(new TimeoutFxProcess(timeout, FxProcess.GroupType.CellOpenTimeout));
			var cellColorIndex = LevelDataFilter.GetColorLogic(cellCoord);
			if (cellColorIndex.IsEqual(colorIndex))
			{
				foreach (var index in SetInfoHelper.LevelColorSlot)
				{
					if (colorIndex.NotEqual(index))
					{
						ColorProgressList[index].CellDot.Set(cellCoord, true);
					}
				}
				
				CellOpened.Set(cellCoord, true);

				AddRefreshFxProcess(cellCoord, moveResult, timeoutFxProcess);
				return new CellMoveInfo(LevelChangeset.SetColor(cellCoord), timeoutFxProcess, true);
			}
			
			MakeMistake(cellCoord, moveResult, timeoutFxProcess);
			ColorProgressList[colorIndex].CellMistake.Set(cellCoord, true);
			ColorProgressList[colorIndex].CellDot.Set(cellCoord, true);
			AddRefreshFxProcess(cellCoord, moveResult, timeoutFxProcess);
			return new CellMoveInfo(LevelChangeset.SetDot(cellCoord, colorIndex), timeoutFxProcess, false);
		}
		
		/// <summary>
		/// Applies one dot placement, with the same skip rules. Dotting a cell of another color
		/// just records the dot. Dotting a cell of the selected color is a mistake that opens the
		/// cell instead.
		/// </summary>
		private CellMoveInfo MakeMoveDot(Index1<LevelColorSlot> colorIndex, Index2<LevelGrid> cellCoord, MoveResult moveResult, float timeout)
		{
			if (CellOpened.Get(cellCoord))
			{
				return null;
			}
			
			if (ColorProgressList.Get(colorIndex).CellDot.Get(cellCoord))
			{
				return null;
			}
			
			var timeoutFxProcess = moveResult.Add(new TimeoutFxProcess(timeout, FxProcess.GroupType.CellOpenTimeout));
			var cellColorIndex = LevelDataFilter.GetColorLogic(cellCoord);
			if (cellColorIndex.NotEqual(colorIndex))
			{
				ColorProgressList.Get(colorIndex).CellDot.Set(cellCoord, true);
				AddRefreshFxProcess(cellCoord, moveResult, timeoutFxProcess);
				return new CellMoveInfo(LevelChangeset.SetDot(cellCoord, colorIndex), timeoutFxProcess, false);
			}
			
			MakeMistake(cellCoord, moveResult, timeoutFxProcess);
			CellOpened.Set(cellCoord, true);
			AddRefreshFxProcess(cellCoord, moveResult, timeoutFxProcess);
			return new CellMoveInfo(LevelChangeset.SetColor(cellCoord), timeoutFxProcess, false);
		}
		
		/// <summary>
		/// Costs one life and counts one mistake. LimitDown keeps Life at no less than -1, and any
		/// negative Life counts as a loss in CompletedLose. For example, Life 0 becomes -1 and ends
		/// the game.
		/// </summary>
		private void MakeMistake(Index2<LevelGrid> cellCoord, MoveResult result, FxProcess fxProcess)
		{
			--Life;
			++Mistake;
			Helper.LimitDown(ref Life, -1);
			++result.MistakeCount;

			var refreshPanelFxProcess = result.Add(new RefreshPanelFxProcess(BonusType.Heart, Life, false, FxProcess.GroupType.Mistake));
			var addExplosionFxProcess = result.Add(new AddExplosionFxProcess(cellCoord, ExplosionType.Sparcle));
			refreshPanelFxProcess.StartAfter(fxProcess);
			addExplosionFxProcess.StartAfter(fxProcess);
		}

		/// <summary>
		/// Moves from the question offer to showing it, and records the question as shown in the
		/// profile. Clearing QuestionNumber makes a later loss in this attempt skip the question.
		/// </summary>
		public MoveResult MoveQuestionPreDialogOk()
		{
			MoveResult moveResult = new MoveResult();
			State = StateType.QuestionShow;
			moveResult.Add(new MosaicSetStateFxProcess(StateType.QuestionShow));
			moveResult.Add(new ShowQuestionFxProcess(QuestionNumber));
			ProfileManager.SetQuestionShowed(QuestionNumber);
			QuestionNumber = null;
			return moveResult;
		}

		/// <summary>
		/// Consumes the bonus on a freshly opened cell. Heart adds a life and Money adds CoinMoney.
		/// Any other type adds 0.34 of charge to that bonus, so three pickups add 1.02. The cell is
		/// reset to Unknown, so the same pickup cannot trigger twice.
		/// </summary>
		private void CheckPickBonus(Index2<LevelGrid> cellCoord, MoveResult moveResult, FxProcess fxProcess)
		{
			var bonusType = CellBonusType.Get(cellCoord);
			if (bonusType != BonusType.Unknown)
			{
				FxProcess pickBonusFxProcess = null;
				FxProcess refreshPanelFxProcess = null;
				
				if (bonusType == BonusType.Heart)
				{
					++Life;
					pickBonusFxProcess = new PickBonusFxProcess(cellCoord, bonusType, 0);
					refreshPanelFxProcess = new RefreshPanelFxProcess(bonusType, Life, true, FxProcess.GroupType.AfterBonusFly);
				}
				else if (bonusType == BonusType.Money)
				{
					Money += CoinMoney;
					pickBonusFxProcess = new PickBonusFxProcess(cellCoord, bonusType, CoinMoney);
					refreshPanelFxProcess = new RefreshPanelFxProcess(bonusType, Money, true, FxProcess.GroupType.AfterBonusFly);
				}
				else
				{
					var newBonusState = BonusState[bonusType].CloneAdd(0.34f);
					BonusState[bonusType] = newBonusState;

					pickBonusFxProcess = new PickBonusFxProcess(cellCoord, bonusType, 0);
					refreshPanelFxProcess = new RefreshBonusFxProcess(bonusType, newBonusState, true, FxProcess.GroupType.AfterBonusFly);
				}

				pickBonusFxProcess.StartAfter(fxProcess);
				refreshPanelFxProcess.StartAfter(pickBonusFxProcess);

				moveResult.Add(pickBonusFxProcess);
				moveResult.Add(refreshPanelFxProcess);
				
				CellBonusType.Set(cellCoord, BonusType.Unknown);
			}
		}

		/// <summary>
		/// Queues a redraw of one cell, timed after the given effect.
		/// </summary>
		private void AddRefreshFxProcess(Index2<LevelGrid> cellCoord, MoveResult moveResult, FxProcess fxProcess)
		{
			var refreshCellFxProcess = moveResult.Add(new RefreshCellFxProcess(cellCoord, true, true, FxProcess.GroupType.CellOpen));
			refreshCellFxProcess.StartAfter(fxProcess);
		}

		/// <summary>
		/// A color placement can finish lines of every color, because opened cells count for all of
		/// them. A dot affects only its own color's lines. Effects are enabled only for the
		/// selected color. The game-end check runs once after all colors.
		/// </summary>
		private void CheckCompleteCell(LevelChangeset levelChangeset, MoveResult moveResult, FxProcess fxProcess)
		{
			foreach (var colorIndex in SetInfoHelper.LevelColorSlot)
			{
				if (levelChangeset.ClickMode == ClickMode.SetColor || colorIndex == levelChangeset.ColorIndex)
				{
					var colorProgress = ColorProgressList.Get(colorIndex);
					CheckRowComplete(colorProgress, levelChangeset.CellCoord, moveResult, fxProcess, colorIndex.IsEqual(SelectedColorIndex), false);
					CheckColumnComplete(colorProgress, levelChangeset.CellCoord, moveResult, fxProcess, colorIndex.IsEqual(SelectedColorIndex), false);
					CheckColorComplete(colorIndex, moveResult, fxProcess);
				}
			}

			CheckGameComplete(moveResult);
		}

		private void CheckColorComplete(Index1<LevelColorSlot> colorIndex, MoveResult moveResult, FxProcess fxProcess)
		{
			var colorProgress = ColorProgressList.Get(colorIndex);
			
			CheckColorProgressComplete(colorProgress, moveResult, false);
			
			// Figure completion, with its outline dotting, applies only in Normal and Easy modes.
			if (GameplayMode == GameplayMode.Normal || GameplayMode == GameplayMode.Easy)
			{
				CheckFigureProgressComplete(colorProgress, moveResult, fxProcess);
			}
		}

		/// <summary>
		/// Refreshes stars and then resolves the end of the game, but only while in Gameplay. A
		/// loss is tested before a win, so a negative Life never wins even with every color
		/// complete. A loss with a question still available offers the question instead of ending.
		/// </summary>
		private void CheckGameComplete(MoveResult moveResult)
		{
			var starCount = StarCount;
			StarCount = GetStarCount();
			if (StarCount != starCount)
			{
				var mosaicSetStarCountFxProcess = moveResult.Add(new MosaicSetStarCountFxProcess(StarCount));
				mosaicSetStarCountFxProcess.StartAfter(moveResult.TraverseFxProcess());
			}

			if (State == StateType.Gameplay)
			{
				if (!Completed)
				{
					// Completed is sticky. Once every color is done it stays set, even if a later
					// Blast reopens lines.
					if (ColorProgressList.All(progress => progress.Completed))
					{
						Completed = true;
					}
				}

				if (CompletedLose() && QuestionNumber != null)
				{
					State = StateType.QuestionPre;
					var mosaicSetStateFxProcess = moveResult.Add(new MosaicSetStateFxProcess(StateType.QuestionPre));
					mosaicSetStateFxProcess.StartAfter(moveResult.TraverseFxProcess());
					var showQuestionPreDialogFxProcess = moveResult.Add(new ShowQuestionPreDialogFxProcess());
					showQuestionPreDialogFxProcess.StartAfter(mosaicSetStateFxProcess);
				}
				else if (CompletedLose())
				{
					State = StateType.Lose;
					var mosaicSetStateFxProcess = moveResult.Add(new MosaicSetStateFxProcess(StateType.Lose));
					mosaicSetStateFxProcess.StartAfter(moveResult.TraverseFxProcess());
					var gameLoseFxProcess = moveResult.Add(new GameLoseFxProcess());
					gameLoseFxProcess.StartAfter(mosaicSetStateFxProcess);
				}
				else if (CompletedWin())
				{
					// Profile money is read before and after CompleteSublevel, so the win screen
					// can animate the reward difference.
					var moneyBeforeApply = ProfileManager.GetCurrentProfileMoney();
					ProfileManager.CompleteSublevel(LevelNumber, StarCount);
					var moneyAfterApply = ProfileManager.GetCurrentProfileMoney();
					
					State = StateType.Win;
					var mosaicSetStateFxProcess = moveResult.Add(new MosaicSetStateFxProcess(StateType.Win));
					mosaicSetStateFxProcess.StartAfter(moveResult.TraverseFxProcess());
					
					var playMusicFxProcess = moveResult.Add(new PlayMusicFxProcess(MusicType.Menu));
					playMusicFxProcess.StartAfter(mosaicSetStateFxProcess);
					
					var showGridResultFxProcess1 = moveResult.Add(new ShowGridResultFxProcess(1));
					showGridResultFxProcess1.StartAfter(mosaicSetStateFxProcess);
					var timeoutFxProcess = moveResult.Add(new TimeoutFxProcess(2f, FxProcess.GroupType.FinishGame));
					timeoutFxProcess.StartAfter(showGridResultFxProcess1);
					var showGridResultFxProcess2 = moveResult.Add(new ShowGridResultFxProcess(2));
					showGridResultFxProcess2.StartAfter(timeoutFxProcess);
					var gameWinFxProcess = moveResult.Add(new GameWinFxProcess(StarCount, moneyBeforeApply, moneyAfterApply, ExistMoneyReward));
					gameWinFxProcess.StartAfter(showGridResultFxProcess2);
					var fireworksFxProcess = moveResult.Add(new FireworksFxProcess());
					fireworksFxProcess.StartAfter(timeoutFxProcess);
				}
			}
		}

		/// <summary>
		/// A figure completes when all its cells are opened. Its outline cells that are inside the
		/// grid, not yet opened and not yet dotted then get dotted for this color.
		/// </summary>
		private void CheckFigureProgressComplete(ColorProgress colorProgress, MoveResult moveResult, FxProcess fxProcess)
		{
			foreach (var figureProgress in colorProgress.FigureProgressList)
			{
				if (!figureProgress.Completed)
				{
					if (figureProgress.CellCoordList.All(cellCoord => CellOpened[cellCoord]))
					{
						figureProgress.Completed = true;
						var figureCompleteFxProcess = moveResult.Add(new FigureCompleteFxProcess(figureProgress, true));
						figureCompleteFxProcess.StartAfter(fxProcess);

						var set = new HashSet<Index2<LevelGrid>>();
						
						foreach (var figureCircuit in figureProgress.FigureCircuitList)
						{
							foreach (var figureEdge in figureCircuit.FigureEdgeList)
							{
								set.Add(figureEdge.EmptyCellCoord);
							}
						}

						foreach (var cellCoord in set)
						{
							if (LevelData.LevelGrid.InRange(cellCoord))
							{
								if (!colorProgress.CellDot[cellCoord])
								{
									if (!CellOpened[cellCoord])
									{
										colorProgress.CellDot.Set(cellCoord, true);
										var refreshCellFxProcess = moveResult.Add(new RefreshCellFxProcess(cellCoord, true, true, FxProcess.GroupType.CompleteGroup));
										refreshCellFxProcess.StartAfter(fxProcess);
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// A color completes when all its rows and columns are complete. For the selected color,
		/// every unknown cell of other colors is then dotted for it, staggered by MoveTimeout per
		/// cell. Selection then moves to the first incomplete color after a 0.5 s pause. The model
		/// selection changes at once, before the effects play.
		/// </summary>
		private void CheckColorProgressComplete(ColorProgress colorProgress, MoveResult moveResult, bool init)
		{
			if (!colorProgress.Completed)
			{
				if (colorProgress.RowProgressList.All(lineProgress => lineProgress.Completed))
				{
					if (colorProgress.ColumnProgressList.All(lineProgress => lineProgress.Completed))
					{
						colorProgress.Completed = true;
						if (colorProgress.ColorIndex != SelectedColorIndex)
						{
							var colorCompleteFxProcess = moveResult.Add(new ColorCompleteFxProcess(colorProgress.ColorIndex, FxProcess.GroupType.CompleteColor));
							colorCompleteFxProcess.StartAfter(moveResult.TraverseFxProcess(FxProcess.GroupType.ShowGrid));
							colorCompleteFxProcess.StartAfter(moveResult.TraverseFxProcess(FxProcess.GroupType.CellOpen));
						}
						else
						{
							var colorCompleteFxProcess = moveResult.Add(new ColorCompleteFxProcess(colorProgress.ColorIndex, FxProcess.GroupType.CompleteColor));
							colorCompleteFxProcess.StartAfter(moveResult.TraverseFxProcess(FxProcess.GroupType.CellOpen));
							
							var fxProcessCount = 0;
							var refreshCellFxProcessList = new List<FxProcess>();
							foreach (var cellCoord in LevelData.LevelGrid)
							{
								var colorIndex = LevelDataFilter.GetColorLogic(cellCoord);
								if (colorIndex.NotEqual(colorProgress.ColorIndex))
								{
									if (!colorProgress.CellDot.Get(cellCoord))
									{
										if (!CellOpened.Get(cellCoord))
										{
											colorProgress.CellDot.Set(cellCoord, true);
											// The nth dotted cell waits n times MoveTimeout after
											// the color-complete effect. The fourth, for example,
											// waits 0.15 s.
											var timeoutFxProcess = moveResult.Add(new TimeoutFxProcess(fxProcessCount * MoveTimeout, FxProcess.GroupType.CellOpenTimeout));
											var refreshCellFxProcess = moveResult.Add(new RefreshCellFxProcess(cellCoord, true, !init, FxProcess.GroupType.CompleteColor));
											timeoutFxProcess.StartAfter(colorCompleteFxProcess);
											refreshCellFxProcess.StartAfter(timeoutFxProcess);
											refreshCellFxProcessList.Add(refreshCellFxProcess);
											fxProcessCount++;
										}
									}
								}
							}

							// If every color is already complete there is no switch, and the
							// selection stays on the finished color.
							var colorProgressOther = ColorProgressList.FirstOrDefault(cp => !cp.Completed);
							if (colorProgressOther != null)
							{
								var timeoutFxProcess = moveResult.Add(new TimeoutFxProcess(0.5f, FxProcess.GroupType.SwitchColor));
								var colorIndex = colorProgressOther.ColorIndex;
								var switchColorFxProcess = moveResult.Add(new SwitchColorFxProcess(colorIndex, false, FxProcess.GroupType.SwitchColor));
								timeoutFxProcess.StartAfter(refreshCellFxProcessList);
								timeoutFxProcess.StartAfter(colorCompleteFxProcess);
								switchColorFxProcess.StartAfter(timeoutFxProcess);
								SelectedColorIndex = colorIndex;
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Silent version used during initialization: it only sets the flag, with no effects and no
		/// dotting.
		/// </summary>
		private void CheckColorProgressCompleteIfEmpty(ColorProgress colorProgress)
		{
			if (!colorProgress.Completed)
			{
				if (colorProgress.RowProgressList.All(lineProgress => lineProgress.Completed))
				{
					if (colorProgress.ColumnProgressList.All(lineProgress => lineProgress.Completed))
					{
						colorProgress.Completed = true;
					}
				}
			}
		}

		/// <summary>
		/// The clicked cell's column is passed as the center, so auto-dots in the completed row
		/// radiate outward from where the player acted.
		/// </summary>
		private void CheckRowComplete(ColorProgress colorProgress, Index2<LevelGrid> cellCoord, MoveResult moveResult, FxProcess fxProcess, bool enableFxProcess, bool init)
		{
			var rowIndex = LevelData.LevelGrid.Projector1.GetProj(cellCoord);
			var activeLineProgress = colorProgress.RowProgressList.Get(rowIndex);
			CheckLineComplete(cellCoord.Column, activeLineProgress, new RowCellInfo(rowIndex, colorProgress.ColorIndex, this), moveResult, fxProcess, enableFxProcess, init);
		}

		/// <summary>
		/// Same as CheckRowComplete along the column, with the clicked cell's row as the center.
		/// </summary>
		private void CheckColumnComplete(ColorProgress colorProgress, Index2<LevelGrid> cellCoord, MoveResult moveResult, FxProcess fxProcess, bool enableFxProcess, bool init)
		{
			var columnIndex = LevelData.LevelGrid.Projector2.GetProj(cellCoord);
			var activeLineProgress = colorProgress.ColumnProgressList.Get(columnIndex);
			CheckLineComplete(cellCoord.Row, activeLineProgress, new ColumnCellInfo(columnIndex, colorProgress.ColorIndex, this), moveResult, fxProcess, enableFxProcess, init);
		}

		/// <summary>
		/// Updates group flags by mode, then completes the line when all its groups are complete.
		/// Every remaining cell in the line that is neither opened nor dotted is then dotted,
		/// ordered outward from centerPosition, with a delay of MoveTimeout times the distance. In
		/// Expert each such dot re-enters CheckCompleteCell, so it can cascade into crossing lines.
		/// </summary>
		private void CheckLineComplete<T>(int centerPosition, LineProgress<T> lineProgress, LineCellInfo lineCellInfo, MoveResult moveResult, FxProcess fxProcess, bool enableFxProcess, bool init)
		{
			if (GameplayMode == GameplayMode.Expert)
			{
				CheckAllGroupProgressCompleteExpert(lineProgress, moveResult, lineCellInfo, fxProcess);
			}
			else
			{
				CheckAllGroupProgressCompleteNotExpert(lineProgress, moveResult, lineCellInfo, fxProcess);
			}
			
			if (!lineProgress.Completed)
			{
				if (lineProgress.GroupProgressList.All(groupProgress => groupProgress.Completed))
				{
					// The line is flagged before dotting, so the recursive Expert checks cannot
					// complete it a second time.
					lineProgress.Completed = true;

					var lineLength = lineProgress.Length;
					foreach (var pair in TraverseFromCenter(centerPosition, lineLength))
					{
						var i = pair.Index;
						var j = pair.Object;
						if (!lineCellInfo.CellOpened(j) && !lineCellInfo.CellDot(j))
						{
							var levelChangeset = lineCellInfo.GetSetDotChangeset(j);
							levelChangeset.Apply(this);
							if (enableFxProcess)
							{
								var timeout = moveResult.Add(new TimeoutFxProcess(MoveTimeout * i, FxProcess.GroupType.CellOpenTimeout));
								var refreshCellFxProcess = moveResult.Add(new RefreshCellFxProcess(levelChangeset.CellCoord, true, !init, FxProcess.GroupType.CellOpen));
								timeout.StartAfter(fxProcess);
								refreshCellFxProcess.StartAfter(timeout);
							}
							if (GameplayMode == GameplayMode.Expert && !init)
							{
								CheckCompleteCell(levelChangeset, moveResult, fxProcess);
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Init-time check for one row. It does something only when the row has no groups of this
		/// color.
		/// </summary>
		private void CheckRowCompleteIfEmpty(ColorProgress colorProgress, Index1<LevelRow> rowIndex, MoveResult moveResult, FxProcess fxProcess, bool enableFxProcess)
		{
			var activeLineProgress = colorProgress.RowProgressList[rowIndex];
			CheckLineCompleteIfEmpty(activeLineProgress, new RowCellInfo(rowIndex, colorProgress.ColorIndex, this), moveResult, fxProcess, enableFxProcess);
		}

		private void CheckColumnCompleteIfEmpty(ColorProgress colorProgress, Index1<LevelColumn> columnIndex, MoveResult moveResult, FxProcess fxProcess, bool enableFxProcess)
		{
			var activeLineProgress = colorProgress.ColumnProgressList[columnIndex];
			CheckLineCompleteIfEmpty(activeLineProgress, new ColumnCellInfo(columnIndex, colorProgress.ColorIndex, this), moveResult, fxProcess, enableFxProcess);
		}

		/// <summary>
		/// A line with no groups of this color needs nothing opened. It is completed at once and
		/// its unknown cells are dotted from position 0 to the end, with a delay growing by
		/// MoveTimeout per cell.
		/// </summary>
		private void CheckLineCompleteIfEmpty<T>(LineProgress<T> lineProgress, LineCellInfo lineCellInfo, MoveResult moveResult, FxProcess fxProcess, bool enableFxProcess)
		{
			if (!lineProgress.Completed)
			{
				if (!lineProgress.GroupProgressList.Any())
				{
					lineProgress.Completed = true;
					var lineLength = lineProgress.Length;
					foreach (var pair in TraverseFromCenter(0, lineLength))
					{
						var i = pair.Index;
						var j = pair.Object;
						if (!lineCellInfo.CellOpened(j) && !lineCellInfo.CellDot(j))
						{
							var levelChangeset = lineCellInfo.GetSetDotChangeset(j);
							levelChangeset.Apply(this);
							if (enableFxProcess)
							{
								var timeout = moveResult.Add(new TimeoutFxProcess(MoveTimeout * i, FxProcess.GroupType.CellOpenTimeout));
								var refreshCellFxProcess = moveResult.Add(new RefreshCellFxProcess(levelChangeset.CellCoord, true, false, FxProcess.GroupType.CellOpen));
								timeout.StartAfter(fxProcess);
								refreshCellFxProcess.StartAfter(timeout);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// In Expert, groups are marked complete only when every group of the line is fully opened
		/// at the same time, so the player gets no per-group feedback until the whole line is done.
		/// </summary>
		private void CheckAllGroupProgressCompleteExpert<T>(LineProgress<T> lineProgress, MoveResult moveResult, LineCellInfo lineCellInfo, FxProcess fxProcess)
		{
			var check = lineProgress.GroupProgressList.All(group => GroupNeedCompleteNotExpert(group, lineCellInfo));
			if (check)
			{
				CheckAllGroupProgressCompleteNotExpert(lineProgress, moveResult, lineCellInfo, fxProcess);
			}
		}

		private void CheckAllGroupProgressCompleteNotExpert<T>(LineProgress<T> lineProgress, MoveResult moveResult, LineCellInfo lineCellInfo, FxProcess fxProcess)
		{
			foreach (var groupProgress in lineProgress.GroupProgressList)
			{
				CheckGroupProgressComplete(groupProgress, moveResult, lineCellInfo, fxProcess);
			}
		}

		private void CheckGroupProgressComplete(GroupProgress groupProgress, MoveResult moveResult, LineCellInfo lineCellInfo, FxProcess fxProcess)
		{
			if (!groupProgress.Completed)
			{
				if (GroupNeedCompleteNotExpert(groupProgress, lineCellInfo))
				{
					groupProgress.Completed = true;
					var groupCompleteFxProcess = moveResult.Add(new GroupCompleteFxProcess(groupProgress, true));
					groupCompleteFxProcess.StartAfter(fxProcess);
				}
			}
		}

		/// <summary>
		/// A group is done when all of its Count cells, starting from TruePosition, are opened.
		/// </summary>
		private bool GroupNeedCompleteNotExpert(GroupProgress groupProgress, LineCellInfo lineCellInfo)
		{
			return Helper.Traverse(groupProgress.Count).All(i => lineCellInfo.CellOpened(groupProgress.TruePosition + i));
		}

		/// <summary>
		/// Used after Blast removals. It drops completion from groups that are no longer fully
		/// opened and recomputes each line's flag from its groups. Color completion is not touched
		/// here.
		/// </summary>
		private void RefreshCompletionAll(MoveResult moveResult, FxProcess fxProcess)
		{
			foreach (var colorIndex in ColorProgressList.TraverseIndex())
			{
				var colorProgress = ColorProgressList.Get(colorIndex);

				foreach (var row in LevelData.LevelGrid.LevelRow)
				{
					RefreshCompletionRow(colorProgress, row, moveResult, fxProcess);
				}
			
				foreach (var column in LevelData.LevelGrid.LevelColumn)
				{
					RefreshCompletionColumn(colorProgress, column, moveResult, fxProcess);
				}
			}
		}

		private void RefreshCompletionRow(ColorProgress colorProgress, Index1<LevelRow> row, MoveResult moveResult, FxProcess fxProcess)
		{
			var activeLineProgress = colorProgress.RowProgressList.Get(row);
			RefreshCompletion(activeLineProgress, new RowCellInfo(row, colorProgress.ColorIndex, this), moveResult, fxProcess);
		}

		private void RefreshCompletionColumn(ColorProgress colorProgress, Index1<LevelColumn> column, MoveResult moveResult, FxProcess fxProcess)
		{
			var activeLineProgress = colorProgress.ColumnProgressList.Get(column);
			RefreshCompletion(activeLineProgress, new ColumnCellInfo(column, colorProgress.ColorIndex, this), moveResult, fxProcess);
		}

		private void RefreshCompletion<T>(LineProgress<T> lineProgress, LineCellInfo lineCellInfo, MoveResult moveResult, FxProcess fxProcess)
		{
			foreach (var groupProgress in lineProgress.GroupProgressList)
			{
				var check = Helper.Traverse(groupProgress.Count).All(i => lineCellInfo.CellOpened(groupProgress.TruePosition + i));
				if (!check)
				{
					if (groupProgress.Completed)
					{
						groupProgress.Completed = false;
						var groupCompleteFxProcess = moveResult.Add(new GroupCompleteFxProcess(groupProgress, false));
					}
				}
				
			}

			lineProgress.Completed = lineProgress.GroupProgressList.All(groupProgress => groupProgress.Completed);
		}

		/// <summary>
		/// Yields (position, distance) pairs: first from center up to length - 1, then down from
		/// center - 1 to 0. For example, center 3 and length 6 give 3,4,5 at distances 0,1,2, then
		/// 2,1,0 at distances 1,2,3. center must lie between 0 and length, or Enumerable.Range
		/// throws for a negative count.
		/// </summary>
		private static IEnumerable<ObjectIndexPair<int>> TraverseFromCenter(int center, int length)
		{
			foreach (var i in Enumerable.Range(0, length - center))
			{
				yield return new ObjectIndexPair<int>(center + i, i);
			}
			
			foreach (var i in Enumerable.Range(1, center))
			{
				yield return new ObjectIndexPair<int>(center - i, i);
			}
		}

		private bool CompletedWin()
		{
			return 0 <= Life && Completed;
		}

		private bool CompletedLose()
		{
			return Life < 0;
		}

		/// <summary>
		/// No mistakes gives 3 stars and one mistake gives 2. More mistakes give 1 star while Life
		/// is not negative, otherwise 0.
		/// </summary>
		private int GetStarCount()
		{
			if (Mistake == 0)
			{
				return 3;
			}

			if (Mistake <= 1)
			{
				return 2;
			}

			if (0 <= Life)
			{
				return 1;
			}

			return 0;
		}
		
		/// <summary>
		/// The filled clones are collected first and written back in a second pass, so the
		/// dictionary is not changed while its Keys are being enumerated.
		/// </summary>
		public void CheatFillBonus()
		{
			var newBonusStateMap = new Dictionary<BonusType, GameLogic.BonusState>();
			
			foreach (var bonusType in BonusState.Keys)
			{
				var newBonusState = BonusState[bonusType].CloneFill();
				newBonusStateMap[bonusType] = newBonusState;
			}

			foreach (var pair in newBonusStateMap)
			{
				BonusState[pair.Key] = pair.Value;
			}
		}

		/// <summary>
		/// The answer at AnswerSet.MinIndex is taken as correct. A correct answer wipes mistakes,
		/// restores full life and recomputes stars to 3, then clears the mistake markers while
		/// keeping their dots. A wrong answer leaves Life negative, so QuestionOkClick will restart
		/// the level.
		/// </summary>
		public MoveResult GiveAnswer(Index1<AnswerSet> index)
		{
			MoveResult moveResult = new MoveResult();
			if (index == SetInfoHelper.AnswerSet.MinIndex)
			{
				Mistake = 0;
				Life = GameplayHelper.GetLifeCount(LifeBonusLevelType);
				State = StateType.QuestionAnswered;
				StarCount = GetStarCount();
				var questionSetButtonSelectedFxProcess = moveResult.Add(new QuestionSetButtonSelectedFxProcess(index));
				var timeoutFxProcess = moveResult.Add(new TimeoutFxProcess(1f, FxProcess.GroupType.Question));
				var questionSetButtonStateFxProcess = moveResult.Add(new QuestionSetButtonStateFxProcess(index, AnswerGui.StateType.Correct));
				var refreshPanelFxProcess = moveResult.Add(new RefreshPanelFxProcess(BonusType.Heart, Life, false, FxProcess.GroupType.Question));
				var mosaicSetStarCountFxProcess = moveResult.Add(new MosaicSetStarCountFxProcess(StarCount));
				var mosaicSetStateFxProcess = moveResult.Add(new MosaicSetStateFxProcess(State));
				var questionResultFxProcess = moveResult.Add(new QuestionResultFxProcess(true));
				var timeoutFxProcessMistake = moveResult.Add(new TimeoutFxProcess(1f, FxProcess.GroupType.Question));
				var questionResultMessageFxProcess = moveResult.Add(new QuestionResultMessageFxProcess(true));

				RemoveMistake(moveResult, timeoutFxProcessMistake);
				
				questionSetButtonStateFxProcess.StartAfter(timeoutFxProcess);
				refreshPanelFxProcess.StartAfter(timeoutFxProcess);
				mosaicSetStarCountFxProcess.StartAfter(timeoutFxProcess);
				questionResultFxProcess.StartAfter(timeoutFxProcess);
				timeoutFxProcessMistake.StartAfter(questionResultFxProcess);
				questionResultMessageFxProcess.StartAfter(timeoutFxProcessMistake);
			}
			else
			{
				State = StateType.QuestionAnswered;
				var questionSetButtonSelectedFxProcess = moveResult.Add(new QuestionSetButtonSelectedFxProcess(index));
				var timeoutFxProcess = moveResult.Add(new TimeoutFxProcess(1, FxProcess.GroupType.Question));
				var questionSetButtonStateFxProcess1 = moveResult.Add(new QuestionSetButtonStateFxProcess(index, AnswerGui.StateType.Incorrect));
				var questionSetButtonStateFxProcess2 = moveResult.Add(new QuestionSetButtonStateFxProcess(SetInfoHelper.AnswerSet.MinIndex, AnswerGui.StateType.Correct));
				var mosaicSetStateFxProcess = moveResult.Add(new MosaicSetStateFxProcess(State));
				var questionResultFxProcess = moveResult.Add(new QuestionResultFxProcess(false));
				var timeoutFxProcessMistake = moveResult.Add(new TimeoutFxProcess(1f, FxProcess.GroupType.Question));
				var questionResultMessageFxProcess = moveResult.Add(new QuestionResultMessageFxProcess(false));
				
				questionSetButtonStateFxProcess1.StartAfter(timeoutFxProcess);
				questionSetButtonStateFxProcess2.StartAfter(timeoutFxProcess);
				questionResultFxProcess.StartAfter(timeoutFxProcess);
				timeoutFxProcessMistake.StartAfter(questionResultFxProcess);
				questionResultMessageFxProcess.StartAfter(timeoutFxProcessMistake);
			}
			
			return moveResult;
		}

		/// <summary>
		/// Clears every mistake marker in every color but leaves the dots. Only cells of the
		/// selected color are redrawn, after fxProcess.
		/// </summary>
		private void RemoveMistake(MoveResult moveResult, FxProcess fxProcess)
		{
			foreach (var colorProgress in ColorProgressList)
			{
				foreach (var cellCoord in LevelData.LevelGrid)
				{
					if (colorProgress.CellMistake[cellCoord])
					{
						colorProgress.CellMistake.Set(cellCoord, false);
						if (SelectedColorIndex == colorProgress.ColorIndex)
						{
							var refreshCellFxProcess = moveResult.Add(new RefreshCellFxProcess(cellCoord, true, false, FxProcess.GroupType.CellOpen));
							refreshCellFxProcess.StartAfter(fxProcess);
						}
					}
				}
			}
		}

		/// <summary>
		/// After the question, a player who is still out of lives restarts from scratch. Otherwise
		/// play resumes in Gameplay from the current board.
		/// </summary>
		public MoveResult QuestionOkClick()
		{
			MoveResult moveResult = new MoveResult();
			if (CompletedLose())
			{
				Restart(moveResult);
				moveResult.Add(new HideQuestionFxProcess());
			}
			else
			{
				State = StateType.Gameplay;
				var mosaicSetStateFxProcess = moveResult.Add(new MosaicSetStateFxProcess(State));
				moveResult.Add(new HideQuestionFxProcess());
			}
			return moveResult;
		}

		/// <summary>
		/// Advances each bonus charge state by the elapsed time.
		/// </summary>
		public void OnUpdate(float elapse)
		{
			foreach (var bonusState in BonusState.Values)
			{
				bonusState.OnUpdate(elapse);
			}
		}

		/// <summary>
		/// A cell is unknown for a color when it is neither opened nor dotted in that color's map.
		/// </summary>
		public bool IsUnknown(Index2<LevelGrid> cellCoord, Index1<LevelColorSlot> colorIndex)
		{
			return !CellOpened[cellCoord] && !ColorProgressList[colorIndex].CellDot[cellCoord];
		}

		public void SetGameplayMode(GameplayMode gameplayMode)
		{
			GameplayModeAfterRestart = gameplayMode;
		}

		/// <summary>
		/// Only the view is told about the panel. State itself is not changed, so move handling
		/// keeps behaving as in Gameplay.
		/// </summary>
		public MoveResult OpenSettingsPanel()
		{
			MoveResult moveResult = new MoveResult();
			moveResult.Add(new MosaicSetStateFxProcess(StateType.SettingsPanel));
			return moveResult;
		}

		public MoveResult CloseSettingsPanel()
		{
			MoveResult moveResult = new MoveResult();
			moveResult.Add(new MosaicSetStateFxProcess(StateType.Gameplay));
			return moveResult;
		}

		/// <summary>
		/// Rebuilds the filter only when the pending mode differs from the current one. Easy uses a
		/// monochrome filter, while Normal and Expert use a multicolor one. Because the logic
		/// colors can change, every color's groups and figures are regenerated.
		/// </summary>
		private void RefreshLevelDataFilter()
		{
			if (GameplayMode != GameplayModeAfterRestart)
			{
				GameplayMode = GameplayModeAfterRestart;
			
				switch (GameplayMode)
				{
					case GameplayMode.Easy:
						LevelDataFilter = new MonochromeLevelDataFilter(LevelData);
						break;
					case GameplayMode.Normal:
						LevelDataFilter = new MulticolorLevelDataFilter(LevelData);
						break;
					case GameplayMode.Expert:
						LevelDataFilter = new MulticolorLevelDataFilter(LevelData);
						break;
				}
				
				foreach (var colorProgress in ColorProgressList)
				{
					GenerateGroupColorProgress(colorProgress);
					colorProgress.RefreshFigureProgressList(LevelDataFilter);
				}	
			}
		}

		public bool IsMonochrome()
		{
			return GameplayMode == GameplayMode.Easy;
		}
	}
}
