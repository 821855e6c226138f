// Stand-in for Unity IAP (UnityEngine.Purchasing; the billing service is not available here). The store answers
// unpaid: it initializes at once with every product the builder added, each available with a price string and no
// receipt; a purchase always fails (PaymentDeclined) and a restore finds nothing. Only a test's own call to
// StoreStandIn.MarkBoughtForTest gives a product a receipt.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public enum ProductType { NonConsumable }
	public enum PurchaseProcessingResult { Complete }
	public enum PurchaseFailureReason { PaymentDeclined }
	public enum InitializationFailureReason { }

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

	public interface IStoreExtension { }

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IPurchasingModule { }

	public class StandardPurchasingModule : IPurchasingModule
	{
		static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
		StandardPurchasingModule() { }
		public static StandardPurchasingModule Instance() { return instance; }
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();
		ConfigurationBuilder() { }

		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			definitions.Add(new ProductDefinition(id, type));
			return this;
		}
	}

	public class ProductDefinition
	{
		public string id { get; private set; }
		public string storeSpecificId { get; private set; }
		public ProductType type { get; private set; }
		internal ProductDefinition(string id, ProductType type) { this.id = storeSpecificId = id; this.type = type; }
	}

	public class ProductMetadata
	{
		public string localizedPriceString { get; private set; }
		internal ProductMetadata(string price) { localizedPriceString = price; }
	}

	public class Product
	{
		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; private set; }
		public bool availableToPurchase { get { return true; } }
		public bool hasReceipt { get { return StoreStandIn.bought.Contains(definition.id); } }
		internal Product(ProductDefinition definition) { this.definition = definition; metadata = new ProductMetadata("$0.99"); }
	}

	public class ProductCollection
	{
		readonly List<Product> all;
		internal ProductCollection(IEnumerable<Product> products) { all = products.ToList(); }
		public Product WithID(string id) { return all.FirstOrDefault(p => p.definition.id == id); }
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; private set; }
		internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var store = new StoreStandIn.Controller(listener, builder.definitions);
			EngineLoop.Print("store: initialized (" + string.Join(", ", builder.definitions.Select(d => d.id)) + ")");
			listener.OnInitialized(store, store);
		}
	}

	// The plain store behind UnityPurchasing, and the one way for a test to own a product.
	public static class StoreStandIn
	{
		internal static readonly HashSet<string> bought = new HashSet<string>();

		// For tests only: from now on the product has a receipt, as if it had been bought earlier.
		public static void MarkBoughtForTest(string productId) { bought.Add(productId); }
		// For tests only: no product has a receipt any more.
		public static void ClearBoughtForTest() { bought.Clear(); }

		internal sealed class Controller : IStoreController, IExtensionProvider, IAppleExtensions
		{
			readonly IStoreListener listener;
			public ProductCollection products { get; private set; }

			internal Controller(IStoreListener listener, IEnumerable<ProductDefinition> definitions)
			{
				this.listener = listener;
				products = new ProductCollection(definitions.Select(d => new Product(d)));
			}

			public void InitiatePurchase(Product product)
			{
				EngineLoop.Print("store: purchase " + product.definition.id + " declined (no billing here)");
				listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
			}

			public T GetExtension<T>() where T : IStoreExtension { return this is T found ? found : default(T); }

			public void RestoreTransactions(Action<bool> callback)
			{
				EngineLoop.Print("store: restore transactions, nothing to restore");
				callback?.Invoke(false);
			}
		}
	}
}

namespace UnityEngine.Purchasing.Security
{
	// The scripts say `using UnityEngine.Purchasing.Security;`, so the namespace has to exist.
	internal static class NamespaceAnchor { }
}
