// Stand-in for the app store behind Unity IAP (Google Play): initialises the products, answers every purchase
// unpaid; only a test's own call to CompletePurchaseForTest delivers a purchase with a receipt.
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;

namespace UnityEngine.Purchasing
{
	public class StandInStore : MonoBehaviour, IStoreController, IExtensionProvider
	{
		/// <summary>Price of every product in the stand-in store, in CurrencyCode.</summary>
		public const decimal Price = 0.99m;
		public const string CurrencyCode = "USD";
		public const float PaymentSheetSeconds = 1f;

		private static StandInStore current;

		private IStoreListener listener;
		private ProductCollection collection;
		private readonly Queue<Action> pending = new Queue<Action>();
		private Product purchasing;

		public ProductCollection products
		{
			get { return collection; }
		}

		internal static void Open(IStoreListener listener, ConfigurationBuilder builder)
		{
			GameObject go = new GameObject("IAPUtil");
			DontDestroyOnLoad(go);
			StandInStore store = go.AddComponent<StandInStore>();
			store.listener = listener;
			current = store;

			List<Product> list = new List<Product>();
			foreach (ProductDefinition definition in builder.products)
			{
				string price = Price.ToString("0.00", CultureInfo.InvariantCulture);
				list.Add(new Product(definition, new ProductMetadata("$" + price, definition.id,
					"Stand-in store product " + definition.storeSpecificId, CurrencyCode, Price)));
			}
			store.collection = new ProductCollection(list);

			if (list.Count == 0)
				store.pending.Enqueue(() => listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable));
			else
				store.pending.Enqueue(() => listener.OnInitialized(store, store));
		}

		/// <summary>Nobody pays here: the purchase is answered with OnPurchaseFailed once the payment sheet closes.</summary>
		public void InitiatePurchase(Product product)
		{
			if (product == null)
				return;
			if (purchasing != null)
			{
				pending.Enqueue(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending));
				return;
			}
			purchasing = product;
			PurchaseFailureReason reason = product.availableToPurchase
				? PurchaseFailureReason.PaymentDeclined
				: PurchaseFailureReason.ProductUnavailable;
			StartCoroutine(Decline(product, reason));
		}

		/// <summary>The payment sheet is up for PaymentSheetSeconds, then the purchase is declined.</summary>
		private System.Collections.IEnumerator Decline(Product product, PurchaseFailureReason reason)
		{
			yield return new WaitForSeconds(PaymentSheetSeconds);
			// A purchase that a test completed meanwhile is not failed afterwards.
			if (purchasing != product)
				yield break;
			purchasing = null;
			listener.OnPurchaseFailed(product, reason);
		}

		/// <summary>
		/// Test-only: completes a purchase of the product with a store receipt and hands it to the
		/// listener's ProcessPurchase at once. Nothing in the game, the stand-ins or a host calls this.
		/// </summary>
		public static PurchaseProcessingResult CompletePurchaseForTest(string productId)
		{
			if (current == null || current.collection == null)
				throw new InvalidOperationException("The store has not been initialised.");
			Product product = current.collection.WithID(productId);
			if (product == null)
				throw new ArgumentException("Unknown product " + productId);

			string transactionId = "GPA." + Guid.NewGuid().ToString("N").Substring(0, 20);
			string purchase = JsonConvert.SerializeObject(new Dictionary<string, object>
			{
				{ "orderId", transactionId },
				{ "packageName", Application.identifier },
				{ "productId", product.definition.storeSpecificId },
				{ "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
				{ "purchaseState", 0 },
				{ "purchaseToken", Guid.NewGuid().ToString("N") }
			});
			string payload = JsonConvert.SerializeObject(new Dictionary<string, string>
			{
				{ "json", purchase },
				{ "signature", string.Empty }
			});
			product.transactionID = transactionId;
			product.receipt = JsonConvert.SerializeObject(new Dictionary<string, string>
			{
				{ "Store", GooglePlay.Name },
				{ "TransactionID", transactionId },
				{ "Payload", payload }
			});
			current.purchasing = null;
			return current.listener.ProcessPurchase(new PurchaseEventArgs(product));
		}

		private void Update()
		{
			int count = pending.Count;
			for (int i = 0; i < count; i++)
				pending.Dequeue()();
		}
	}
}
