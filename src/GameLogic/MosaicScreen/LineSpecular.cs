/*
 * Moves a shine sprite along the grid's diagonal, restarting every ColorSpecularPeriod seconds.
 * Its opacity follows a MoveableBool, so SetVisible fades it in or out instead of switching it at
 * once.
 */
using UnityEngine;
using Utils;

namespace GameLogic
{
	// A shine that sweeps diagonally over the grid once per specular period, in step with the crystals' shine.
	public class LineSpecular
	{
		private readonly GameObject GameObject;
		private readonly SpriteRenderer SpriteRenderer;
		private readonly LevelData LevelData;
		private readonly MoveableBool Visible = new MoveableBool(false);
		private float Time;

		public LineSpecular(MosaicSceneHierarchy mosaicSceneHierarchy, LevelData levelData)
		{
			LevelData = levelData;
			GameObject = RenderHelper.CreateGameObject("Gameplay/LineSpecularPref");
			GameObject.transform.SetParent(mosaicSceneHierarchy.GridGameObject.transform);
			SpriteRenderer = GameObject.GetComponent<SpriteRenderer>();
			GameObject.SetActive(false);
		}

		public void SetVisible(bool visible)
		{
			Visible.Set(visible);
		}

		public void OnUpdate(float elapse)
		{
			Time += elapse;
			Visible.OnUpdate(elapse);

			// The sweep advances 5 diagonal steps per second. On a 6 by 4 grid it covers 6 + 4 =
			// 10 steps, so it is shown during the first 2 seconds of each period.
			var diagonal = Helper.Mod(Time, MosaicGridManager.ColorSpecularPeriod) / 0.2f;
			var onGrid = diagonal <= LevelData.LevelGrid.RowCount + LevelData.LevelGrid.ColumnCount;
			GameObject.SetActive(Visible.NoZero() && onGrid);
			if (GameObject.activeSelf)
			{
				// Each diagonal step moves half a cell right and half a cell down.
				GameObject.transform.localPosition = GridHelper.ToVector3Local(diagonal / 2, diagonal / 2, 4.05f);
				SpriteRenderer.color = RenderHelper.WhiteColor(Visible.ValueFloat);
			}
		}
	}
}
