using UnityEngine;
using Utils;

namespace GameLogic
{
	// A passing displacement of the cells around a centre cell; shifts are in cells, x the row and y the column.
	public abstract class PositionModificator
	{
		protected readonly float Amplitude;
		protected readonly Index2<LevelGrid> CenterCellCoord;
		protected readonly float LifeTime;
		protected float Time;

		protected PositionModificator(float amplitude, Index2<LevelGrid> centerCellCoord, float lifeTime)
		{
			Amplitude = amplitude;
			CenterCellCoord = centerCellCoord;
			LifeTime = lifeTime;
		}

		public void OnUpdate(float elapse)
		{
			Time += elapse;
		}

		public bool TimeExpired()
		{
			return Time >= LifeTime;
		}

		public Vector2 GetShift(Index2<LevelGrid> cellCoord)
		{
			var direction = new Vector2(cellCoord.Row - CenterCellCoord.Row, cellCoord.Column - CenterCellCoord.Column);
			var distance = direction.magnitude;
			// The centre cell has no direction and gets no shift. This also keeps the division
			// below, and the one in ImpactPositionModificator, off zero.
			if (distance == 0)
			{
				return Vector2.zero;
			}
			// The unit vector away from the centre, scaled by the length that the subclass gives
			// for this distance.
			return direction / distance * GetShift(distance);
		}

		protected abstract float GetShift(float distance);
	}

	// A ring that runs outwards from the centre and fades.
	public class WavePositionModificator : PositionModificator
	{
		const float Speed = 10f;
		const float Width = 1.5f;

		public WavePositionModificator(float amplitude, Index2<LevelGrid> centerCellCoord)
			: base(amplitude, centerCellCoord, 1.5f)
		{
		}

		protected override float GetShift(float distance)
		{
			// The ring's radius is Time * Speed, and front runs from -1 to 1 across the ring's
			// Width in cells. At Time 0.5 the ring is at 5 cells and moves cells from 3.5 to 6.5
			// cells out.
			var front = (distance - Time * Speed) / Width;
			if (Mathf.Abs(front) > 1)
			{
				return 0;
			}
			// The cosine is 1 at the ring's middle and 0 at its edges. The whole wave fades
			// linearly to zero at the 1.5 lifetime, and its peak is 0.3 of Amplitude.
			return Amplitude * 0.3f * Mathf.Cos(front * Mathf.PI / 2) * (1 - Time / LifeTime);
		}
	}

	// A single push away from the centre that weakens with the distance.
	public class ImpactPositionModificator : PositionModificator
	{
		public ImpactPositionModificator(float amplitude, Index2<LevelGrid> centerCellCoord)
			: base(amplitude, centerCellCoord, 0.5f)
		{
		}

		protected override float GetShift(float distance)
		{
			// The time is clamped to 1 so that Impulse is never read past the lifetime. Other
			// cells are at least 1 cell away, so a cell never moves more than Amplitude times
			// Impulse.
			return Amplitude * Helper.Impulse(Mathf.Min(Time / LifeTime, 1)) / distance;
		}
	}
}
