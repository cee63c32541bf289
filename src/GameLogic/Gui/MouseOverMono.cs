using System;
using UnityEngine;

namespace GameLogic
{
	// forwards the mouse-over of a world object (with a collider) to its GUI wrapper
	public class MouseOverMono : MonoBehaviour
	{
		public Action OnOver;

		private void OnMouseOver()
		{
			if (OnOver != null)
				OnOver();
		}
	}
}
