/*
 * Places a background sprite under the mosaic grid, parented to the grid object and centred on it,
 * and fades it in once Show is called. It starts hidden. Each OnUpdate ticks the visibility,
 * toggles the object active only when its zero state changes, and updates the sprite's alpha only
 * when the value changes.
 */
using UnityEngine;
using Utils;

namespace GameLogic
{
	// Отвечает за квадрат фона под мозаикой
	public class MosaicFonRender
	{
		private readonly GameObject GameObject;
		private readonly SpriteRenderer SpriteRenderer;

		private readonly MoveableBool Visible = new MoveableBool(false);
		private VersionFloat01 VisibleVersion = new VersionFloat01(0.0f);

		public MosaicFonRender(GameObject gridGameObject, LevelData levelData)
		{
			GameObject = RenderHelper.CreateGameObject("Gameplay/MosaicFonPref");
			GameObject.transform.SetParent(gridGameObject.transform);
			// (RowCount - 1) / 2 is the middle cell index; for example, 5 rows give 2.0 and 4 rows
			// give 1.5.
			GameObject.transform.localPosition = GridHelper.ToVector3Local((levelData.LevelGrid.RowCount - 1.0f) / 2, (levelData.LevelGrid.ColumnCount - 1.0f) / 2, 0.8f);
			// Если бы рисовали независимо от всех, то эту конструкцию переделали бы в умножить на GridHelper.CellSize
			GameObject.transform.localScale = new Vector3(levelData.LevelGrid.ColumnCount * 76/256.0f, levelData.LevelGrid.RowCount * 76/256.0f, 1.0f);
			SpriteRenderer = GameObject.GetComponent<SpriteRenderer>();
		}

		public void OnUpdate(float elapse)
		{
			Visible.OnUpdate(elapse);
			VisibleVersion.Set(Visible.ValueFloat);

			// The object stays deactivated while the visibility is zero and is activated as soon
			// as it leaves zero.
			if (Visible.IsZeroVersion.Changed)
			{
				GameObject.SetActive(Visible.NoZero());
			}

			if (VisibleVersion.Changed)
			{
				SpriteRenderer.color = RenderHelper.WhiteColor(VisibleVersion.CurrentValue); 
			}
		}

		public void Show()
		{
			Visible.Set(true);
		}
	}
}
