using System;
using System.Collections.Generic;
using System.Linq;
using Utils;

namespace GameLogic
{
	// The drag selection: press on a cell, drag along its row or column, release; the text counts the selected cells.
	public class CounterManager
	{
		private readonly TextGui CounterText;
		private Index2<LevelGrid> StartCellCoord;
		private Index2<LevelGrid> CurrentCellCoord;

		public CounterManager()
		{
			CounterText = new TextGui(RenderHelper.Find("CounterText"));
			CounterText.SetActive(false);
		}

		public bool Started { get; private set; }
		public bool Selected { get; private set; }
		public ClickMode ClickMode { get; private set; }

		public void Start(Index2<LevelGrid> cellCoord, ClickMode clickMode)
		{
			Started = true;
			Selected = true;
			ClickMode = clickMode;
			StartCellCoord = cellCoord;
			CurrentCellCoord = cellCoord;
			RefreshText();
		}

		// Nothing: the pointer left the grid, so releasing it now cancels the drag.
		public void Refresh(Maybe<Index2<LevelGrid>> cellCoord)
		{
			if (Started)
			{
				Selected = cellCoord.IsJust;
				if (cellCoord.IsJust)
				{
					CurrentCellCoord = cellCoord.Value;
				}
				RefreshText();
			}
		}

		public bool MoreCell()
		{
			return Started && Selected && GetMoveList().Count() > 1;
		}

		// The cells from the start cell to the current one along the longer direction.
		public IEnumerable<Index2<LevelGrid>> GetMoveList()
		{
			var rowDelta = CurrentCellCoord.Row - StartCellCoord.Row;
			var columnDelta = CurrentCellCoord.Column - StartCellCoord.Column;
			var vertical = Math.Abs(rowDelta) >= Math.Abs(columnDelta);
			var count = vertical ? Math.Abs(rowDelta) : Math.Abs(columnDelta);
			var step = Math.Sign(vertical ? rowDelta : columnDelta);
			return Enumerable.Range(0, count + 1).Select(i => vertical
				? new Index2<LevelGrid>(StartCellCoord.Row + i * step, StartCellCoord.Column)
				: new Index2<LevelGrid>(StartCellCoord.Row, StartCellCoord.Column + i * step));
		}

		public Index2<LevelGrid> GetCellCoord()
		{
			return StartCellCoord;
		}

		public void Stop()
		{
			Started = false;
			Selected = false;
			RefreshText();
		}

		private void RefreshText()
		{
			var count = Started && Selected ? GetMoveList().Count() : 0;
			CounterText.SetActive(count > 1);
			CounterText.SetText(count.ToString());
		}
	}
}
