namespace GameLogic
{
	// A crystal or dot thrown by the Blast bonus: the cell render flies it, and it is finished when it lands.
	public class BlastMoveFxObject : IFxObject
	{
		private readonly MosaicCellRender CellRender;

		public BlastMoveFxObject(MosaicCellRender cellRender)
		{
			CellRender = cellRender;
		}

		public bool Finished
		{
			get { return !CellRender.BlastMoveAnimator.InProgress; }
		}

		public void OnUpdate(float elapse)
		{
			// the grid manager updates the cell render
		}
	}
}
