/*
 * Wraps a button that grows while the pointer is over it and can play its Show animation.
 */
using UnityEngine;
using Utils;

namespace GameLogic
{
	public class AnimButtonGui : ButtonGui
	{
		private const float OverScale = 0.08f;

		private readonly Animator Animator;
		private readonly MoveableBool OverValue = new MoveableBool(false);

		public AnimButtonGui(GameObject gameObject)
			: base(gameObject)
		{
			Animator = RenderHelper.GetComponentReliable<Animator>(gameObject);
			OverValue.SetSpeed(6f);
		}

		public virtual void OnUpdate(float elapse)
		{
			OverValue.Set(Over);
			OverValue.OnUpdate(elapse);
			// At an OverValue.ValueFloat of 1 the button is 1.08 times its size; at 0 it has its
			// normal size.
			var scale = 1f + OverScale * OverValue.ValueFloat;
			SetScale(scale, scale);
		}

		public void ShowAnimation()
		{
			AnimatorHelper.SetTrigger(Animator, AnimationTriggerType.Show);
		}
	}
}
