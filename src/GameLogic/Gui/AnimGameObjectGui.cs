using UnityEngine;

namespace GameLogic
{
	/// <summary>
	/// Starts inactive. Any trigger but Hide activates the object before the animator fires.
	/// </summary>
	public class AnimGameObjectGui : GameObjectGui
	{
		private readonly Animator Animator;

		public AnimGameObjectGui(GameObject gameObject)
			: base(gameObject)
		{
			Animator = RenderHelper.GetComponentReliable<Animator>(gameObject);
			// hidden until its Show animation
			SetActive(false);
		}

		public virtual void Show()
		{
			Play(AnimationTriggerType.Show);
		}

		public void Hide()
		{
			Play(AnimationTriggerType.Hide);
		}

		public void Play(AnimationTriggerType type)
		{
			// the Hide clip plays on the shown object, and hides it
			if (type != AnimationTriggerType.Hide)
				SetActive(true);
			AnimatorHelper.SetTrigger(Animator, type);
		}
	}
}
