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
		public void RemoveAllListeners() => Listeners.Clear();
		public void Invoke() { foreach (var call in Listeners.ToArray()) call(); }
	}

	public class UnityEvent<T0>
	{
		private readonly List<UnityAction<T0>> Listeners = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) => Listeners.Add(call);
		public void RemoveAllListeners() => Listeners.Clear();
		public void Invoke(T0 arg0) { foreach (var call in Listeners.ToArray()) call(arg0); }
	}
}

namespace UnityEngine.EventSystems
{
	public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }

	public class PointerEventData { }
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		// As in Unity, the scene loads at the end of the frame (Engine.Frame): then every root object not kept by
		// Object.DontDestroyOnLoad is destroyed, those made since the call too; the scene itself is the objects the game then finds.
		public static void LoadScene(string sceneName)
		{
			Engine.SceneLoadRequested = true;
		}
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	public class Graphic : Component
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

	public class Selectable : Component
	{
		public bool interactable { get; set; } = true;
	}

	public class Button : Selectable
	{
		public UnityEvent onClick { get; } = new UnityEvent();
	}

	public class Toggle : Selectable
	{
		private bool IsOn;
		public UnityEvent<bool> onValueChanged { get; } = new UnityEvent<bool>();
		public bool isOn { get => IsOn; set { if (IsOn == value) return; IsOn = value; onValueChanged.Invoke(value); } }
		public void SetIsOnWithoutNotify(bool value) => IsOn = value;
	}

	public class Slider : Selectable
	{
		private float Value;
		public UnityEvent<float> onValueChanged { get; } = new UnityEvent<float>();
		// Unity's default range, 0 to 1.
		public float value { get => Value; set { var v = Mathf.Clamp01(value); if (v == Value) return; Value = v; onValueChanged.Invoke(v); } }
		public void SetValueWithoutNotify(float value) => Value = Mathf.Clamp01(value);
	}

	public class InputField : Selectable
	{
		private string Text = "";
		public string text { get => Text; set => Text = value ?? ""; }
	}
}
