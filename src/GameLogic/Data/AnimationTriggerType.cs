/*
 * Animator triggers; AnimatorHelper sends each value's name as the trigger.
 */
namespace GameLogic
{
	public enum AnimationTriggerType
	{
		Show,
		ShowInstantly,
		Hide,
	}
}
