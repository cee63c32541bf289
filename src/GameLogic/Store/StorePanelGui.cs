/*
 * The store window's view. The constructor binds one slot object per bonus, item and achievement
 * index, looking up each child by a prefix and the index. SetListener wires the buttons to the
 * listener, and Refresh repaints every slot from the current profile and the database. Bonus slots
 * map to bonus types by their position in SetInfoHelper.StoreBonusType. The panel only displays
 * and reports clicks; the buying is done by the listener.
 */
using System.Linq;
using DataBaseLib;
using UnityEngine;
using Utils;

namespace GameLogic
{
	// the store screen: money, bonus upgrades, items, achievements and the unlock-all purchase
	public class StorePanelGui : WindowPanelGui
	{
		/// <summary>
		/// The index set for the bonus slots; its size fixes how many BonusSlot_ children are
		/// looked up.
		/// </summary>
		private static readonly StoreSlotSet StoreSlotSet = new StoreSlotSet();

		private readonly StateMachineData StateMachineData;
		private readonly TextGui Caption;
		private readonly TextGui MoneyText;
		private readonly TextGui StoreText;
		private readonly Array1<StoreSlotSet, StoreBuySlotGui> BonusSlot;
		private readonly Array1<ItemSet, StoreBuySlotGui> ItemSlot;
		private readonly Array1<AchievementSet, StoreSlotGui> AchievementSlot;
		private readonly ButtonGui UnlockButton;
		private readonly ButtonGui RestoreButton;
		private readonly ButtonGui BackButton;

		private StorePanelGui(StateMachineData stateMachineData, GameObject gameObject)
			: base(gameObject)
		{
			StateMachineData = stateMachineData;
			Caption = new TextGui(GetChild("Caption"));
			MoneyText = new TextGui(GetChild("MoneyText"));
			StoreText = new TextGui(GetChild("StoreText"));
			BonusSlot = new Array1<StoreSlotSet, StoreBuySlotGui>(StoreSlotSet);
			foreach (var index in BonusSlot.TraverseIndex())
			{
				// The child is looked up as "BonusSlot_" followed by the index's text, so the
				// scene needs one such child per index.
				BonusSlot[index] = new StoreBuySlotGui(GetChild("BonusSlot_" + index));
			}
			ItemSlot = new Array1<ItemSet, StoreBuySlotGui>(SetInfoHelper.ItemSet);
			foreach (var index in ItemSlot.TraverseIndex())
			{
				ItemSlot[index] = new StoreBuySlotGui(GetChild("ItemSlot_" + index));
			}
			AchievementSlot = new Array1<AchievementSet, StoreSlotGui>(SetInfoHelper.AchievementSet);
			foreach (var index in AchievementSlot.TraverseIndex())
			{
				AchievementSlot[index] = new StoreSlotGui(GetChild("AchievementSlot_" + index));
			}
			UnlockButton = new ButtonGui(GetChild("UnlockButton"));
			RestoreButton = new ButtonGui(GetChild("RestoreButton"));
			BackButton = new ButtonGui(GetChild("BackButton"));
		}

		public static StorePanelGui Find(StateMachineData stateMachineData)
		{
			return new StorePanelGui(stateMachineData, RenderHelper.Find("StorePanelGui"));
		}

		// the bonus of a store slot, in the order of SetInfoHelper.StoreBonusType
		private static BonusType GetBonusType(Index1<StoreSlotSet> index)
		{
			// The n-th internal index takes the n-th entry, so the list needs at least as many
			// entries as the set has indices; ElementAt throws otherwise.
			return SetInfoHelper.StoreBonusType.ElementAt(StoreSlotSet.GetInternalIndex(index));
		}

		public void SetListener(IListener listener)
		{
			foreach (var pair in BonusSlot.TraverseWithIndex())
			{
				// Computed once per slot here, so each button's lambda keeps its own bonus type.
				var bonusType = GetBonusType(pair.Index);
				pair.Object.BuyButton.SetClickAction(() => listener.OnStoreUpgradeBonusClick(bonusType), SoundType.Select2);
			}
			foreach (var pair in ItemSlot.TraverseWithIndex())
			{
				// Copied to a local so each lambda keeps its own item index.
				var index = pair.Index;
				pair.Object.BuyButton.SetClickAction(() => listener.OnStoreBuyItemClick(index), SoundType.Select2);
			}
			UnlockButton.SetClickAction(listener.OnStoreUnlockAllClick, SoundType.Select2);
			RestoreButton.SetClickAction(listener.OnStoreRestoreClick, SoundType.Select2);
			BackButton.SetClickAction(listener.OnStoreBackClick, SoundType.Select2);
		}

		public void SetStoreTextVisible(bool visible)
		{
			StoreText.SetActive(visible);
		}

		// marks the achievements won since the last visit
		public void SetAchievementNew(Index1<AchievementSet> index, bool isNew)
		{
			// The NewIcon child is looked up again on every call.
			new GameObjectGui(AchievementSlot[index].GetChild("NewIcon")).SetActive(isNew);
		}

		public void Refresh(string unlockPrice)
		{
			var profileManager = StateMachineData.ProfileManager;
			var dataBase = StateMachineData.DataBase;
			MoneyText.SetText(profileManager.CurrentProfile.Money.ToString());
			foreach (var pair in BonusSlot.TraverseWithIndex())
			{
				var bonusType = GetBonusType(pair.Index);
				if (profileManager.NeedUpgradeBonus(bonusType))
				{
					// The bonus can still be upgraded: the slot shows the next upgrade's sprite
					// and price, not owned, and its button is enabled as CanUpgradeBonus says.
					pair.Object.Set(profileManager.GetBonusUpgradeSprite(bonusType), string.Empty, false, profileManager.GetBonusUpgradePrice(bonusType), profileManager.CanUpgradeBonus(bonusType));
				}
				else
				{
					// The bonus is fully upgraded: the slot shows the bonus's SpriteL3 as owned,
					// which hides the price and the buy button.
					pair.Object.Set(dataBase.GetBonus(bonusType).SpriteL3, string.Empty, true, 0, false);
				}
			}
			foreach (var pair in ItemSlot.TraverseWithIndex())
			{
				var item = dataBase.GetItem(pair.Index);
				// For an owned item, StoreBuySlotGui.Set clears the price and hides the buy
				// button.
				pair.Object.Set(item.Sprite, item.Name, profileManager.ItemBuyed(pair.Index), item.Price, profileManager.CanBuyItem(pair.Index));
			}
			foreach (var pair in AchievementSlot.TraverseWithIndex())
			{
				var achievement = dataBase.GetAchievement(pair.Index);
				// Achievements show as owned by their store-side flag, which StoreState syncs on
				// entry.
				pair.Object.Set(achievement.Sprite, achievement.Name, profileManager.AchievementExistStore(pair.Index));
			}
			var needPaywall = profileManager.GetNeedPaywallButton();
			// Unlock and restore both follow the profile's paywall flag; the unlock text may be
			// empty when StoreState could not get a price.
			UnlockButton.SetActive(needPaywall);
			RestoreButton.SetActive(needPaywall);
			UnlockButton.SetText(unlockPrice);
		}

		public void RefreshLocalization()
		{
			Caption.SetText(StateMachineData.GetLocalizedText(LocalizedTextType.StoreButton));
			StoreText.SetText(StateMachineData.GetLocalizedText(LocalizedTextType.StoreDescription));
		}

		public interface IListener
		{
			void OnStoreUpgradeBonusClick(BonusType bonusType);
			void OnStoreBuyItemClick(Index1<ItemSet> index);
			void OnStoreUnlockAllClick();
			void OnStoreRestoreClick();
			void OnStoreBackClick();
		}
	}
}
