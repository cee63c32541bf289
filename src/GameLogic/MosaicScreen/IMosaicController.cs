namespace GameLogic
{
	// What the mosaic's cheat buttons call.
	public interface IMosaicController
	{
		void CompleteGameWin(int star);

		void CompleteGameLose();

		void CheatFillBonus();
	}
}
