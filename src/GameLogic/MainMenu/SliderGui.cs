/*
 * Wraps a UI Slider: SetChangeAction installs the handler called when the player moves it, and
 * SetValue moves the handle without calling that handler.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace GameLogic
{
	public class SliderGui : GameObjectGui
	{
		private readonly Slider Slider;

		public SliderGui(GameObject gameObject)
			: base(gameObject)
		{
			Slider = gameObject.GetComponent<Slider>();
		}

		public void SetChangeAction(Action<float> onChange)
		{
			// Removing the earlier runtime listeners means a second call replaces the first action
			// instead of adding another one.
			Slider.onValueChanged.RemoveAllListeners();
			Slider.onValueChanged.AddListener(value => onChange(value));
		}

		// shows the value without calling the change action
		public void SetValue(float value)
		{
			Slider.SetValueWithoutNotify(value);
		}
	}
}
