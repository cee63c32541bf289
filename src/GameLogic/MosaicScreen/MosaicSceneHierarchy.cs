using UnityEngine;
using Utils;

namespace GameLogic
{
	// The scene objects of the mosaic: GridCenter (zoomed and panned by the result) holds Grid, the parent of every cell.
	public class MosaicSceneHierarchy
	{
		public readonly GameObject GridCenterGameObject;
		public readonly GameObject GridGameObject;
		public readonly Vector3 GridCorner;

		public MosaicSceneHierarchy(LevelData levelData)
		{
			GridCenterGameObject = RenderHelper.Find("GridCenter");
			GridGameObject = RenderHelper.GetChild(GridCenterGameObject, "Grid");
			// Shifts Grid by half its size so that the grid's middle sits on GridCenter. With 5
			// rows and 7 columns, the cell at row 2, column 3 lands on the centre.
			GridCorner = -GridHelper.ToVector3Local((levelData.LevelGrid.RowCount - 1) / 2f, (levelData.LevelGrid.ColumnCount - 1) / 2f, 0);
			GridGameObject.transform.localPosition = GridCorner;
		}

		public Index2<LevelGrid> MousePositionToCellCoord(Vector3 mousePosition)
		{
			var worldPosition = Camera.main.ScreenToWorldPoint(mousePosition);
			// Going through Grid's inverse transform takes GridCenter's zoom and pan into account.
			return GridHelper.ToCellCoord(GridGameObject.transform.InverseTransformPoint(worldPosition));
		}
	}
}
