/*
 * Base for each puzzle controller. The constructor deals a progress until it is unsolved, then
 * builds the grid manager from it and the effect controller from the grid manager through the
 * abstract factories, in that order, and shows the puzzle panels. Each frame OnUpdate advances
 * grid, effects and panels. Once the progress is completed and no effect is playing, it wins
 * exactly once: the subclass's OnWin runs, then the sublevel is recorded and the win panels
 * appear. Subclasses call base.OnUpdate first and read input only while Enable holds.
 */
using UnityEngine;

namespace GameLogic
{
    // What PuzzleState needs of any puzzle's controller.
    public interface IPuzzleController : PuzzleTopRightPanelGui.IListener, PuzzleTopLeftPanelGui.IListener, PuzzleHelpPanelGui.IListener, PuzzleWinPanelGui.IListener {
        void OnUpdate(float elapse);
        void RefreshLocalization();
        void Destroy();
    }

    public abstract class PuzzleController<TStartSettings, TProgress, TGridManager, TFxController> : IPuzzleController
        where TStartSettings : StartSettings
        where TProgress : PuzzleProgress<TStartSettings>
        where TGridManager : class, IPuzzleGridManager
        where TFxController : PuzzleFxController<TGridManager> {

        protected readonly LevelNumber LevelNumber;
        protected readonly StateMachineData StateMachineData;
        protected readonly IStateMachine StateMachine;
        protected readonly Camera Camera;
        protected readonly TProgress Progress;
        protected readonly TGridManager GridManager;
        protected readonly TFxController FxController;

        readonly PuzzlePanelGui PuzzlePanelGui;
        readonly PuzzleTopRightPanelGui PuzzleTopRightPanelGui;
        readonly PuzzleTopLeftPanelGui PuzzleTopLeftPanelGui;
        readonly PuzzleHelpPanelGui PuzzleHelpPanelGui;
        readonly PuzzleCompletedPanelGui PuzzleCompletedPanelGui;
        readonly PuzzleWinPanelGui PuzzleWinPanelGui;
        readonly DimPanelGui DimPanelGui;

        /// <summary>
        /// True while the help panel is open. It keeps Enable false so no moves are made behind the
        /// panel.
        /// </summary>
        bool HelpShowed;
        /// <summary>
        /// Latches the win so Win runs once per controller, even though Progress.Completed stays
        /// true on later frames.
        /// </summary>
        bool Won;

        protected PuzzleController(LevelNumber levelNumber, TStartSettings startSettings, PuzzlePanelGui puzzlePanelGui, PuzzleTopRightPanelGui puzzleTopRightPanelGui,
            PuzzleTopLeftPanelGui puzzleTopLeftPanelGui, PuzzleHelpPanelGui puzzleHelpPanelGui, PuzzleCompletedPanelGui puzzleCompletedPanelGui,
            PuzzleWinPanelGui puzzleWinPanelGui, DimPanelGui dimPanelGui, StateMachineData stateMachineData, IStateMachine stateMachine) {
            LevelNumber = levelNumber;
            PuzzlePanelGui = puzzlePanelGui;
            PuzzleTopRightPanelGui = puzzleTopRightPanelGui;
            PuzzleTopLeftPanelGui = puzzleTopLeftPanelGui;
            PuzzleHelpPanelGui = puzzleHelpPanelGui;
            PuzzleCompletedPanelGui = puzzleCompletedPanelGui;
            PuzzleWinPanelGui = puzzleWinPanelGui;
            DimPanelGui = dimPanelGui;
            StateMachineData = stateMachineData;
            StateMachine = stateMachine;
            // The main camera is read once here; subclasses use it for pointer picking.
            Camera = Camera.main;

            // a shuffle that happens to end solved is dealt again
            var random = new System.Random();
            // The factories are called from this base constructor, so they run before the subclass
            // constructor body. They can use only their arguments, field initializers and the
            // fields set above.
            do {
                Progress = ConstructPuzzleProgress(random, startSettings);
            } while (Progress.IsComplete());
            GridManager = ConstructGridManager(Progress);
            FxController = ConstructPuzzleFxController(GridManager);

            PuzzlePanelGui.Show(levelNumber);
            PuzzleTopRightPanelGui.SetActive(true);
            PuzzleTopLeftPanelGui.SetActive(true);
        }

        protected abstract TProgress ConstructPuzzleProgress(System.Random random, TStartSettings startSettings);

        protected abstract TGridManager ConstructGridManager(TProgress progress);

        protected abstract TFxController ConstructPuzzleFxController(TGridManager gridManager);

        protected abstract string GetPuzzleDescription();

        protected abstract void OnWin();

        // Moves are made while the puzzle is unsolved and no panel covers it.
        protected bool Enable {
            // IsStateFocused is false while a dialogue is visible or a state switch is pending,
            // which also stops moves.
            get { return !Progress.Completed && !HelpShowed && StateMachine.IsStateFocused(); }
        }

        public void RefreshLocalization() {
            PuzzleHelpPanelGui.SetDescription(GetPuzzleDescription());
        }

        public virtual void OnUpdate(float elapse) {
            GridManager.OnUpdate(elapse);
            FxController.OnUpdate(elapse);

            PuzzleHelpPanelGui.OnUpdate(elapse);
            PuzzleCompletedPanelGui.OnUpdate(elapse);
            PuzzleWinPanelGui.OnUpdate(elapse);
            DimPanelGui.OnUpdate(elapse);

            // Waiting for FxController lets the last move's animation finish before OnWin and the
            // win panels.
            if (!Won && Progress.Completed && !FxController.InProcess()) {
                Won = true;
                OnWin();
                Win();
            }
        }

        // The sublevel is completed in the profile (with the money once); the win panel leads back to the level menu.
        void Win() {
            ProfileManager profileManager = StateMachineData.ProfileManager;
            // The reward is decided before CompleteSublevel records the sublevel; it is 0 when the
            // profile reports no money reward for this level.
            int money = profileManager.ExistMoneyReward(LevelNumber) ? StateMachineData.DataBase.GetLevelMoney(LevelNumber) : 0;
            profileManager.CompleteSublevel(LevelNumber, 3);
            PuzzleCompletedPanelGui.Show(LevelNumber.Level);
            PuzzleWinPanelGui.Show(money);
            DimPanelGui.SetVisible(true, false);
        }

        /// <summary>
        /// Called from PuzzleState.OnExit when the state machine leaves the puzzle.
        /// </summary>
        public void Destroy() {
            GridManager.Destroy();
            PuzzlePanelGui.Hide();
            PuzzleTopRightPanelGui.SetActive(false);
            PuzzleTopLeftPanelGui.SetActive(false);
        }

        public void OnPuzzleCloseButtonClick() {
            GameplayHelper.SetLevelMenuState(StateMachine, StateMachineData.ProfileManager);
        }

        public void OnPuzzleHelpButtonClick() {
            // After a win the help button does nothing, so the help panel cannot open over the win
            // panel.
            if (!Won) {
                HelpShowed = true;
                PuzzleHelpPanelGui.SetDescription(GetPuzzleDescription());
                PuzzleHelpPanelGui.SetVisible(true);
                DimPanelGui.SetVisible(true, false);
            }
        }

        public void OnPuzzleHelpOkButtonClick() {
            HelpShowed = false;
            PuzzleHelpPanelGui.SetVisible(false);
            DimPanelGui.SetVisible(false, false);
        }

        public void OnPuzzleWinOkButtonClick() {
            // Both the close button and the win panel's OK button lead to the same level-menu
            // switch.
            GameplayHelper.SetLevelMenuState(StateMachine, StateMachineData.ProfileManager);
        }
    }
}
