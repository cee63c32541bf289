/*
 * Wraps a UI Toggle: SetChangeAction installs the handler called when the player flips it, and
 * SetValue changes its state without calling that handler.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace GameLogic
{
	public class ToggleGui : GameObjectGui
	{
		private readonly Toggle Toggle;

		public ToggleGui(GameObject gameObject)
			: base(gameObject)
		{
			Toggle = gameObject.GetComponent<Toggle>();
		}

		public void SetChangeAction(Action<bool> onChange)
		{
			// Removing the earlier runtime listeners means a repeated call leaves only the newest
			// action.
			Toggle.onValueChanged.RemoveAllListeners();
			Toggle.onValueChanged.AddListener(value => onChange(value));
		}

		// shows the value without calling the change action
		public void SetValue(bool value)
		{
			Toggle.SetIsOnWithoutNotify(value);
		}
	}
}
