/*
 * Holds a mosaic picture as a grid of colour slots, each slot mapped to a palette colour. The
 * constructor empties every cell and gives the slots consecutive palette colours. ColorUsage only
 * changes in RecalculateColorUsage, so that must be called again after cells change.
 */
using Utils;

namespace GameLogic
{
	// a mosaic picture: the colour slot of each cell and the palette colour of each slot
	public class LevelData
	{
		public readonly LevelGrid LevelGrid;
		public readonly Array2<LevelGrid, Index1<LevelColorSlot>> CellColor;
		public readonly Array1<LevelColorSlot, Index1<PaletteSlot>> ColorCrystalArray;
		// how many cells have each colour, counted by RecalculateColorUsage
		public readonly Array1<LevelColorSlot, int> ColorUsage;

		public string Caption { get; set; }
		public bool ExistChanges { get; set; }

		public LevelData(int rowCount, int columnCount)
		{
			Caption = ".";
			LevelGrid = new LevelGrid(rowCount, columnCount);
			CellColor = new Array2<LevelGrid, Index1<LevelColorSlot>>(LevelGrid);
			foreach (var cellCoord in CellColor.TraverseIndex())
			{
				CellColor.Set(cellCoord, LevelColorSlot.EmptyColor());
			}
			ColorCrystalArray = new Array1<LevelColorSlot, Index1<PaletteSlot>>(SetInfoHelper.LevelColorSlot);
			foreach (var colorIndex in ColorCrystalArray.TraverseIndex())
			{
				// Slots map in order: the first slot gets the palette's first colour, the second
				// the next, and so on.
				ColorCrystalArray.Set(colorIndex, SetInfoHelper.PaletteSlot.MinIndex.Plus(SetInfoHelper.LevelColorSlot.GetInternalIndex(colorIndex)));
			}
			ColorUsage = new Array1<LevelColorSlot, int>(SetInfoHelper.LevelColorSlot);
		}

		public bool InRange(Index2<LevelGrid> cellCoord)
		{
			return LevelGrid.InRange(cellCoord);
		}

		public void RecalculateColorUsage()
		{
			foreach (var colorIndex in ColorUsage.TraverseIndex())
			{
				// Counts are zeroed first, so repeated calls never accumulate.
				ColorUsage.Set(colorIndex, 0);
			}
			foreach (var colorIndex in CellColor)
			{
				// Empty cells are not counted.
				if (GameplayHelper.NotEmptyColor(colorIndex))
				{
					ColorUsage.Set(colorIndex, ColorUsage.Get(colorIndex) + 1);
				}
			}
		}
	}
}
