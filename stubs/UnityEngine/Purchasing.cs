// Stand-in for Unity IAP: a store that answers unpaid. Initialize succeeds, a purchase fails unless a test's own call (TestOnlyPayNextPurchase) makes the next one pay, restoring restores nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public enum ProductType { NonConsumable }
	public enum PurchaseProcessingResult { Complete }
	public enum InitializationFailureReason { PurchasingUnavailable }
	public enum PurchaseFailureReason { PurchasingUnavailable }

	public interface IPurchasingModule { }
	public interface IStoreExtension { }

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
	}

	public class ProductDefinition
	{
		public ProductDefinition(string id) { this.id = id; }
		public string id { get; }
		public string storeSpecificId => id;
	}

	public class ProductMetadata
	{
		/// <summary>
		/// Every product gets the same fixed price string here, unlike Unity IAP, where this is the
		/// store's localized price.
		/// </summary>
		public string localizedPriceString { get; } = "$0.99";
	}

	public class Product
	{
		internal Product(ProductDefinition definition) { this.definition = definition; }
		public ProductDefinition definition { get; }
		public ProductMetadata metadata { get; } = new ProductMetadata();
		public bool availableToPurchase => true;
	}

	public class ProductCollection
	{
		internal readonly List<Product> All = new List<Product>();
		public Product WithID(string id) => All.FirstOrDefault(p => p.definition.id == id);
	}

	public class PurchaseEventArgs { }

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> Products = new List<ProductDefinition>();
		public static ConfigurationBuilder Instance(IPurchasingModule module) => new ConfigurationBuilder();
		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			Products.Add(new ProductDefinition(id));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		// Test hook only: when true, the next purchase is paid (ProcessPurchase) instead of failing; it resets itself.
		public static bool TestOnlyPayNextPurchase;

		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var store = new UnpaidStore(listener);
			store.products.All.AddRange(builder.Products.Select(d => new Product(d)));
			// Initialization completes synchronously inside Initialize here, while Unity IAP
			// reports it later through the listener.
			listener.OnInitialized(store, store);
		}

		private class UnpaidStore : IStoreController, IExtensionProvider, IAppleExtensions
		{
			private readonly IStoreListener Listener;
			public UnpaidStore(IStoreListener listener) { Listener = listener; }
			public ProductCollection products { get; } = new ProductCollection();

			public void InitiatePurchase(Product product)
			{
				if (TestOnlyPayNextPurchase)
				{
					TestOnlyPayNextPurchase = false;
					Listener.ProcessPurchase(new PurchaseEventArgs());
				}
				else
					Listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable);
			}

			public T GetExtension<T>() where T : IStoreExtension => (T)(object)this;
			/// <summary>
			/// Reports success without replaying any purchase through ProcessPurchase, whereas
			/// Unity IAP does so for each restored product.
			/// </summary>
			public void RestoreTransactions(Action<bool> callback) => callback(true);
		}
	}
}
