/*
 * Each Clone method returns a new state with the same type, level and fill time, so only OnUpdate
 * changes a state in place.
 */
using System;
using DataBaseLib;

namespace GameLogic
{
	// The charge of one bonus button, from 0 to 1: it fills over time and with the bonuses picked up.
	public class BonusState
	{
		public readonly BonusType BonusType;
		public readonly BonusLevelType BonusLevelType;
		public readonly float TotalFillTimeSecond;
		public float Fill { get; private set; }

		public BonusState(BonusType bonusType, BonusLevelType bonusLevelType, float fill, float totalFillTimeSecond)
		{
			BonusType = bonusType;
			BonusLevelType = bonusLevelType;
			// A fill above 1 is capped, so CloneAdd cannot overfill a bonus.
			Fill = Math.Min(1f, fill);
			TotalFillTimeSecond = totalFillTimeSecond;
		}

		public BonusState CloneFill()
		{
			return new BonusState(BonusType, BonusLevelType, 1f, TotalFillTimeSecond);
		}

		public BonusState CloneEmpty()
		{
			return new BonusState(BonusType, BonusLevelType, 0f, TotalFillTimeSecond);
		}

		public BonusState CloneAdd(float delta)
		{
			return new BonusState(BonusType, BonusLevelType, Fill + delta, TotalFillTimeSecond);
		}

		public void OnUpdate(float elapse)
		{
			// For example, with a 20-second fill time a 0.5-second frame adds 0.025, and the fill
			// stops at 1.
			Fill = Math.Min(1f, Fill + elapse / TotalFillTimeSecond);
		}

		public bool IsAvailable()
		{
			// A bonus is available only when fully charged.
			return Fill >= 1f;
		}
	}
}
