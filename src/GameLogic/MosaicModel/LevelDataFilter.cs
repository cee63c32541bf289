using Utils;

namespace GameLogic
{
	public interface ILevelDataFilter
	{
		// The colour the rules use.
		Index1<LevelColorSlot> GetColorLogic(Index2<LevelGrid> cellCoord);
		// The colour drawn.
		Index1<LevelColorSlot> GetColorVisual(Index2<LevelGrid> cellCoord);
	}

	// Normal and Expert: every colour plays.
	public class MulticolorLevelDataFilter : ILevelDataFilter
	{
		protected readonly LevelData LevelData;

		public MulticolorLevelDataFilter(LevelData levelData)
		{
			LevelData = levelData;
		}

		public virtual Index1<LevelColorSlot> GetColorLogic(Index2<LevelGrid> cellCoord)
		{
			return LevelData.CellColor[cellCoord];
		}

		public Index1<LevelColorSlot> GetColorVisual(Index2<LevelGrid> cellCoord)
		{
			return LevelData.CellColor[cellCoord];
		}
	}

	// Easy: every coloured cell plays as the first colour; the others have no clues and complete at once.
	public class MonochromeLevelDataFilter : MulticolorLevelDataFilter
	{
		public MonochromeLevelDataFilter(LevelData levelData) : base(levelData)
		{
		}

		public override Index1<LevelColorSlot> GetColorLogic(Index2<LevelGrid> cellCoord)
		{
			var colorIndex = LevelData.CellColor[cellCoord];
			return GameplayHelper.IsEmptyColor(colorIndex) ? colorIndex : SetInfoHelper.LevelColorSlot.MinIndex;
		}
	}
}
