/*
 * Bonus levels 1 to 3; BonusTable prices cover levels 2 and 3.
 */
namespace GameLogic
{
	public enum BonusLevelType
	{
		Level1 = 1,
		Level2 = 2,
		Level3 = 3,
	}
}
