// Stand-in for Unity IAP's CodelessIAPStoreListener: a store that answers unpaid (a purchase fails, a restore finds nothing) unless a test sets it to paid.
using System;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
	public class CodelessIAPStoreListener
	{
		private static CodelessIAPStoreListener instance;

		/// <summary>
		/// Stand-in switch, for tests only: when true a purchase is paid and completes. The game
		/// and the host leave it false.
		/// </summary>
		public static bool StandIn_Paid;

		private readonly System.Collections.Generic.Dictionary<string, Product> products =
			new System.Collections.Generic.Dictionary<string, Product>();
		private int transactions;

		private CodelessIAPStoreListener()
		{
		}

		public static CodelessIAPStoreListener Instance => instance ??= new CodelessIAPStoreListener();

		/// <summary>
		/// Purchase results, as an IAP button's or listener's inspector events would deliver them.
		/// The host binds the game's handlers here. A handler whose object has been destroyed is
		/// skipped, as a UnityEvent skips it.
		/// </summary>
		public event Action<Product> onPurchaseComplete;
		public event Action<Product, PurchaseFailureReason> onPurchaseFailed;

		public IExtensionProvider ExtensionProvider { get; } = new StoreExtensions();

		/// <summary>
		/// Every product id is in the catalog, at one price.
		/// </summary>
		public Product GetProduct(string productID)
		{
			Product product;
			if (!products.TryGetValue(productID, out product))
			{
				product = new Product(new ProductDefinition(productID), new ProductMetadata("$2.99", 2.99m, "USD"));
				products.Add(productID, product);
			}
			return product;
		}

		public void InitiatePurchase(string productID)
		{
			Product product = GetProduct(productID);
			if (StandIn_Paid)
			{
				transactions++;
				product.transactionID = $"standin-{transactions}";
				Console.WriteLine($"[Store] purchase {productID} completed");
				Raise(onPurchaseComplete, handler => handler(product));
			}
			else
			{
				Console.WriteLine($"[Store] purchase {productID} failed: {PurchaseFailureReason.PaymentDeclined}");
				Raise(onPurchaseFailed, handler => handler(product, PurchaseFailureReason.PaymentDeclined));
			}
		}

		private static void Raise<T>(T handlers, Action<T> call) where T : Delegate
		{
			if (handlers == null)
			{
				return;
			}
			foreach (Delegate handler in handlers.GetInvocationList())
			{
				if (handler.Target is Object target && target == null)
				{
					continue;
				}
				call((T)handler);
			}
		}
	}

	public class StandardPurchasingModule
	{
		private static StandardPurchasingModule instance;

		private StandardPurchasingModule()
		{
		}

		public static StandardPurchasingModule Instance()
		{
			return instance ??= new StandardPurchasingModule();
		}

		/// <summary>
		/// The store of an Android phone.
		/// </summary>
		public AppStore appStore => AppStore.GooglePlay;
	}

	public enum AppStore
	{
		GooglePlay,
		SamsungApps,
		CloudMoolah
	}
}
