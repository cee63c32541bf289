using System;
using UnityEngine;

namespace GameLogic
{
	// a button in the world (not on the canvas), clicked through FocusManager
	public class SceneButtonGui : GameObjectGui
	{
		private readonly Action ClickAction;

		public SceneButtonGui(GameObject gameObject, Action onClick)
			: base(gameObject)
		{
			ClickAction = onClick;
		}

		public void FireClick()
		{
			if (ClickAction != null)
				ClickAction();
		}
	}
}
