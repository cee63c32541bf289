using System;
using UnityEngine;

namespace GameLogic
{
	// a button in the world (not on the canvas): focused while under the mouse, clicked through FocusManager
	public class SceneButtonGui : GameObjectGui
	{
		private readonly FocusManager FocusManager;
		private Action ClickAction;

		public SceneButtonGui(FocusManager focusManager, GameObject gameObject)
			: base(gameObject)
		{
			FocusManager = focusManager;
			gameObject.GetComponent<MouseOverMono>().OnOver = () => FocusManager.SetFocused(this);
		}

		public void SetClickAction(Action onClick)
		{
			ClickAction = onClick;
		}

		public bool IsFocused()
		{
			return FocusManager.IsFocused(this);
		}

		public void FireClick()
		{
			if (ClickAction != null)
				ClickAction();
		}
	}
}
