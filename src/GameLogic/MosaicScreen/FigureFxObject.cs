/*
 * Spawns a cell-flash prefab over every cell of a completed figure, placed slightly in front of
 * the grid. The figure effect counts as finished only once all of its cell effects have finished.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GameLogic
{
	// A completed figure flashes cell by cell.
	public class FigureFxObject : IFxObject
	{
		private readonly List<SimpleFxObject> CellFxList;

		public FigureFxObject(FigureProgress figureProgress, GameObject gridGameObject)
		{
			CellFxList = figureProgress.CellCoordList
				.Select(cellCoord => new SimpleFxObject("Gameplay/FigureCellFxPref").Place(gridGameObject, GridHelper.ToVector3Local(cellCoord, 1.1f)))
				.ToList();
		}

		public bool Finished
		{
			// All() on an empty cell list is true, so a figure with no cells finishes immediately.
			get { return CellFxList.All(fx => fx.Finished); }
		}

		public void OnUpdate(float elapse)
		{
			foreach (var fx in CellFxList)
			{
				fx.OnUpdate(elapse);
			}
		}
	}
}
