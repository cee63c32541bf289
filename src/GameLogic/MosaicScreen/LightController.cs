/*
 * Creates one row strip and one column strip under the grid, both hidden until Set is called. Set
 * centres the row strip on the grid's middle column and the column strip on its middle row, so
 * together they cross at the hovered cell. RefreshDarkTheme switches each strip's Bright and Dark
 * children and has to be called again when the theme setting changes.
 */
using UnityEngine;
using Utils;

namespace GameLogic
{
	// Highlights the row and the column of the hovered cell, bright or dark after the theme.
	public class LightController
	{
		private readonly SettingsManager SettingsManager;
		private readonly LevelData LevelData;
		private readonly GameObject RowLight;
		private readonly GameObject ColumnLight;

		public LightController(MosaicSceneHierarchy mosaicSceneHierarchy, LevelData levelData, SettingsManager settingsManager)
		{
			SettingsManager = settingsManager;
			LevelData = levelData;
			// The prefabs are scaled in cells: the row strip spans ColumnCount cells and the
			// column strip spans RowCount cells.
			RowLight = CreateLight("Gameplay/RowLightPref", mosaicSceneHierarchy.GridGameObject, new Vector3(levelData.LevelGrid.ColumnCount, 1, 1));
			ColumnLight = CreateLight("Gameplay/ColumnLightPref", mosaicSceneHierarchy.GridGameObject, new Vector3(1, levelData.LevelGrid.RowCount, 1));
		}

		private static GameObject CreateLight(string prefabName, GameObject gridGameObject, Vector3 scale)
		{
			var gameObject = RenderHelper.CreateGameObject(prefabName);
			gameObject.transform.SetParent(gridGameObject.transform);
			gameObject.transform.localScale = scale;
			gameObject.SetActive(false);
			return gameObject;
		}

		public void Set(Index2<LevelGrid> cellCoord)
		{
			// With 5 columns the centre is (5 - 1) / 2 = 2, which is the middle column; with 4
			// columns it is 1.5, halfway between the two middle columns.
			RowLight.transform.localPosition = GridHelper.ToVector3Local(cellCoord.Row, (LevelData.LevelGrid.ColumnCount - 1) / 2f, 0.05f);
			ColumnLight.transform.localPosition = GridHelper.ToVector3Local((LevelData.LevelGrid.RowCount - 1) / 2f, cellCoord.Column, 0.05f);
			RowLight.SetActive(true);
			ColumnLight.SetActive(true);
		}

		public void Hide()
		{
			RowLight.SetActive(false);
			ColumnLight.SetActive(false);
		}

		public void RefreshDarkTheme()
		{
			foreach (var light in new[] { RowLight, ColumnLight })
			{
				// Exactly one of the two children stays active for the current setting.
				RenderHelper.GetChild(light, "Bright").SetActive(!SettingsManager.DarkTheme.Value);
				RenderHelper.GetChild(light, "Dark").SetActive(SettingsManager.DarkTheme.Value);
			}
		}
	}
}
