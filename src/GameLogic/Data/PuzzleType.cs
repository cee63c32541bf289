/*
 * Four puzzle kinds, numbered 0 to 3 by declaration order.
 */
namespace GameLogic
{
	public enum PuzzleType
	{
		Fifteen,
		Puzzle5,
		Puzzle6,
		Puzzle7,
	}
}
