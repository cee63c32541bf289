using UnityEngine;
using Utils;

namespace GameLogic
{
	// A cell (row, column) sits at (column, -row) cells from the grid corner; the third coordinate is a layer height towards the camera.
	public static class GridHelper
	{
		public const float CellSize = 0.76f;

		public static Vector3 ToVector3Local(float row, float column, float z)
		{
			return new Vector3(column * CellSize, -row * CellSize, -z);
		}

		public static Vector3 ToVector3Local(Index2<LevelGrid> cellCoord, float z)
		{
			return ToVector3Local(cellCoord.Row, cellCoord.Column, z);
		}

		public static Vector3 CellCoordShiftToVector3Local(Vector2 shift)
		{
			return ToVector3Local(shift.x, shift.y, 0);
		}

		public static Vector3 AbsVector3(Vector3 vector)
		{
			return new Vector3(Mathf.Abs(vector.x), Mathf.Abs(vector.y), Mathf.Abs(vector.z));
		}

		public static Index2<LevelGrid> ToCellCoord(Vector3 localPosition)
		{
			return new Index2<LevelGrid>(Mathf.RoundToInt(-localPosition.y / CellSize), Mathf.RoundToInt(localPosition.x / CellSize));
		}
	}
}
