/*
 * Sublevel kinds; LevelTable holds money for each of the three.
 */
namespace GameLogic
{
	public enum SublevelType
	{
		Main,
		Bonus,
		Puzzle,
	}
}
