/*
 * A panel whose visibility moves gradually between hidden and shown; OnUpdate, called each frame,
 * advances that value, uses it as the canvas group alpha and deactivates the object once it
 * reaches zero.
 */
using UnityEngine;
using Utils;

namespace GameLogic
{
	// a window that fades in and out
	public class WindowPanelGui : GameObjectGui
	{
		protected readonly MoveableBool VisibleValue = new MoveableBool(false);

		public WindowPanelGui(GameObject gameObject)
			: base(gameObject)
		{
			VisibleValue.SetSpeed(3f);
			SetActive(false);
		}

		public void SetVisible(bool visible, bool instantly = false)
		{
			VisibleValue.Set(visible, instantly);
		}

		public virtual void OnUpdate(float elapse)
		{
			VisibleValue.OnUpdate(elapse);
			SetCanvasGroupAlpha(VisibleValue.ValueFloat);
			// The object stays active while its alpha is above zero, so a fade-out remains visible
			// to the end.
			SetActive(VisibleValue.NoZero());
		}
	}
}
