/*
 * Reads progress from ProfileManager in two forms, Visual and Logic. The constructor lays out the
 * boxes with the Visual values through RefreshLocalization. OnEnter then passes the Logic values
 * to the boxes and to the next level's lock, and asks ProfileManager to sync each item once it has
 * been set. Clicks come back through the three listener interfaces: a box starts a mosaic or the
 * puzzle, a locked box shows help, and the other buttons switch state, so going to another level
 * rebuilds the whole level menu.
 */
using System.Linq;
using DataBaseLib;
using Utils;

namespace GameLogic
{
	// One level's page of eight sublevel boxes: shows what the player last saw, animates to the progress made since, and starts the chosen sublevel.
	public class LevelMenuController : LevelBoxContainerGui.IListener, LevelHelpPanelGui.IListener, LevelMenuPanelGui.IListener
	{
		private readonly LevelBoxContainerGui LevelBoxContainerGui;
		private readonly LevelHelpPanelGui LevelHelpPanelGui;
		private readonly LevelMenuPanelGui LevelMenuPanelGui;
		private readonly StateMachineData StateMachineData;
		private readonly IStateMachine StateMachine;
		private readonly ProfileManager ProfileManager;
		private readonly Index1<LevelSet> LevelIndex;

		public LevelMenuController(LevelBoxContainerGui levelBoxContainerGui, LevelHelpPanelGui levelHelpPanelGui, LevelMenuPanelGui levelMenuPanelGui, StateMachineData stateMachineData, IStateMachine stateMachine)
		{
			LevelBoxContainerGui = levelBoxContainerGui;
			LevelHelpPanelGui = levelHelpPanelGui;
			LevelMenuPanelGui = levelMenuPanelGui;
			StateMachineData = stateMachineData;
			StateMachine = stateMachine;
			ProfileManager = stateMachineData.ProfileManager;

			// a level opened since the menu was last seen is shown at once
			if (ProfileManager.CurrentProfile.UnlockedLevelVisual != ProfileManager.CurrentProfile.UnlockedLevelLogic)
			{
				ProfileManager.SetCurrentLevelIndex(ProfileManager.CurrentProfile.UnlockedLevelLogic);
				ProfileManager.SyncUnlockedLevel();
			}
			// Read after the sync above, so the page opens on the newly unlocked level.
			LevelIndex = ProfileManager.CurrentProfile.CurrentLevelIndex;

			RefreshLocalization();
			// The puzzle box gets the puzzle picture, and every other box gets its sublevel's
			// level data, so LevelDataBase must hold each non-puzzle sublevel of this level.
			foreach (var pair in LevelBoxContainerGui.LevelBoxGuiArray.TraverseWithIndex())
			{
				if (pair.Index == GameplayHelper.PuzzleSublevelIndex)
				{
					pair.Object.SetPuzzleImage();
				}
				else
				{
					pair.Object.SetLevelData(StateMachineData.LevelDataBase.Get(new LevelNumber(LevelIndex, pair.Index)).LevelData);
				}
			}
		}

		public void OnEnter(AnimationTriggerType closeButtonAnimation, AnimationTriggerType leftArrowButtonAnimation, AnimationTriggerType rightArrowButtonAnimation)
		{
			// Arrows are shown only toward real levels: on the first level the left arrow gets
			// Hide, and on the last level the right one does.
			LevelMenuPanelGui.Play(closeButtonAnimation, leftArrowButtonAnimation, rightArrowButtonAnimation, LevelIndex > SetInfoHelper.LevelSet.MinIndex, LevelIndex < SetInfoHelper.LevelSet.MaxIndex);

			// what was won since the last visit: new stars and opened boxes
			foreach (var pair in LevelBoxContainerGui.LevelBoxGuiArray.TraverseWithIndex())
			{
				var levelNumber = new LevelNumber(LevelIndex, pair.Index);
				pair.Object.ShowStar(ProfileManager.GetSublevelStarLogic(levelNumber), false);
				pair.Object.SetStateType(ProfileManager.GetSublevelStateTypeLogic(levelNumber), false);
				// Each box gets its Logic values before SyncSublevel is called for it.
				ProfileManager.SyncSublevel(levelNumber);
			}

			// The next level's lock starts at its Visual state and moves to its Logic state, and
			// only then is the status synced.
			LevelMenuPanelGui.SetRightLock(ProfileManager.GetLockStatusVisual(LevelIndex) != LockStatus.None, ProfileManager.GetLockStatusLogic(LevelIndex) != LockStatus.None);
			ProfileManager.SyncLockStatus(LevelIndex);

			var purchaseManager = StateMachineData.PurchaseManager;
			// Without an initialized purchase manager the paywall button shows an empty price.
			LevelMenuPanelGui.SetPaywall(ProfileManager.GetNeedPaywallButton(), purchaseManager.IsInitialized() ? purchaseManager.GetPurchasePrice(PurchaseManager.UnlockAllLevelsProductId) : string.Empty);

			if (ProfileManager.NeedShowMainLevelsComplete())
			{
				StateMachine.ShowDialoguePanel(StateMachineData.GetLocalizedText(LocalizedTextType.MainLevelsComplete), ProfileManager.SetMainLevelCompleteShowed);
			}
		}

		public void RefreshLocalization()
		{
			// With LevelIndex 3, "{level_number}" in the caption text becomes "3".
			LevelBoxContainerGui.SetCaption(StateMachineData.GetLocalizedText(LocalizedTextType.LevelCaption).Replace("{level_number}", LevelIndex.Value.ToString()));
			foreach (var pair in LevelBoxContainerGui.LevelBoxGuiArray.TraverseWithIndex())
			{
				var levelNumber = new LevelNumber(LevelIndex, pair.Index);
				// Uses the Visual values, so a language change redraws the boxes as they were last
				// seen.
				pair.Object.Set(ProfileManager.GetSublevelStateTypeVisual(levelNumber), ProfileManager.GetSublevelStarVisual(levelNumber), GameplayHelper.GetSublevelType(pair.Index), levelNumber);
			}
		}

		public void OnUpdate(float elapse)
		{
			LevelBoxContainerGui.OnUpdate(elapse);
			LevelHelpPanelGui.OnUpdate(elapse);
			LevelMenuPanelGui.OnUpdate(elapse);
		}

		// LevelBoxContainerGui.IListener

		public void OnLevelButtonClick(Index1<SublevelSet> index)
		{
			var levelNumber = new LevelNumber(LevelIndex, index);
			// The puzzle sublevel has its own state; every other box opens a mosaic with the real
			// ProfileManager as its profile.
			if (index == GameplayHelper.PuzzleSublevelIndex)
			{
				StateMachine.SetPuzzleState(levelNumber);
			}
			else
			{
				StateMachine.SetMosaicState(levelNumber, ProfileManager);
			}
		}

		public void OnLevelButtonClickInactive(Index1<SublevelSet> index)
		{
			LevelHelpPanelGui.Show(StateMachineData.GetLocalizedText(GetLockedHelp(index)));
		}

		// Why a box is locked: the purchase, or the sublevels that open it.
		private LocalizedTextType GetLockedHelp(Index1<SublevelSet> index)
		{
			// On level 3, with UnlockedLevelLogic 2 and level 2 LockedByPurchase, the purchase
			// help is shown; otherwise the help depends on the sublevel type.
			if (LevelIndex > ProfileManager.CurrentProfile.UnlockedLevelLogic && ProfileManager.GetLockStatusLogic(LevelIndex.Plus(-1)) == LockStatus.LockedByPurchase)
			{
				return LocalizedTextType.LevelLockedByPurchaseHelp;
			}
			switch (GameplayHelper.GetSublevelType(index))
			{
				case SublevelType.Bonus:
					return LocalizedTextType.BonusSublevelLockedHelp;
				case SublevelType.Puzzle:
					return LocalizedTextType.PuzzleSublevelLockedHelp;
				default:
					return LocalizedTextType.SublevelLockedHelp;
			}
		}

		// LevelMenuPanelGui.IListener

		public void OnCloseButtonClick()
		{
			StateMachine.SetMainMenuState();
		}

		public void OnLeftButtonClick()
		{
			ShowLevel(LevelIndex.Plus(-1));
		}

		public void OnRightButtonClick()
		{
			ShowLevel(LevelIndex.Plus(1));
		}

		// The page of another level is a fresh level menu.
		private void ShowLevel(Index1<LevelSet> levelIndex)
		{
			// Stored in the profile first, since the new controller reads CurrentLevelIndex in its
			// constructor.
			ProfileManager.SetCurrentLevelIndex(levelIndex);
			StateMachine.SetLevelMenuState();
		}

		public void OnPaywallButtonClick()
		{
			StateMachineData.PurchaseManager.BuyProductId(PurchaseManager.UnlockAllLevelsProductId, purchased =>
			{
				// A failed purchase changes nothing; a success is recorded with IosPurchase, and
				// the rebuilt menu reads the locks and the paywall again.
				if (purchased)
				{
					ProfileManager.IosPurchase();
					StateMachine.SetLevelMenuState();
				}
			});
		}
	}
}
