/*
 * Creates its prefab on construction and starts the animator at once, so the lifetime runs from
 * creation rather than from placement. Place sets a parent and a local position. Fly moves the
 * prefab in world space from one point to another, easing along the animator's progress. When the
 * lifetime ends, the prefab is destroyed and Finished is set.
 */
using UnityEngine;
using Utils;

namespace GameLogic
{
	// A prefab that lives for a while, standing still or flying from one point to another, and then is destroyed.
	public class SimpleFxObject : IFxObject
	{
		protected readonly GameObject GameObject;
		private readonly SimpleAnimator Animator;
		private Vector3 From;
		private Vector3 To;

		public SimpleFxObject(string prefabName, float lifeTime = 1.0f)
		{
			GameObject = RenderHelper.CreateGameObject(prefabName);
			Animator = new SimpleAnimator(lifeTime);
			Animator.Start();
		}

		public bool Finished { get; private set; }

		public SimpleFxObject Place(GameObject parent, Vector3 localPosition)
		{
			GameObject.transform.SetParent(parent.transform);
			GameObject.transform.localPosition = localPosition;
			return this;
		}

		public SimpleFxObject Fly(Vector3 from, Vector3 to)
		{
			From = from;
			To = to;
			// Fly sets the world position, whereas Place sets the local one.
			GameObject.transform.position = from;
			return this;
		}

		public void OnUpdate(float elapse)
		{
			Animator.OnUpdate(elapse);
			// From and To both default to zero, so an effect that was never given Fly does not
			// move.
			if (From != To)
			{
				GameObject.transform.position = RenderHelper.Interpolate(Helper.Slow(Animator.Progress), From, To);
			}
			if (Animator.Finished)
			{
				RenderHelper.DestroyGameObject(GameObject);
				Finished = true;
			}
		}
	}
}
