using UnityEngine;

namespace GameLogic
{
	public class SceneHierarchy
	{
		// the shift is in cells (x: rows, y: columns); the result is added to local grid positions
		public static Vector3 CellCoordShiftToVector3Global(Vector2 shift)
		{
			return GridHelper.CellCoordShiftToVector3Local(shift);
		}
	}
}
