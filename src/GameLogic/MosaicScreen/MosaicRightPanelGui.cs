/*
 * Wraps the right panel found in the scene. It holds a button for each of the Eye, Area, Fill and
 * Blast bonuses, plus close and restart buttons, life and money texts and a chest object.
 * SetListener routes the button clicks to an IListener. RefreshBonus and SetSelectedBonus redraw a
 * bonus button from its state. OnUpdate enables or disables all buttons when
 * MosaicEyeController.ButtonsAvailable changes. GetBonusPosition gives the world point that bonus
 * effects fly to.
 */
using System.Collections.Generic;
using System.Linq;
using DataBaseLib;
using UnityEngine;
using Utils;

namespace GameLogic
{
	// The bonus bar (Eye, Area, Fill, Blast with their charge), the lives, the money, the chest, and the close and restart buttons.
	public class MosaicRightPanelGui : GameObjectGui
	{
		public interface IListener
		{
			void OnEyeButtonClick();
			void OnAreaButtonClick();
			void OnFillButtonClick();
			void OnBlastButtonClick();
			void OnCloseButtonClick();
			void OnRestartButtonClick();
		}

		private readonly MosaicEyeController MosaicEyeController;
		private readonly Dictionary<BonusType, ButtonGui> BonusButton;
		private readonly ButtonGui CloseButton;
		private readonly ButtonGui RestartButton;
		private readonly TextGui LifeText;
		private readonly TextGui MoneyText;
		private readonly GameObjectGui Chest;
		private VersionBool ButtonsAvailable;

		private MosaicRightPanelGui(MosaicEyeController mosaicEyeController, GameObject gameObject)
			: base(gameObject)
		{
			MosaicEyeController = mosaicEyeController;
			// Only these four types have a button; passing Heart or Money to RefreshBonus makes
			// the dictionary indexer throw KeyNotFoundException.
			BonusButton = new Dictionary<BonusType, ButtonGui>
			{
				{ BonusType.Eye, new ButtonGui(GetChild("EyeButton")) },
				{ BonusType.Area, new ButtonGui(GetChild("AreaButton")) },
				{ BonusType.Fill, new ButtonGui(GetChild("FillButton")) },
				{ BonusType.Blast, new ButtonGui(GetChild("BlastButton")) },
			};
			CloseButton = new ButtonGui(GetChild("CloseButton"));
			RestartButton = new ButtonGui(GetChild("RestartButton"));
			LifeText = new TextGui(GetChild("LifeText"));
			MoneyText = new TextGui(GetChild("MoneyText"));
			Chest = new GameObjectGui(GetChild("Chest"));
		}

		public static MosaicRightPanelGui Find(MosaicEyeController mosaicEyeController)
		{
			var gui = new MosaicRightPanelGui(mosaicEyeController, RenderHelper.Find("MosaicRightPanelGui"));
			// The panel is placed at virtual x 700.
			gui.SetVirtualPosition(new Vector2(700, 0));
			return gui;
		}

		public void SetListener(IListener listener)
		{
			BonusButton[BonusType.Eye].SetClickAction(listener.OnEyeButtonClick);
			BonusButton[BonusType.Area].SetClickAction(listener.OnAreaButtonClick);
			BonusButton[BonusType.Fill].SetClickAction(listener.OnFillButtonClick);
			BonusButton[BonusType.Blast].SetClickAction(listener.OnBlastButtonClick);
			CloseButton.SetClickAction(listener.OnCloseButtonClick);
			RestartButton.SetClickAction(listener.OnRestartButtonClick);
		}

		public void SetChestVisible(bool visible)
		{
			Chest.SetActive(visible);
		}

		// The charge bar grows with the fill; the button lights up when the bonus can be used.
		public void RefreshBonus(BonusType bonusType, BonusState bonusState)
		{
			var button = BonusButton[bonusType];
			// The Charge child's first scale argument is the bonus's Fill and its second stays 1,
			// so a Fill of 0.5 draws the bar at half its length.
			new GameObjectGui(button.GetChild("Charge")).SetScale(bonusState.Fill, 1);
			button.GetChild("Ready").SetActive(bonusState.IsAvailable());
		}

		public void SetSelectedBonus(BonusType selectedBonusType)
		{
			foreach (var pair in BonusButton)
			{
				// Only the selected type shows Selection; a type with no button here, such as
				// Heart, clears them all.
				pair.Value.GetChild("Selection").SetActive(pair.Key == selectedBonusType);
			}
		}

		public void SetLife(int life)
		{
			// Negative life is shown as 0: -1 displays "0".
			LifeText.SetText(Mathf.Max(life, 0).ToString());
		}

		public void SetMoney(int money)
		{
			MoneyText.SetText(money.ToString());
		}

		// Where a picked bonus flies to.
		public Vector3 GetBonusPosition(BonusType bonusType)
		{
			// Heart and Money fly to their texts, and every other type flies to its button; a type
			// that is neither throws in the dictionary indexer.
			switch (bonusType)
			{
				case BonusType.Heart:
					return LifeText.GetWorldPosition();
				case BonusType.Money:
					return MoneyText.GetWorldPosition();
				default:
					return BonusButton[bonusType].GetWorldPosition();
			}
		}

		public void OnUpdate(float elapse)
		{
			ButtonsAvailable.Set(MosaicEyeController.ButtonsAvailable);
			if (ButtonsAvailable.Changed)
			{
				// Bonus, close and restart buttons are all switched together.
				foreach (var button in BonusButton.Values.Concat(new[] { CloseButton, RestartButton }))
				{
					button.SetInteractable(ButtonsAvailable.CurrentValue);
				}
			}
		}
	}
}
