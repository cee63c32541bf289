/*
 * Fires the animator trigger named exactly like the given enum value.
 */
using UnityEngine;

namespace GameLogic
{
	public static class AnimatorHelper
	{
		public static void SetTrigger(Animator animator, AnimationTriggerType type)
		{
			animator.SetTrigger(type.ToString());
		}
	}
}
