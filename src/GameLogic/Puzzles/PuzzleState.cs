/*
 * Hosts one puzzle. The constructor finds the shared puzzle panels and builds start settings for
 * the level. It then picks the controller class by the settings' PuzzleType and registers the
 * controller as listener of the four panels that have buttons. After that, update, localization
 * and exit are all forwarded to the controller, and the black dim panel is handed to the state
 * machine.
 */
using Utils;

namespace GameLogic
{
    // The eighth sublevel of a level: the level's picture puzzle.
    public class PuzzleState : State {
        private readonly PuzzlePanelGui PuzzlePanelGui;
        private readonly PuzzleTopRightPanelGui PuzzleTopRightPanelGui;
        private readonly PuzzleTopLeftPanelGui PuzzleTopLeftPanelGui;
        private readonly PuzzleHelpPanelGui PuzzleHelpPanelGui;
        private readonly PuzzleCompletedPanelGui PuzzleCompletedPanelGui;
        private readonly PuzzleWinPanelGui PuzzleWinPanelGui;
        private readonly DimPanelGui DimPanelGui;
        private readonly BlackDimPanelGui BlackDimPanelGui;

        private readonly IPuzzleController PuzzleController;

        public PuzzleState(StateMachineData stateMachineData, IStateMachine stateMachine, LevelNumber levelNumber) : base(stateMachineData, stateMachine) {
            PuzzlePanelGui = PuzzlePanelGui.Find();
            PuzzleTopRightPanelGui = PuzzleTopRightPanelGui.Find();
            PuzzleTopLeftPanelGui = PuzzleTopLeftPanelGui.Find();
            PuzzleHelpPanelGui = PuzzleHelpPanelGui.Find();
            PuzzleCompletedPanelGui = PuzzleCompletedPanelGui.Find(stateMachineData.AssetBundleManager);
            PuzzleWinPanelGui = PuzzleWinPanelGui.Find();
            DimPanelGui = DimPanelGui.Find();
            BlackDimPanelGui = BlackDimPanelGui.Find();

            // The panels must be found first: the controller's constructor receives them and shows
            // them straight away.
            PuzzleController = CreatePuzzleController(levelNumber, StartSettings.Create(levelNumber.Level));

            // Listeners are set only after the controller exists; IPuzzleController carries all
            // four listener interfaces.
            PuzzleTopRightPanelGui.SetListener(PuzzleController);
            PuzzleTopLeftPanelGui.SetListener(PuzzleController);
            PuzzleHelpPanelGui.SetListener(PuzzleController);
            PuzzleWinPanelGui.SetListener(PuzzleController);
        }

        private IPuzzleController CreatePuzzleController(LevelNumber levelNumber, StartSettings startSettings) {
            // Example: PuzzleType.Fifteen builds Puzzle4Controller and casts the settings to
            // Puzzle4StartSettings; a settings object of another runtime type makes that cast
            // throw InvalidCastException. Any type not listed throws ImpossibleCaseException.
            switch (startSettings.PuzzleType) {
                case PuzzleType.Fifteen:
                    return new Puzzle4Controller(levelNumber, (Puzzle4StartSettings)startSettings, PuzzlePanelGui, PuzzleTopRightPanelGui, PuzzleTopLeftPanelGui,
                        PuzzleHelpPanelGui, PuzzleCompletedPanelGui, PuzzleWinPanelGui, DimPanelGui, StateMachineData, StateMachine);
                case PuzzleType.Puzzle5:
                    return new Puzzle5Controller(levelNumber, (Puzzle5StartSettings)startSettings, PuzzlePanelGui, PuzzleTopRightPanelGui, PuzzleTopLeftPanelGui,
                        PuzzleHelpPanelGui, PuzzleCompletedPanelGui, PuzzleWinPanelGui, DimPanelGui, StateMachineData, StateMachine);
                case PuzzleType.Puzzle6:
                    return new Puzzle6Controller(levelNumber, (Puzzle6StartSettings)startSettings, PuzzlePanelGui, PuzzleTopRightPanelGui, PuzzleTopLeftPanelGui,
                        PuzzleHelpPanelGui, PuzzleCompletedPanelGui, PuzzleWinPanelGui, DimPanelGui, StateMachineData, StateMachine);
                case PuzzleType.Puzzle7:
                    return new Puzzle7Controller(levelNumber, (Puzzle7StartSettings)startSettings, PuzzlePanelGui, PuzzleTopRightPanelGui, PuzzleTopLeftPanelGui,
                        PuzzleHelpPanelGui, PuzzleCompletedPanelGui, PuzzleWinPanelGui, DimPanelGui, StateMachineData, StateMachine);
                default:
                    throw new ImpossibleCaseException();
            }
        }

        public override void RefreshLocalization() {
            PuzzleController.RefreshLocalization();
        }

        public override void OnUpdate(float elapse) {
            PuzzleController.OnUpdate(elapse);
        }

        public override BlackDimPanelGui GetBlackDimPanelGui() {
            // StateMachine shows this panel whenever its dialogue panel is visible.
            return BlackDimPanelGui;
        }

        public override void OnExit(bool hideCloseButton, bool hideLeftArrowButton, bool hideRightArrowButton) {
            // The flags are not used here; leaving only destroys the controller's grid and hides
            // its panels.
            PuzzleController.Destroy();
        }
    }
}
