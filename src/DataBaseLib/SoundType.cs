/*
 * Sound kinds; SoundTable rows are keyed by these values.
 */
namespace DataBaseLib
{
	public enum SoundType
	{
		ButtonClick,
		ButtonError,
		ToggleButton,
		Select2,
		CrystalOn,
		DotOn,
		ResultFigureSound,
		PuzzleMove,
		PuzzleShift,
		Swipe,
	}
}
