/*
 * Places one frame prefab, chosen by line type, one cell outside the grid next to its row or
 * column. Each update recolours it from the eye controller's line colour.
 */
using UnityEngine;

namespace GameLogic
{
	// The strip behind the clue numbers of one row or column, tinted with the line colour of the eye controller.
	public class LineFrame
	{
		private readonly MosaicEyeController MosaicEyeController;
		private readonly SpriteRenderer SpriteRenderer;

		public LineFrame(LineType lineType, int lineIndex, GameObject gridGameObject, MosaicEyeController mosaicEyeController)
		{
			MosaicEyeController = mosaicEyeController;
			var gameObject = RenderHelper.CreateGameObject(lineType == LineType.Row ? "Gameplay/RowFramePref" : "Gameplay/ColumnFramePref");
			gameObject.transform.SetParent(gridGameObject.transform);
			// Index -1 is the cell just before the first column (rows) or above the first row
			// (columns).
			gameObject.transform.localPosition = lineType == LineType.Row ? GridHelper.ToVector3Local(lineIndex, -1, 4.0f) : GridHelper.ToVector3Local(-1, lineIndex, 4.0f);
			gameObject.transform.localScale = RenderHelper.FloatToScale(1);
			SpriteRenderer = gameObject.GetComponent<SpriteRenderer>();
		}

		public void OnUpdate(float elapse)
		{
			// The sprite is recoloured only on frames where the version reports a change.
			if (MosaicEyeController.LineColorVersion.Changed)
			{
				SpriteRenderer.color = MosaicEyeController.LineColorVersion.CurrentValue;
			}
		}
	}
}
