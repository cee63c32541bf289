/*
 * Wraps Unity IAP for a single non-consumable product. On mobile, the constructor registers the
 * product and starts initialization, and the store later hands back its controller and extensions
 * through OnInitialized. BuyProductId stores one result callback, which ProcessPurchase or
 * OnPurchaseFailed invokes with true or false and then clears. Only one purchase may be pending at
 * a time.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System;

namespace GameLogic {

	public class PurchaseManager : IStoreListener {
		private IStoreController StoreController;
		private IExtensionProvider StoreExtensionProvider;
		private Action<bool> OnPurchaseResult;

		public PurchaseManager() {
			// StoreController is still null in a new instance, so this check always passes and
			// initialization is requested on every construction.
			if (StoreController == null)
				InitializePurchasing();
		}

		private void InitializePurchasing() {
			if (IsInitialized())
				return;
			// On platforms that are not mobile, nothing is initialized, so IsInitialized stays
			// false and purchases and restores only log a failure.
			if (PlatformHelper.IsMobile()) {
				var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
				builder.AddProduct(UnlockAllLevelsProductId, ProductType.NonConsumable);
				UnityPurchasing.Initialize(this, builder);
			}
		}

		public bool IsInitialized() {
			return StoreController != null && StoreExtensionProvider != null;
		}

		public string GetPurchasePrice(string productId) {
			// This requires completed initialization, because StoreController stays null until
			// OnInitialized runs.
			var product = StoreController.products.WithID(productId);
			return product.metadata.localizedPriceString;
		}

		public void BuyProductId(string productId, Action<bool> onPurchaseResult) {
			// Starting a second purchase while an earlier one still awaits its result throws.
			if (OnPurchaseResult != null)
				throw new Exception();
			if (IsInitialized()) {
				// The callback is stored before the product availability check, and only
				// ProcessPurchase or OnPurchaseFailed clear it.
				OnPurchaseResult = onPurchaseResult;
				Product product = StoreController.products.WithID(productId);
				if (product != null && product.availableToPurchase) {
					Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
					StoreController.InitiatePurchase(product);
				} else {
					Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
				}
			} else {
				Debug.Log("BuyProductID FAIL. Not initialized.");
			}
		}

		public void RestorePurchases() {
			if (!IsInitialized()) {
				Debug.Log("RestorePurchases FAIL. Not initialized.");
				return;
			}
			// Restoring is attempted only on iPhone and macOS players, through the Apple store
			// extension, and its callback only logs the result.
			if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer) {
				Debug.Log("RestorePurchases started ...");
				var apple = StoreExtensionProvider.GetExtension<IAppleExtensions>();
				apple.RestoreTransactions(OnRestoreCallback);
			} else {
				Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
			}
		}

		private void OnRestoreCallback(bool result) {
			Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
		}

		public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
			Debug.Log("OnInitialized: PASS");
			this.StoreController = controller;
			this.StoreExtensionProvider = extensions;
		}

		public void OnInitializeFailed(InitializationFailureReason error) {
			Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
		}

		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args) {
			// Every processed purchase is marked complete at once and reported as success,
			// whichever product arrived, including any that has no pending callback.
			if (OnPurchaseResult != null)
				OnPurchaseResult(true);
			OnPurchaseResult = null;
			return PurchaseProcessingResult.Complete;
		}

		public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason) {
			Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
			if (OnPurchaseResult != null)
				OnPurchaseResult(false);
			OnPurchaseResult = null;
		}

		public static string UnlockAllLevelsProductId = "travel_mosaics_a_paris_tour_unlock";
	}
}
