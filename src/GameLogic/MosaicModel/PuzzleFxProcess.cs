using System.Collections.Generic;
using UnityEngine;
using Utils;

namespace GameLogic
{
	// The effects that the puzzle progresses ask of their grids.

	// Puzzle 4: the tile of this right coord slides to this real coord.
	public class FifteenMovePuzzleFxProcess : FxProcess
	{
		public readonly Index2<RightCoord> RightCoord;
		public readonly Index2<RealCoord> RealCoord;

		public FifteenMovePuzzleFxProcess(Index2<RightCoord> rightCoord, Index2<RealCoord> realCoord)
		{
			RightCoord = rightCoord;
			RealCoord = realCoord;
		}
	}

	public class FifteenShowHoleFxProcess : FxProcess
	{
	}

	// Puzzle 5: the tiles of a line move to their new real coords; the additional tile shows the one that wraps around.
	public class ShiftFxProcess : FxProcess
	{
		public readonly Dictionary<Index2<RightCoord>, Index2<RealCoord>> Dictionary;
		public readonly Vector3 PositionDelta;
		public readonly Index2<RealCoord> AdditionalRealCoord;
		public readonly Index2<RightCoord> AdditionalRightCoord;

		public ShiftFxProcess(Dictionary<Index2<RightCoord>, Index2<RealCoord>> dictionary, Vector3 positionDelta, Index2<RealCoord> additionalRealCoord, Index2<RightCoord> additionalRightCoord)
		{
			Dictionary = dictionary;
			PositionDelta = positionDelta;
			AdditionalRealCoord = additionalRealCoord;
			AdditionalRightCoord = additionalRightCoord;
		}
	}

	// Puzzle 6: each right row moves to its new real row.
	public class Puzzle6MoveRowFxProcess : FxProcess
	{
		public readonly Dictionary<Index1<RightRow>, Index1<RealRow>> Dictionary;

		public Puzzle6MoveRowFxProcess(Dictionary<Index1<RightRow>, Index1<RealRow>> dictionary)
		{
			Dictionary = dictionary;
		}
	}

	public class Puzzle6MoveColumnFxProcess : FxProcess
	{
		public readonly Dictionary<Index1<RightColumn>, Index1<RealColumn>> Dictionary;

		public Puzzle6MoveColumnFxProcess(Dictionary<Index1<RightColumn>, Index1<RealColumn>> dictionary)
		{
			Dictionary = dictionary;
		}
	}

	// Puzzle 7: two tiles swap places.
	public class MirrorMovePuzzleFxProcess : FxProcess
	{
		public readonly Index2<RightCoord> TileRightCoord1;
		public readonly Index2<RightCoord> TileRightCoord2;

		public MirrorMovePuzzleFxProcess(Index2<RightCoord> tileRightCoord1, Index2<RightCoord> tileRightCoord2)
		{
			TileRightCoord1 = tileRightCoord1;
			TileRightCoord2 = tileRightCoord2;
		}
	}
}
