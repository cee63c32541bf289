/*
 * Runs the visual effects of a puzzle move in dependency order. A move's effects go into a wait
 * list. Each OnUpdate ages the running renders, drops the finished ones, then starts every queued
 * process whose dependencies are neither waiting nor running. A process gets its render from the
 * subclass's GetPuzzleFxProcessRender first; otherwise a timeout gets a timed render and a dummy
 * gets a zero-time one. Puzzle renders apply their effect through the subclass's Execute in Start
 * and are finished at once, and InProcess stays true while anything is queued or running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Utils;

namespace GameLogic
{
    // A started effect: it finishes when its time is over.
    public class FxProcessRender {
        public readonly FxProcess FxProcess;
        /// <summary>
        /// Seconds still to run. It may go below zero, and any value at or below zero counts as
        /// finished, so a zero-time render is finished before its first update.
        /// </summary>
        float TimeLeft;

        public FxProcessRender(FxProcess fxProcess, float time) {
            FxProcess = fxProcess;
            TimeLeft = time;
        }

        public virtual void Start() {
        }

        public void OnUpdate(float elapse) {
            TimeLeft -= elapse;
        }

        public bool Finished {
            get { return TimeLeft <= 0f; }
        }
    }

    // A puzzle effect: the fx controller shows it at once, the following timeouts give the pause.
    public class PuzzleFxProcessRender<TGridManager> : FxProcessRender where TGridManager : class, IPuzzleGridManager {
        readonly PuzzleFxController<TGridManager> FxController;

        /// <summary>
        /// Zero time means the effect is applied in Start and the render is already finished, so
        /// OnUpdate never adds it to the running list.
        /// </summary>
        public PuzzleFxProcessRender(PuzzleFxController<TGridManager> fxController, FxProcess fxProcess) : base(fxProcess, 0f) {
            FxController = fxController;
        }

        public override void Start() {
            FxController.Execute(FxProcess);
        }
    }

    public abstract class PuzzleFxController<TGridManager> where TGridManager : class, IPuzzleGridManager {
        protected readonly TGridManager GridManager;
        /// <summary>
        /// Processes queued by Execute(MoveResult) that have not started, in queue order;
        /// FirstOrDefault picks the earliest one that can start.
        /// </summary>
        readonly List<FxProcess> WaitList = new List<FxProcess>();
        /// <summary>
        /// Started renders that have not finished; a process counts as running while its render is
        /// in this list.
        /// </summary>
        readonly List<FxProcessRender> RenderList = new List<FxProcessRender>();

        protected PuzzleFxController(TGridManager gridManager) {
            GridManager = gridManager;
        }

        public abstract FxProcessRender GetPuzzleFxProcessRender(FxProcess fxProcess);

        public abstract void Execute(FxProcess fxProcess);

        // Only queues: the processes start in OnUpdate once the ones they wait on have finished.
        public void Execute(MoveResult moveResult) {
            WaitList.AddRange(moveResult.TraverseFxProcess());
        }

        public bool InProcess() {
            return WaitList.Any() || RenderList.Any();
        }

        public void OnUpdate(float elapse) {
            foreach (FxProcessRender render in RenderList) {
                render.OnUpdate(elapse);
            }
            // Removing after the updates lets the dependents of a just-finished render start in
            // this same call.
            RenderList.RemoveAll(render => render.Finished);

            FxProcess fxProcess;
            // Repeats until nothing queued can start, because starting one process may finish it
            // at once and unblock later ones. Example: timeout A of 0.5 s, then B depending on A;
            // A starts and stays in RenderList, and B waits until updates have used up A's 0.5 s.
            while ((fxProcess = WaitList.FirstOrDefault(CanStart)) != null) {
                WaitList.Remove(fxProcess);
                FxProcessRender render = GetFxProcessRender(fxProcess);
                render.Start();
                if (!render.Finished) {
                    RenderList.Add(render);
                }
            }
        }

        bool CanStart(FxProcess fxProcess) {
            // A dependency counts as done once it is in neither list, so a dependency that was
            // never queued here does not block.
            return fxProcess.Dependencies.All(dependency => !WaitList.Contains(dependency) && RenderList.All(render => render.FxProcess != dependency));
        }

        FxProcessRender GetFxProcessRender(FxProcess fxProcess) {
            // A subclass render takes precedence; null falls through to the built-in timeout and
            // dummy kinds.
            FxProcessRender render = GetPuzzleFxProcessRender(fxProcess);
            if (render != null) {
                return render;
            }
            if (fxProcess is TimeoutFxProcess) {
                return new FxProcessRender(fxProcess, ((TimeoutFxProcess)fxProcess).Timeout);
            }
            if (fxProcess is DummyFxProcess) {
                return new FxProcessRender(fxProcess, 0f);
            }
            // A process of any other type without a subclass render throws here.
            throw new Exception(string.Format("Unknown stateFxProcess {0}", fxProcess.GetType().Name.Envelope()));
        }
    }
}
