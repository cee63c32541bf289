/*
 * A sublevel's state: locked, unlocked or completed, in that order.
 */
namespace GameLogic
{
	public enum SublevelStateType
	{
		Locked,
		Unlocked,
		Completed,
	}
}
