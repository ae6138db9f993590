/*
 * Connects Unity IAP to the ProductsManager base. LoadProductsInfo starts initialization once and
 * registers every entry of store under its SKU, with its ID as the Google Play product ID.
 * OnInitialized keeps the controller and extension provider, which makes IsInitialized true and
 * lets Buy work. It also attaches store metadata to each product and records owned non-consumables
 * whose receipts validate. ProcessPurchase validates each delivered receipt, records a completed
 * transaction and, outside a restore, sends analytics and raises OnPurchaseCompleted, while
 * OnPurchaseFailed records a failed one.
 */
using System;
using System.Collections.Generic;
using GameAnalyticsSDK;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using InitializationFailureReason = UnityEngine.Purchasing.InitializationFailureReason;
using PurchaseFailureReason = UnityEngine.Purchasing.PurchaseFailureReason;

public class MobileProductsManager : ProductsManager, IStoreListener
{
    public class MobileProductInfo : ProductInfo
    {
        public MobileProductInfo()
        {
        }

        public MobileProductInfo(float price) : base(price)
        {
        }

        /// <summary>
        /// Fills the info from the store's localized metadata; URL receives the product's ID, and
        /// the price stays in the store currency with an exchange rate of 1.
        /// </summary>
        public MobileProductInfo(string ID, Product item)
        {
            this.URL = ID;

            this.CurrencyCode = item.metadata.isoCurrencyCode;
            this.Name = item.metadata.localizedTitle;
            this.Description = item.metadata.localizedDescription;
            this.USDPrice = (float) item.metadata.localizedPrice;
            this.ExchangeRate = 1f;
            Debug.Log("Item: " + URL + "\n" + Name + "\n" + Description + "\n" 
                + LocalPrice + "\n" + CurrencyCode);
        }

        /// <summary>
        /// Formats USDPrice, which for these products holds the localized store price set in the
        /// constructor.
        /// </summary>
        public override string GetFormatPrice()
        {
            return GetFormatPrice(this.USDPrice);
        }
    }

    /// <summary>
    /// Receives the payload and signature pulled from the Google Play receipt, or empty strings
    /// when parsing fails.
    /// </summary>
    public delegate void OnPurchaseCompleteDelegate(ProductIdentity prod, string isoCurrencyCode, string transactionID,
        string receipt, string signature);

    public static event OnPurchaseCompleteDelegate OnPurchaseCompleted;

    protected IStoreController storeController;
    protected IExtensionProvider extensionProvider;

    /// <summary>
    /// When true, ProcessPurchase only records the transaction and skips UI, analytics and the
    /// completion event.
    /// </summary>
    protected bool isWaitingForRestore;
    protected bool initializationStarted;

    /// <summary>
    /// Both objects arrive together in OnInitialized, so this stays false until initialization
    /// succeeds.
    /// </summary>
    public bool IsInitialized
    {
        get { return storeController != null && extensionProvider != null; }
    }

    public void InitIAP()
    {
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Each product is added under its SKU, and its ID becomes the Google Play product ID.
        foreach (var product in store.Values)
        {
            var id = new IDs();
            string storeName = string.Empty;
            storeName = GooglePlay.Name;

            id.Add(product.ID, storeName);
            builder.AddProduct(product.SKU, product.Consumable
                ? ProductType.Consumable
                : ProductType.NonConsumable, id);
        }

        // The public key from settings is passed to the Google Play configuration.
        var configuration = builder.Configure<IGooglePlayConfiguration>();

        configuration.SetPublicKey(InstancesManager.Settings.androidPublicKey);

        UnityPurchasing.Initialize(this, builder);
        // Initialize returns before the store answers, so this flag stops a second start while
        // OnInitialized or OnInitializeFailed is pending.
        initializationStarted = true;
    }

    public override void LoadProductsInfo()
    {
        // After a failed initialization productsLoaded is also true, so later calls do not retry.
        if (productsLoaded || initializationStarted)
            return;

        InitIAP();
    }


    public override void CheckPayment(string paymentID)
    {
    }

    /// <summary>
    /// Returns without any callback when the store is not ready or the SKU is unknown or
    /// unavailable; the result arrives later in ProcessPurchase or OnPurchaseFailed.
    /// </summary>
    public override void Buy(ProductIdentity product)
    {
        if (!IsInitialized)
            return;


        try
        {
            var p = this.storeController.products.WithID(product.SKU);
            if (p != null && p.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", p.definition.id));
                // The activity view shown here is hidden again by ProcessPurchase or
                // OnPurchaseFailed.
                InputHelper.ShowActivityView();
                GameAnalytics.NewDesignEvent("Purchase:" + product.SKU + ":Started");
                this.storeController.InitiatePurchase(p);
            }
            else
            {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        catch (Exception e)
        {
            Debug.Log("BuyProductID: FAIL. Exception during purchase. " + e);
        }
    }
    
    public override void RestorePurchases(Action<bool> OnComplete)
    {
        if (!IsInitialized)
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }
        // Google Play hands owned products back at initialization (recorded in OnInitialized).
        base.RestorePurchases(OnComplete);
    }

    #region IStoreListener

    /// <summary>
    /// Products are still marked loaded, so listeners get RaiseOnProductsLoaded(false) and
    /// LoadProductsInfo stops trying.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("IAP initialization failed:" + error);
        productsLoaded = true;
        RaiseOnProductsLoaded(false);
    }


    /// <summary>
    /// Every path returns Complete, including an invalid receipt or one with no matching product,
    /// so Unity IAP treats the purchase as finished and does not deliver it again.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        CrossPlatformValidator validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);
        try
        {
            // On Google Play, result has a single product ID.
            // On Apple stores, receipts contain multiple products.
            Debug.Log("Validating receipt...");
            var result = validator.Validate(e.purchasedProduct.receipt);
            
            foreach (IPurchaseReceipt productReceipt in result)
            {
                // Receipt entries carry the store-specific ID, while GetProduct is looked up by
                // the definition ID, which is the SKU used in AddProduct.
                if (productReceipt.productID == e.purchasedProduct.definition.storeSpecificId)
                {
                    var prod = GetProduct(e.purchasedProduct.definition.id);

                    AddNewTransaction(StatusCompleted, e.purchasedProduct.transactionID, prod, !isWaitingForRestore);
                    if (!isWaitingForRestore)
                    {
                        InputHelper.HideActivityView();
                        string payload = string.Empty;
                        string inAppSignature = string.Empty;
                        string originalJSON = string.Empty;
                        try
                        {
                            Dictionary<string, object> jsonReceipt = new Dictionary<string, object>();
                            // Unity IAP receipts are JSON with Store and Payload keys; on Google
                            // Play the Payload is itself JSON holding the purchase data under json
                            // and its signature under signature.
                            JsonConvert.PopulateObject(e.purchasedProduct.receipt, jsonReceipt);
                            if (jsonReceipt != null)
                            {
                                string store = (string) jsonReceipt["Store"];
                                originalJSON = (string) jsonReceipt["Payload"];
                                Dictionary<string, object> origReceiptJson = new Dictionary<string, object>();
                                JsonConvert.PopulateObject(originalJSON, origReceiptJson);
                                payload = origReceiptJson.ContainsKey("json")
                                    ? origReceiptJson["json"] as string
                                    : string.Empty;
                                inAppSignature = origReceiptJson.ContainsKey("signature")
                                    ? origReceiptJson["signature"] as string
                                    : string.Empty;
                            }
                        }
                        catch (Exception ex)
                        {
                            Debug.Log("Failed to parse receipt: " + ex.Message);
                        }

                        if (prod.info != null)
                        {
                            // The amount is sent in hundredths, so a price of 0.99 becomes
                            // RoundToInt(99.0) = 99.
                            GameAnalytics.NewBusinessEventGooglePlay(e.purchasedProduct.metadata.isoCurrencyCode,
                                Mathf.RoundToInt(prod.info.USDPrice * 100), "InGameCurrency", prod.SKU, "Bank",
                                payload, inAppSignature);
                        }

                        if (prod.info != null)
                        {
                            GameAnalytics.NewDesignEvent("Purchase:" + prod.SKU + ":Completed", prod.info.USDPrice);
                            // Subscribers get the parsed payload and signature, not the raw
                            // receipt.
                            if (OnPurchaseCompleted != null)
                                OnPurchaseCompleted(prod, e.purchasedProduct.metadata.isoCurrencyCode,
                                    e.purchasedProduct.transactionID, payload, inAppSignature);
                        }
                    }


                    return PurchaseProcessingResult.Complete;
                }
            }
        }
        catch (IAPSecurityException reason)
        {
            InputHelper.HideActivityView();
            Debug.Log("Invalid receipt. " + reason.Message);
            // Only the invalid-receipt event is logged here; no transaction is recorded.
            var prod = GetProduct(e.purchasedProduct.definition.id);
            if (prod != null)
                GameAnalytics.NewDesignEvent("Purchase:" + prod.SKU + ":InvalidReceipt");
        }

        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        // Records a failed transaction with an empty transaction ID and reports the failure reason
        // to analytics.
        var prod = GetProduct(i.definition.id);
        Debug.Log("OnPurchaseFailed: " + i.definition.id);
        AddNewTransaction(StatusFailed, string.Empty, prod, true);
        GameAnalytics.NewDesignEvent("Purchase:" + prod.SKU + ":Failed:" + p.ToString());
        InputHelper.HideActivityView();
    }

    /// <summary>
    /// Stores the controller and extensions first so IsInitialized holds before listeners hear
    /// RaiseOnProductsLoaded(true).
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        this.storeController = controller;
        this.extensionProvider = extensions;
        Debug.Log("OnInitialized");


        foreach (var product in store.Values)
        {
            var p = storeController.products.WithID(product.SKU);
            if (p != null)
            {
                var info = new MobileProductInfo(product.ID, p);
                product.SetInfo(info);

                // Re-records owned non-consumables at startup; Google Play returns them with
                // receipts here, which is what RestorePurchases depends on.
                if (!product.Consumable && p.hasReceipt && HasValidReceipt(p))
                {
                    AddNewTransaction(StatusCompleted, p.transactionID, product, false);
                }
            }
        }

        productsLoaded = true;
        RaiseOnProductsLoaded(true);
    }

    /// <summary>
    /// Returns true only when validation succeeds and one receipt entry matches the product's
    /// store-specific ID; a security exception is logged and gives false.
    /// </summary>
    private bool HasValidReceipt(Product p)
    {
        CrossPlatformValidator validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);
        try
        {
            var result = validator.Validate(p.receipt);
            foreach (IPurchaseReceipt productReceipt in result)
            {
                if (productReceipt.productID == p.definition.storeSpecificId)
                    return true;
            }
        }
        catch (IAPSecurityException reason)
        {
            Debug.Log("Invalid receipt. " + reason.Message);
        }

        return false;
    }

    #endregion

}
