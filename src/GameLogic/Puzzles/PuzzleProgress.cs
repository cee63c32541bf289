/*
 * Holds a puzzle's start settings, typed for the subclass and also exposed as the base type
 * through IPuzzleProgress, which is how the grid manager reads Row and Column. Subclasses decide
 * completion in IsComplete and call CheckComplete, which sets Completed but never clears it.
 */
namespace GameLogic
{
    public interface IPuzzleProgress {
        StartSettings StartSettings { get; }
    }

    public abstract class PuzzleProgress<TStartSettings> : IPuzzleProgress where TStartSettings : StartSettings {
        public readonly TStartSettings StartSettings;

        protected PuzzleProgress(TStartSettings startSettings) {
            StartSettings = startSettings;
        }

        StartSettings IPuzzleProgress.StartSettings {
            get { return StartSettings; }
        }

        // Latched by the moves; the controller wins once the effects are over.
        public bool Completed { get; private set; }

        public abstract bool IsComplete();

        protected void CheckComplete() {
            if (IsComplete()) {
                Completed = true;
            }
        }
    }
}
