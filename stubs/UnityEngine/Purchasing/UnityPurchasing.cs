// Plain stand-in for Unity IAP: initialises at once with the products it was given, at a placeholder price, and answers
// every purchase as unpaid (PaymentDeclined). Only a test's own call, setting UnityPurchasing.TestPaysNextPurchase, makes
// the next purchase pay; it is reset when used.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public interface IPurchasingModule
	{
	}

	public interface IExtensionProvider
	{
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IStoreListener
	{
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
	}

	public enum ProductType
	{
		Consumable
	}

	// Nothing here fails to initialise.
	public enum InitializationFailureReason
	{
	}

	public enum PurchaseFailureReason
	{
		PaymentDeclined
	}

	public enum PurchaseProcessingResult
	{
		Complete
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		StandardPurchasingModule()
		{
		}

		// Kept as set; it does not make purchases pay.
		public bool useMockBillingSystem { get; set; }

		public static StandardPurchasingModule Instance()
		{
			return new StandardPurchasingModule();
		}
	}

	public class ConfigurationBuilder
	{
		ConfigurationBuilder()
		{
		}

		public HashSet<ProductDefinition> products { get; } = new HashSet<ProductDefinition>();

		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
		{
			return new ConfigurationBuilder();
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			products.Add(new ProductDefinition(id));
			return this;
		}
	}

	public class ProductDefinition
	{
		internal ProductDefinition(string id)
		{
			this.id = id;
			storeSpecificId = id;
		}

		public string id { get; }
		public string storeSpecificId { get; }
	}

	public class ProductMetadata
	{
		public string localizedPriceString { get; } = "$0.99";
	}

	public class Product
	{
		internal Product(ProductDefinition definition)
		{
			this.definition = definition;
		}

		public ProductDefinition definition { get; }
		public ProductMetadata metadata { get; } = new ProductMetadata();
		public bool availableToPurchase
		{
			get { return true; }
		}
	}

	public class ProductCollection
	{
		internal ProductCollection(Product[] all)
		{
			this.all = all;
		}

		public Product[] all { get; }

		public Product WithID(string id)
		{
			return Array.Find(all, p => p.definition.id == id);
		}
	}

	public class PurchaseEventArgs
	{
		internal PurchaseEventArgs(Product purchasedProduct)
		{
			this.purchasedProduct = purchasedProduct;
		}

		public Product purchasedProduct { get; }
	}

	public abstract class UnityPurchasing
	{
		// Set by a test to make the next InitiatePurchase pay; nothing else sets it.
		public static bool TestPaysNextPurchase;

		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			List<Product> products = new List<Product>();
			foreach (ProductDefinition definition in builder.products)
				products.Add(new Product(definition));
			Store store = new Store(listener, new ProductCollection(products.ToArray()));
			listener.OnInitialized(store, store);
		}

		class Store : IStoreController, IExtensionProvider
		{
			readonly IStoreListener _listener;

			public Store(IStoreListener listener, ProductCollection products)
			{
				_listener = listener;
				this.products = products;
			}

			public ProductCollection products { get; }

			public void InitiatePurchase(Product product)
			{
				if (TestPaysNextPurchase)
				{
					TestPaysNextPurchase = false;
					_listener.ProcessPurchase(new PurchaseEventArgs(product));
				}
				else
				{
					_listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
				}
			}
		}
	}
}

namespace UnityEngine.Purchasing.Security
{
	// Only so that the namespace the game imports exists; the game uses nothing from it.
	public class IAPSecurityException : Exception
	{
	}
}
