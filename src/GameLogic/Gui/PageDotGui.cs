/*
 * A help page dot whose own visibility and the highlight of its Current child each fade at speed 4
 * through MoveableBool. SetCurrent sets both targets, optionally instantly. OnUpdate must run each
 * frame; it applies each value as canvas-group alpha and deactivates the object once the value
 * reaches zero.
 */
using UnityEngine;
using Utils;

namespace GameLogic
{
	// a help page dot; its "Current" image lights up on the current page
	public class PageDotGui : ButtonGui
	{
		private readonly ImageGui CurrentImage;
		private readonly MoveableBool Visible = new MoveableBool(false);
		private readonly MoveableBool Current = new MoveableBool(false);

		public PageDotGui(GameObject gameObject)
			: base(gameObject)
		{
			CurrentImage = new ImageGui(GetChild("Current"));
			Visible.SetSpeed(4f);
			Current.SetSpeed(4f);
		}

		public void SetCurrent(bool visible, bool current, bool instantly)
		{
			Visible.Set(visible, instantly);
			Current.Set(current, instantly);
		}

		public void OnUpdate(float elapse)
		{
			Visible.OnUpdate(elapse);
			Current.OnUpdate(elapse);
			SetCanvasGroupAlpha(Visible.ValueFloat);
			SetActive(Visible.NoZero());
			CurrentImage.SetCanvasGroupAlpha(Current.ValueFloat);
			CurrentImage.SetActive(Current.NoZero());
		}
	}
}
