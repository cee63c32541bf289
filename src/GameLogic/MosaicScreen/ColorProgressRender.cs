/*
 * Keeps one GroupProgressRender for each clue group in a colour's rows and columns, each given the
 * grid object and the colour. OnUpdate eases a visibility flag at speed 3 and multiplies it by the
 * eye controller's border alpha. The result goes to every render only when the versioned alpha
 * reports a change. GenerateGroupRender destroys and rebuilds the renders and resets the alpha to
 * zero, so rebuilt clues start transparent and fade in if the colour is visible.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Utils;

namespace GameLogic
{
	// The clue numbers of one colour; only the selected colour's are visible.
	public class ColorProgressRender
	{
		public readonly ColorProgress ColorProgress;
		public readonly List<GroupProgressRender> RowProgressRender = new List<GroupProgressRender>();
		public readonly List<GroupProgressRender> ColumnProgressRender = new List<GroupProgressRender>();

		private readonly MosaicEyeController MosaicEyeController;
		private readonly GameObject GridGameObject;
		private readonly Color Color;
		private readonly MoveableBool Visible = new MoveableBool(false);
		private VersionFloat01 Alpha;

		public ColorProgressRender(MosaicEyeController mosaicEyeController, ColorProgress colorProgress, GameObject gridGameObject, Color color)
		{
			MosaicEyeController = mosaicEyeController;
			ColorProgress = colorProgress;
			GridGameObject = gridGameObject;
			Color = color;
			Visible.SetSpeed(3);
			GenerateGroupRender();
		}

		// The groups are rebuilt by LevelProgress when the gameplay mode changes.
		public void GenerateGroupRender()
		{
			// The old renders are destroyed before the lists are cleared; clearing alone would
			// drop the references but leave their objects in place.
			foreach (var render in RowProgressRender.Concat(ColumnProgressRender))
			{
				render.Destroy();
			}
			RowProgressRender.Clear();
			ColumnProgressRender.Clear();

			foreach (var lineProgress in ColorProgress.RowProgressList)
			{
				RowProgressRender.AddRange(lineProgress.GroupProgressList.Select(CreateRender));
			}
			foreach (var lineProgress in ColorProgress.ColumnProgressList)
			{
				ColumnProgressRender.AddRange(lineProgress.GroupProgressList.Select(CreateRender));
			}
			// A fresh versioned value and an explicit SetAlpha(0) make the new renders start fully
			// transparent, whatever alpha the old ones had.
			Alpha = new VersionFloat01(0);
			SetAlpha(0);
		}

		private GroupProgressRender CreateRender(GroupProgress groupProgress)
		{
			return new GroupProgressRender(groupProgress, GridGameObject, Color);
		}

		public void SetVisible(bool visible)
		{
			Visible.Set(visible);
		}

		public GroupProgressRender Find(GroupProgress groupProgress)
		{
			// Matches by reference across rows then columns; it returns null when no render holds
			// the given group.
			return RowProgressRender.Concat(ColumnProgressRender).FirstOrDefault(render => render.GroupProgress == groupProgress);
		}

		public void OnUpdate(float elapse)
		{
			Visible.OnUpdate(elapse);
			// Worked example: with the visibility value at 0.5 and a border alpha of 0.8, every
			// clue of this colour draws at 0.4.
			Alpha.Set(Visible.ValueFloat * MosaicEyeController.BorderAlpha);
			if (Alpha.Changed)
			{
				SetAlpha(Alpha.CurrentValue);
			}
		}

		private void SetAlpha(float alpha)
		{
			foreach (var render in RowProgressRender.Concat(ColumnProgressRender))
			{
				render.SetAlpha(alpha);
			}
		}
	}
}
