/*
 * Draws one clue number as text parented to the grid and places it outside the grid. The text
 * turns grey once its group is completed, and SetAlpha scales its opacity. The same position is
 * reused for the wave explosion effect.
 */
using UnityEngine;

namespace GameLogic
{
	// One clue number: left of its row or above its column, the last group next to the grid.
	public class GroupProgressRender
	{
		public readonly GroupProgress GroupProgress;
		private readonly GameObject GridGameObject;
		private readonly TextGui Text;
		private readonly Color Color;
		private readonly Vector3 Position;
		private float Alpha;

		public GroupProgressRender(GroupProgress groupProgress, GameObject gridGameObject, Color color)
		{
			GroupProgress = groupProgress;
			GridGameObject = gridGameObject;
			Color = color;

			// For a line with GroupCount 3, group indexes 0, 1 and 2 give shifts -3, -2 and -1, so
			// the last group sits one cell before the grid's first cell.
			var shift = groupProgress.GroupIndex - groupProgress.GroupCount;
			Position = groupProgress.LineType == LineType.Row
				? GridHelper.ToVector3Local(groupProgress.LineIndex, shift, 4.2f)
				: GridHelper.ToVector3Local(shift, groupProgress.LineIndex, 4.2f);

			Text = new TextGui(RenderHelper.CreateGameObject("Gameplay/GroupNumberPref"));
			Text.GameObject.transform.SetParent(gridGameObject.transform);
			Text.GameObject.transform.localPosition = Position;
			Text.SetText(groupProgress.Count.ToString());
		}

		public void SetAlpha(float alpha)
		{
			Alpha = alpha;
			// At zero alpha the text is deactivated rather than drawn transparent.
			Text.SetActive(alpha > 0);
			Refresh();
		}

		public void Refresh()
		{
			// A completed group uses half-transparent grey, which is then multiplied again by
			// Alpha.
			var color = GroupProgress.Completed ? new Color(0.5f, 0.5f, 0.5f, 0.5f) : Color;
			color.a *= Alpha;
			Text.SetColor(color);
		}

		public IFxObject CreateWaveExplosion()
		{
			return new SimpleFxObject("Gameplay/GroupWaveExplosionPref").Place(GridGameObject, Position);
		}

		public void Destroy()
		{
			RenderHelper.DestroyGameObject(Text.GameObject);
		}
	}
}
