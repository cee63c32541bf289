using UnityEngine;
using Utils;

namespace GameLogic
{
    // Puzzle local space: x is the column, y is minus the row, one cell is one unit.
    public static class PuzzleHelper {
        public static Vector3 GetPositionLocal<T>(Index2<T> coord, float z) {
            return new Vector3(coord.Value2, -coord.Value1, z);
        }

        public static Index2<T> GetCoord<T>(Vector3 positionLocal) {
            return new Index2<T>(Mathf.RoundToInt(-positionLocal.y), Mathf.RoundToInt(positionLocal.x));
        }
    }
}
