/*
 * Fixes the achievement set at three entries numbered from 1.
 */
namespace GameLogic
{
	// the achievements (AchievementTable.Index)
	public class AchievementSet : SetInfo1<AchievementSet>
	{
		public AchievementSet() : base(3, 1) { }
	}
}
