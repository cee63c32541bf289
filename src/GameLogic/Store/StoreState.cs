/*
 * The store's state owns the panel and acts on its clicks through the profile and purchase
 * managers, repainting the panel after each change. On entry it shows the description text only
 * the first time and marks achievements won since the last visit. It then refreshes and shows the
 * panel. Back returns to the main menu.
 */
using DataBaseLib;

namespace GameLogic
{
	// the store: bonus upgrades and items bought with the profile's money, the achievements won, the unlock-all purchase
	public class StoreState : State, StorePanelGui.IListener
	{
		private readonly StorePanelGui StorePanelGui;

		public StoreState(StateMachineData stateMachineData, IStateMachine stateMachine)
			: base(stateMachineData, stateMachine)
		{
			StorePanelGui = StorePanelGui.Find(stateMachineData);
			StorePanelGui.SetListener(this);
		}

		private ProfileManager ProfileManager
		{
			get { return StateMachineData.ProfileManager; }
		}

		private PurchaseManager PurchaseManager
		{
			get { return StateMachineData.PurchaseManager; }
		}

		public override void OnEnter(AnimationTriggerType closeButtonAnimation, AnimationTriggerType leftArrowButtonAnimation, AnimationTriggerType rightArrowButtonAnimation)
		{
			// The text is shown once per profile, because the flag is set as soon as it is shown.
			var showStoreText = !ProfileManager.CurrentProfile.StoreTextShowed;
			StorePanelGui.SetStoreTextVisible(showStoreText);
			if (showStoreText)
			{
				ProfileManager.SetStoreTextShowed();
			}
			foreach (var index in SetInfoHelper.AchievementSet)
			{
				// The mark is read before the index is synced, so it reflects the flags as they
				// were before this visit.
				StorePanelGui.SetAchievementNew(index, ProfileManager.AchievementExistLogic(index) && !ProfileManager.AchievementExistStore(index));
				ProfileManager.SyncAchievementStore(index);
			}
			Refresh();
			StorePanelGui.SetVisible(true);
		}

		public override void RefreshLocalization()
		{
			StorePanelGui.RefreshLocalization();
			Refresh();
		}

		public override void OnUpdate(float elapse)
		{
			StorePanelGui.OnUpdate(elapse);
		}

		private void Refresh()
		{
			// The price is asked for only when the unlock button is needed and the purchase
			// manager is initialized; otherwise the button text is empty.
			var price = ProfileManager.GetNeedPaywallButton() && PurchaseManager.IsInitialized()
				? PurchaseManager.GetPurchasePrice(PurchaseManager.UnlockAllLevelsProductId)
				: string.Empty;
			StorePanelGui.Refresh(price);
		}

		public void OnStoreUpgradeBonusClick(BonusType bonusType)
		{
			ProfileManager.UpgradeBonus(bonusType);
			Refresh();
		}

		public void OnStoreBuyItemClick(Index1<ItemSet> index)
		{
			ProfileManager.BuyItem(index);
			Refresh();
		}

		public void OnStoreUnlockAllClick()
		{
			PurchaseManager.BuyProductId(PurchaseManager.UnlockAllLevelsProductId, OnPurchaseResult);
		}

		private void OnPurchaseResult(bool success)
		{
			if (success)
			{
				ProfileManager.IosPurchase();
			}
			// The panel is repainted whatever the result, so the unlock buttons follow the
			// profile's paywall flag afterwards.
			Refresh();
		}

		public void OnStoreRestoreClick()
		{
			PurchaseManager.RestorePurchases();
		}

		public void OnStoreBackClick()
		{
			StateMachine.SetMainMenuState();
		}
	}
}
