using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The product catalogue and its purchases. The catalogue holds the unlock product; a platform
/// subclass loads the store info, buys and restores. Every purchase attempt is recorded as a
/// transaction; a completed one of the unlock product grants the full version.
/// </summary>
public class ProductsManager : MonoBehaviour, ICoreManager
{
	public const string StatusCompleted = "Completed";
	public const string StatusFailed = "Failed";

	public class Transaction
	{
		public string Status;
		public string TransactionID;
		public ProductIdentity Product;
		/// <summary>True for a purchase made now; false for one restored from the store.</summary>
		public bool IsNew;
	}

	/// <summary>Catalogue by SKU.</summary>
	protected Dictionary<string, ProductIdentity> store = new Dictionary<string, ProductIdentity>();
	protected List<Transaction> transactions = new List<Transaction>();
	protected bool productsLoaded = false;

	/// <summary>Raised once the store info is loaded; false when no prices are available.</summary>
	public event Action<bool> OnProductsLoaded;

	public bool Init()
	{
		this.store.Clear();
		// The unlock is bought once and kept; its store ID is the SKU itself.
		AddProduct(new ProductIdentity(PlayerController.UnlockIAPSKU, PlayerController.UnlockIAPSKU, false));
		LoadProductsInfo();
		return true;
	}

	protected void AddProduct(ProductIdentity product)
	{
		this.store[product.SKU] = product;
	}

	/// <summary>The catalogue entry with that SKU or store ID, or null.</summary>
	public ProductIdentity GetProduct(string id)
	{
		ProductIdentity product;
		if (id == null)
			return null;
		if (this.store.TryGetValue(id, out product))
			return product;
		foreach (var entry in this.store.Values)
		{
			if (entry.ID == id)
				return entry;
		}
		return null;
	}

	public void AddNewTransaction(string status, string transactionID, ProductIdentity product, bool isNew)
	{
		var transaction = new Transaction
		{
			Status = status,
			TransactionID = transactionID,
			Product = product,
			IsNew = isNew
		};
		this.transactions.Add(transaction);
		Debug.Log("Transaction " + status + ": " + (product != null ? product.SKU : "unknown product")
			+ (string.IsNullOrEmpty(transactionID) ? string.Empty : " " + transactionID) + (isNew ? string.Empty : " (restored)"));
		// Only a purchase that the store delivered and whose receipt validated gets here as
		// completed, so this is the one place where the unlock is granted.
		if (status == StatusCompleted && product != null && product.SKU == PlayerController.UnlockIAPSKU)
			Singleton<PlayerController>.Instance.PlayerInfo.UnlockedVersion = true;
	}

	protected void RaiseOnProductsLoaded(bool success)
	{
		if (OnProductsLoaded != null)
			OnProductsLoaded(success);
	}

	/// <summary>Without a store there is nothing to load: loading ends at once with no prices.</summary>
	public virtual void LoadProductsInfo()
	{
		if (this.productsLoaded)
			return;
		this.productsLoaded = true;
		RaiseOnProductsLoaded(false);
	}

	/// <summary>Without a store no payment can be made, so a purchase fails at once.</summary>
	public virtual void Buy(ProductIdentity product)
	{
		if (product == null)
			return;
		AddNewTransaction(StatusFailed, string.Empty, product, true);
	}

	/// <summary>Logs what is known about a payment's transaction.</summary>
	public virtual void CheckPayment(string paymentID)
	{
		var transaction = this.transactions.FindLast(t => t.TransactionID == paymentID);
		Debug.Log("Payment " + paymentID + ": " + (transaction != null ? transaction.Status : "unknown"));
	}

	/// <summary>Reports whether a completed purchase of a kept product is already recorded.</summary>
	public virtual void RestorePurchases(Action<bool> OnComplete)
	{
		bool restored = this.transactions.Exists(t => t.Status == StatusCompleted && t.Product != null && !t.Product.Consumable);
		if (OnComplete != null)
			OnComplete(restored);
	}
}
