/*
 * Wraps a UI button. The constructor replaces its click listeners with OnClick and reports pointer
 * enter and exit to a shared EventSystemSingleton that tracks the hovered button. While available,
 * a click plays the click sound and runs the action; while unavailable, it runs the inactive
 * action and its sound only if one was set.
 */
using System;
using DataBaseLib;
using UnityEngine;
using UnityEngine.UI;

namespace GameLogic
{
	public class ButtonGui : GameObjectGui
	{
		/// <summary>
		/// Static, so every button reports to one tracker, and Over compares against one hovered
		/// button for the whole program.
		/// </summary>
		public static readonly EventSystemSingleton EventSystemSingleton = new EventSystemSingleton();

		private readonly Button Button;
		private readonly Image Image;

		private Action ClickAction;
		private Action ClickInactiveAction;
		private SoundType ClickSound;
		private SoundType ClickInactiveSound;
		private bool Available = true;

		public ButtonGui(GameObject gameObject)
			: base(gameObject)
		{
			Button = gameObject.GetComponent<Button>();
			Image = gameObject.GetComponent<Image>();
			// Clearing first means a second wrapper on the same object replaces the handler
			// instead of adding one.
			Button.onClick.RemoveAllListeners();
			Button.onClick.AddListener(OnClick);
			// The object must carry a PointerEventMono, whose callbacks are overwritten here.
			var pointer = gameObject.GetComponent<PointerEventMono>();
			pointer.OnEnter = () => EventSystemSingleton.OnButtonStartOver(this);
			pointer.OnExit = () => EventSystemSingleton.OnButtonEndOver(this);
		}

		protected bool Over
		{
			get { return EventSystemSingleton.OverButtonGui == this; }
		}

		/// <summary>
		/// No inactive action is set, so clicks while unavailable do nothing, not even a sound.
		/// </summary>
		public void SetClickAction(Action onClick, SoundType sound = SoundType.ButtonClick)
		{
			SetClickAction(onClick, null, sound, sound);
		}

		public void SetClickAction(Action onClick, Action onClickInactive, SoundType sound, SoundType inactiveSound)
		{
			ClickAction = onClick;
			ClickInactiveAction = onClickInactive;
			ClickSound = sound;
			ClickInactiveSound = inactiveSound;
		}

		private void OnClick()
		{
			if (Available)
			{
				SoundManager.Instance.Play(ClickSound);
				if (ClickAction != null)
					ClickAction();
			}
			else if (ClickInactiveAction != null)
			{
				SoundManager.Instance.Play(ClickInactiveSound);
				ClickInactiveAction();
			}
		}

		/// <summary>
		/// Unavailable still lets clicks through to the inactive action, while SetInteractable
		/// turns the Button itself on or off.
		/// </summary>
		public void SetAvailable(bool available)
		{
			Available = available;
		}

		public void SetInteractable(bool interactable)
		{
			Button.interactable = interactable;
		}

		public void SetImageColor(Color color)
		{
			Image.color = color;
		}

		public void SetSprite(Sprite sprite)
		{
			Image.sprite = sprite;
		}

		public void SetText(string text)
		{
			// Wraps the child named "Text" anew on each call.
			new TextGui(GetChild("Text")).SetText(text);
		}
	}
}
