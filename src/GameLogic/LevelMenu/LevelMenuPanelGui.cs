using UnityEngine;
using Utils;

namespace GameLogic
{
	// The level menu's buttons: back to the main menu, the previous and next level (with the next one's lock), and on mobile the unlock-all purchase.
	public class LevelMenuPanelGui : GameObjectGui
	{
		public interface IListener
		{
			void OnCloseButtonClick();
			void OnLeftButtonClick();
			void OnRightButtonClick();
			void OnPaywallButtonClick();
		}

		private readonly AnimButtonGui CloseButton;
		private readonly AnimButtonGui LeftButton;
		private readonly AnimButtonGui RightButton;
		private readonly ImageGui RightLock;
		private readonly ButtonGui PaywallButton;
		private readonly MoveableBool RightLockVisible = new MoveableBool(false);

		private LevelMenuPanelGui(GameObject gameObject)
			: base(gameObject)
		{
			CloseButton = new AnimButtonGui(GetChild("CloseButton"));
			LeftButton = new AnimButtonGui(GetChild("LeftButton"));
			RightButton = new AnimButtonGui(GetChild("RightButton"));
			// The lock image is a child of the right arrow, so it is hidden whenever the arrow is.
			RightLock = new ImageGui(RightButton.GetChild("Lock"));
			PaywallButton = new ButtonGui(GetChild("PaywallButton"));
		}

		public static LevelMenuPanelGui Find()
		{
			return new LevelMenuPanelGui(RenderHelper.Find("LevelMenuPanelGui"));
		}

		public void SetListener(IListener listener)
		{
			// Each call replaces the click actions of all four buttons.
			CloseButton.SetClickAction(listener.OnCloseButtonClick);
			LeftButton.SetClickAction(listener.OnLeftButtonClick);
			RightButton.SetClickAction(listener.OnRightButtonClick);
			PaywallButton.SetClickAction(listener.OnPaywallButtonClick);
		}

		// A Hide trigger, or a button that has no level to go to, hides the button.
		public void Play(AnimationTriggerType closeButtonAnimation, AnimationTriggerType leftButtonAnimation, AnimationTriggerType rightButtonAnimation, bool existLeft, bool existRight)
		{
			Play(CloseButton, closeButtonAnimation);
			Play(LeftButton, existLeft ? leftButtonAnimation : AnimationTriggerType.Hide);
			Play(RightButton, existRight ? rightButtonAnimation : AnimationTriggerType.Hide);
		}

		/// <summary>
		/// Hide plays on the still-active button, so the button is not deactivated here.
		/// </summary>
		private static void Play(AnimButtonGui button, AnimationTriggerType animation)
		{
			if (animation != AnimationTriggerType.Hide)
				button.SetActive(true);
			AnimatorHelper.SetTrigger(button.GameObject.GetComponent<Animator>(), animation);
		}

		// The lock of the next level: shown as it was last seen, then fading to what it is now.
		public void SetRightLock(bool lockedVisual, bool lockedLogic)
		{
			// The last-seen state goes in first. The current state follows as the target that
			// OnUpdate fades toward.
			RightLockVisible.Set(lockedVisual, true);
			RightLockVisible.Set(lockedLogic);
		}

		public void SetPaywall(bool visible, string price)
		{
			PaywallButton.SetActive(visible);
			PaywallButton.SetText(price);
		}

		public void OnUpdate(float elapse)
		{
			CloseButton.OnUpdate(elapse);
			LeftButton.OnUpdate(elapse);
			RightButton.OnUpdate(elapse);
			RightLockVisible.OnUpdate(elapse);
			// The image is switched off only once it has fully faded. Its alpha follows the fade,
			// so 0.5 draws it half transparent.
			RightLock.SetActive(RightLockVisible.NoZero());
			RightLock.SetColor(RenderHelper.WhiteColor(RightLockVisible.ValueFloat));
		}
	}
}
