using System.Collections.Generic;
using System.Linq;

namespace GameLogic
{
	// A node of the effect graph that a logic call returns: it starts once every process it waits on has finished.
	public abstract class FxProcess
	{
		public enum GroupType
		{
			None,
			ShowGrid,
			SwitchColor,
			BonusCellOpen,
			CellOpenTimeout,
			RefreshBonusPanel,
			Blast,
			Mistake,
			AfterBonusFly,
			CellOpen,
			FinishGame,
			CompleteGroup,
			CompleteColor,
			Question,
			PuzzleSimple
		}

		public readonly GroupType Group;
		private readonly List<FxProcess> DependencyList = new List<FxProcess>();

		protected FxProcess() : this(GroupType.None)
		{
		}

		protected FxProcess(GroupType group)
		{
			Group = group;
		}

		public IEnumerable<FxProcess> Dependencies
		{
			get { return DependencyList; }
		}

		// A process never waits on itself (LevelProgress passes lists that may hold it).
		public void StartAfter(FxProcess fxProcess)
		{
			if (fxProcess != this)
			{
				DependencyList.Add(fxProcess);
			}
		}

		public void StartAfter(IEnumerable<FxProcess> fxProcessList)
		{
			foreach (var fxProcess in fxProcessList)
			{
				StartAfter(fxProcess);
			}
		}
	}

	public class MoveResult
	{
		private readonly List<FxProcess> FxProcessList = new List<FxProcess>();

		public bool Unable;
		public int MistakeCount;

		public T Add<T>(T fxProcess) where T : FxProcess
		{
			FxProcessList.Add(fxProcess);
			return fxProcess;
		}

		public IEnumerable<FxProcess> TraverseFxProcess()
		{
			return FxProcessList;
		}

		public IEnumerable<FxProcess> TraverseFxProcess(FxProcess.GroupType group)
		{
			return FxProcessList.Where(fxProcess => fxProcess.Group == group);
		}
	}

	// A pure delay.
	public class TimeoutFxProcess : FxProcess
	{
		public readonly float Timeout;

		public TimeoutFxProcess(float timeout, GroupType group) : base(group)
		{
			Timeout = timeout;
		}
	}

	// A join node that does nothing.
	public class DummyFxProcess : FxProcess
	{
	}
}
