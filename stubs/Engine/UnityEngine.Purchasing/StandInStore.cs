// Stands in for Unity IAP's store (UnityPurchasing and the app store behind it): products with prices; purchases go unpaid.
using System;
using System.Globalization;

namespace UnityEngine.Purchasing
{
	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			StandInStore.Initialize(listener, builder);
		}
	}

	public static class StandInStore
	{
		// For tests only: the next purchase is paid (ProcessPurchase) instead of failing. No run path sets it.
		public static bool PayNextPurchase;

		static readonly decimal[] Prices = { 0.99m, 2.99m, 4.99m, 9.99m };
		static int _transactions;

		internal static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			Product[] products = new Product[builder.products.Count];
			for (int i = 0; i < products.Length; i++) {
				ProductDefinition def = builder.products[i];
				decimal price = Prices[Math.Min(i, Prices.Length - 1)];
				string priceString = "€" + price.ToString("0.00", CultureInfo.InvariantCulture);
				products[i] = new Product(def, new ProductMetadata(priceString, def.id, def.id, "EUR"));
			}
			Controller controller = new Controller(listener, new ProductCollection(products));
			listener.OnInitialized(controller, controller);
		}

		class Controller : IStoreController, IExtensionProvider, IAppleExtensions
		{
			readonly IStoreListener _listener;

			public ProductCollection products { get; private set; }

			public Controller(IStoreListener listener, ProductCollection products)
			{
				_listener = listener;
				this.products = products;
			}

			public void InitiatePurchase(Product product)
			{
				if (PayNextPurchase) {
					PayNextPurchase = false;
					product.transactionID = "STANDIN." + (++_transactions);
					// The result of ProcessPurchase is ignored here, so Pending acts like
					// Complete; real Unity IAP keeps a Pending purchase open until it is
					// confirmed.
					_listener.ProcessPurchase(new PurchaseEventArgs(product));
				}
				else
					_listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
			}

			public T GetExtension<T>() where T : IStoreExtension
			{
				return this is T extension ? extension : default(T);
			}

			public void RestoreTransactions(Action<bool> callback)
			{
				if (callback != null) callback(true);
			}
		}
	}
}
