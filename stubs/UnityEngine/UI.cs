// Stand-in for Unity: UI components (they keep their values and fire their events) and UnityEvent.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public class UnityEvent
	{
		private readonly List<UnityAction> Listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) => Listeners.Add(call);
		public void RemoveListener(UnityAction call) => Listeners.Remove(call);
		public void RemoveAllListeners() => Listeners.Clear();
		public void Invoke() { foreach (var call in Listeners.ToArray()) call(); }
	}

	public class UnityEvent<T0>
	{
		private readonly List<UnityAction<T0>> Listeners = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) => Listeners.Add(call);
		public void RemoveListener(UnityAction<T0> call) => Listeners.Remove(call);
		public void RemoveAllListeners() => Listeners.Clear();
		public void Invoke(T0 arg0) { foreach (var call in Listeners.ToArray()) call(arg0); }
	}
}

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }

	public class PointerEventData
	{
		public Vector2 position { get; set; }
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		// Destroys at once every root object not kept by Object.DontDestroyOnLoad; the scene itself is the objects the game then finds.
		public static void LoadScene(string sceneName)
		{
			foreach (var root in Engine.Roots.ToArray())
				if (!root.KeptOnLoad)
					Object.Destroy(root);
		}
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	public class Graphic : Behaviour
	{
		public Color color { get; set; } = Color.white;
	}

	public class Text : Graphic
	{
		public string text { get; set; } = "";
		public Font font { get; set; } = Resources.Load<Font>("Arial");
		public int fontSize { get; set; } = 14;
		// No glyphs are measured: every character is taken as half the font size wide.
		public float preferredWidth => text.Length * fontSize * 0.5f;
	}

	public class Image : Graphic
	{
		public Sprite sprite { get; set; }
	}

	public class Selectable : Behaviour
	{
		public bool interactable { get; set; } = true;
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
	}

	public class Toggle : Selectable
	{
		public class ToggleEvent : UnityEvent<bool> { }
		private bool IsOn;
		public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
		public bool isOn { get => IsOn; set { if (IsOn == value) return; IsOn = value; onValueChanged.Invoke(value); } }
		public void SetIsOnWithoutNotify(bool value) => IsOn = value;
	}

	public class Slider : Selectable
	{
		public class SliderEvent : UnityEvent<float> { }
		private float Value;
		public SliderEvent onValueChanged { get; set; } = new SliderEvent();
		public float minValue { get; set; }
		public float maxValue { get; set; } = 1f;
		public float value { get => Value; set { var v = Mathf.Clamp(value, minValue, maxValue); if (v == Value) return; Value = v; onValueChanged.Invoke(v); } }
		public void SetValueWithoutNotify(float value) => Value = Mathf.Clamp(value, minValue, maxValue);
	}

	public class InputField : Selectable
	{
		public class OnChangeEvent : UnityEvent<string> { }
		public class SubmitEvent : UnityEvent<string> { }
		private string Text = "";
		public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
		public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
		public string text
		{
			get => Text;
			set
			{
				var v = value ?? "";
				if (v == Text) return;
				Text = v;
				onValueChanged.Invoke(v);
			}
		}
	}
}
