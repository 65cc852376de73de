using UnityEngine;
using System;
using System.Collections.Generic;
using Prime31;

/// <summary>
/// Payment Manager for Android, which uses GooglePlayBilling
/// </summary>
public class CPaymentAndroidManager : CPaymentManager
{
    //Google Play Public Key
    public static string PublicKey = null;

    //callbacks waiting for the result of a consumable products check
    protected event Action<bool> requestConsumableProductsEvent;

    //fired when the transactions are available for a consumable products check
    protected event Action checkConsumableSucceededEvent;

    //SKU of your product
    public static string[] ProductIdentifier
    {
        get { return CPaymentManager.m_ProductIdentifier; }
        set { CPaymentManager.m_ProductIdentifier = value; }
    }

    //Initialize Payment Manager
    public CPaymentAndroidManager() : base()
    {
        m_State = EState.NOT_INITIALIZED;
    }

    /// <summary>
    /// Initialize Payment Manager and RegisterCallbacks
    /// </summary>
    override public void Init()
    {
        // The state is set before anything else so that handlers and the exception path see
        // WAIT_FOR_INIT_REPLY while the billing reply is pending.
        m_State = EState.WAIT_FOR_INIT_REPLY;

        // Handlers are subscribed before init so that a billing supported or not supported reply
        // cannot arrive unheard. They stay subscribed if init throws.
        RegisterCallbacks();

        try
        {
            GoogleIAB.init(PublicKey);
        }
        catch (Exception e)
        {
            CDralaviaDebug.LogError("Exception during GoogleIAB.init:" + e.ToString());
            m_State = EState.NOT_SUPPORTED;
            InitFinishedEvent(e.ToString());
        }
    }

    /// <summary>
    /// start in-app purchase
    /// </summary>
    /// <param name="productInfo">Product of the purchase</param>
    /// <returns>true: Purchase could be started, false: Purchase could not be started</returns>
    override public bool PurchaseProduct(CPaymentProduct productInfo)
    {
        bool bReturn =  base.PurchaseProduct(productInfo);
        // The store is only called when the base class accepted the purchase.
        if (bReturn)
        {
            GoogleIAB.purchaseProduct(productInfo.Identifier);
        }
        return bReturn;
    }

    /// <summary>
    /// consume a purchase via sku
    /// </summary>
    /// <param name="sku"></param>
    override public void ConsumeProduct(string sku)
    {
        CDralaviaDebug.Log("Try consume product: " + sku);
        GoogleIAB.consumeProduct(sku);
    }

    /// <summary>
    /// Fake restore hanlder to ensure no costumer fraud happens among in-app consumables
    /// </summary>
    override public void RestoreAllTransactions()
    {
        // m_Transactions stays null until the first successful inventory query.
        if (m_Transactions == null)
        {
            RestoreFinishedEvent(false, "m_Transactions == null [state: " + m_State + "]");
            return;
        }
        // Nothing is requested from the store here. Each cached transaction is replayed as a
        // successful purchase, and the restore event is raised afterwards.
        foreach(var transaction in m_Transactions)
        {
            PurchaseFinishedEvent(EPurchaseResult.SUCCESSFUL, transaction, string.Empty);
        }
        RestoreFinishedEvent(true, string.Empty);
        return;
    }

    /// <summary>
    /// subscribe to all Google Play callback events
    /// </summary>
    private void RegisterCallbacks()
    {
        // listen to all billing events
        GoogleIABManager.billingSupportedEvent += OnBillingSupported;
        GoogleIABManager.billingNotSupportedEvent += OnBillingNotSupported;
        GoogleIABManager.queryInventorySucceededEvent += OnQueryInventorySucceeded;
        GoogleIABManager.queryInventoryFailedEvent += OnQueryInventoryFailed;
        GoogleIABManager.purchaseSucceededEvent += OnPurchaseSucceeded;
        GoogleIABManager.purchaseFailedEvent += OnPurchaseFailed;
        GoogleIABManager.consumePurchaseSucceededEvent += OnConsumePurchaseSucceeded;
        GoogleIABManager.consumePurchaseFailedEvent += OnConsumePurchaseFailed;
    }

    /// <summary>
    /// remove subscribtion to all Google Play callback events
    /// </summary>
    override protected void RemoveCallbacks()
    {
        // Remove all event handlers
        GoogleIABManager.billingSupportedEvent -= OnBillingSupported;
        // This must mirror RegisterCallbacks. A handler left here would keep receiving store
        // events after removal.
        GoogleIABManager.billingNotSupportedEvent -= OnBillingNotSupported;
        GoogleIABManager.queryInventorySucceededEvent -= OnQueryInventorySucceeded;
        GoogleIABManager.queryInventoryFailedEvent -= OnQueryInventoryFailed;
        GoogleIABManager.purchaseSucceededEvent -= OnPurchaseSucceeded;
        GoogleIABManager.purchaseFailedEvent -= OnPurchaseFailed;
        GoogleIABManager.consumePurchaseSucceededEvent -= OnConsumePurchaseSucceeded;
        GoogleIABManager.consumePurchaseFailedEvent -= OnConsumePurchaseFailed;
    }

    /// <summary>
    /// Callback for GooglePlay.Billing is supported
    /// </summary>
    private void OnBillingSupported()
    {
        // InitFinishedEvent handlers see INITIALIZED. The state only moves to
        // LOADING_HISTORY_AND_PRODUCTS after they return.
        m_State = EState.INITIALIZED;
        InitFinishedEvent(string.Empty);

        m_State = EState.LOADING_HISTORY_AND_PRODUCTS;
        GoogleIAB.queryInventory( ProductIdentifier );
    }

    /// <summary>
    /// Callback for Google.Play Billing is not supported
    /// </summary>
    /// <param name="msg"></param>
    private void OnBillingNotSupported(string msg)
    {
        m_State = EState.NOT_SUPPORTED;
        InitFinishedEvent(msg);
    }

    /// <summary>
    /// Callback for GooglePlay Bililng query inventory result.
    /// List of Products and already purchased Transactions
    /// </summary>
    /// <param name="purchases"></param>
    /// <param name="products"></param>
    private void OnQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> products)
    {
        CDralaviaDebug.Log("OnQueryInventorySucceeded(" + Prime31.Json.encode(purchases) + ", " + Prime31.Json.encode(products) + ")");

        //create new ProductList
        m_Products = new List<CPaymentProduct>();

        // Create dictionary to associate Transaction-ProductIdentifier to Product. Better memory/time efficent then to iterate through Products everytime during creation of Transactions
        Dictionary<string, CPaymentProduct> dict = new Dictionary<string, CPaymentProduct>();

        //create a CPaymentProduct for every product
        foreach (var product in products)
        {
            // The first currency code seen is kept, and any later code that differs and is not EUR
            // replaces it. For example, EUR then USD gives USD, and USD then EUR stays USD. The
            // field is not reset between queries.
            if (priceCurrencyCode == null)
            {
                priceCurrencyCode = product.priceCurrencyCode;
            }
            else if (priceCurrencyCode != product.priceCurrencyCode && product.priceCurrencyCode != "EUR")
            {
                priceCurrencyCode = product.priceCurrencyCode;
            }

            CPaymentProduct p = MakeProduct(product);
            m_Products.Add(p);

            //add it to dict
            dict.Add(p.Identifier, p);
        }

        //new TransactionList
        m_Transactions = new List<CPaymentTransaction>();

        //create a CPaymentAndroidTransaction for every transaction
        foreach (var transaction in purchases)
        {
            CPaymentAndroidTransaction t = new CPaymentAndroidTransaction();
            t.Identifier = transaction.orderId;
            t.ProductIdentifier = transaction.productId;
            t.PackageName = transaction.packageName;
            t.DeveloperPayload = transaction.developerPayload;
            t.OriginalJson = transaction.originalJson;
            t.PurchaseTime = transaction.purchaseTime;
            t.Signature = transaction.signature;
            t.State = transaction.purchaseState;
            t.Token = transaction.purchaseToken;
            // fill in ProductInfo for convinient access
            if (dict.ContainsKey(t.ProductIdentifier))
            {
                t.Product = dict[t.ProductIdentifier];
            }

            m_Transactions.Add((CPaymentTransaction)t);
        }

        //set state to ready
        m_State = EState.READY;
        IsReadyEvent(string.Empty);

        if (checkConsumableSucceededEvent != null)
        {
            checkConsumableSucceededEvent.fire();
        }
    }

    /// <summary>
    /// Callback for Google Play Billing query inventory failed.
    /// </summary>
    /// <param name="msg"></param>
    private void OnQueryInventoryFailed(string msg)
    {
        CDralaviaDebug.Log("OnQueryInventoryFailed(" + msg + ")");
        // This state is set even when the query was a refresh from CheckConsumableProducts. Queued
        // consumable callbacks are not fired here and stay queued until a later successful query.
        m_State = EState.NOT_SUPPORTED;
        IsReadyEvent(msg);
        if (m_bActiveRequestPurchase)
        {
            ManualPurchaseFailedEvent();
        }
    }

    /// <summary>
    /// Callback for Google Play purchase succeeded
    /// </summary>
    /// <param name="purchase"></param>
    private void OnPurchaseSucceeded(GooglePurchase purchase)
    {
        CPaymentAndroidTransaction transaction = MakeTransaction(purchase);

        EPurchaseResult result = EPurchaseResult.SUCCESSFUL;
        // Both Canceled and Refunded map to CANCELED. Every other purchase state is reported as
        // SUCCESSFUL.
        if (transaction.State == GooglePurchase.GooglePurchaseState.Canceled)
        {
            result = EPurchaseResult.CANCELED;
        }
        else if (transaction.State == GooglePurchase.GooglePurchaseState.Refunded)
        {
            result = EPurchaseResult.CANCELED;
        }

        PurchaseFinishedEvent(result, transaction, string.Empty);
    }

    /// <summary>
    /// Callback with error during purchase
    /// </summary>
    /// <param name="msg"></param>
    private void OnPurchaseFailed(string msg)
    {
        PurchaseFinishedEvent(EPurchaseResult.FAILED, null, msg);
    }

    /// <summary>
    /// Callback with purchased transaction that could be successfully consumed
    /// </summary>
    /// <param name="purchase"></param>
    private void OnConsumePurchaseSucceeded(GooglePurchase purchase)
    {
        CDralaviaDebug.Log("consume purchase succeeded");
    }

    /// <summary>
    /// Callback with purchased transaction that could not be successfully consumed 
    /// </summary>
    /// <param name="msg"></param>
    private void OnConsumePurchaseFailed(string msg)
    {
        CDralaviaDebug.LogWarning("consume purchase failed");
    }

    /// <summary>
    /// Create CPaymentProduct dependend on the Google Play SkuInfo
    /// </summary>
    /// <param name="product"></param>
    /// <returns></returns>
    private CPaymentProduct MakeProduct(GoogleSkuInfo product)
    {
        CPaymentAndroidProduct p = new CPaymentAndroidProduct();
        p.Identifier = product.productId;
        p.Title = product.title;
        p.Description = product.description;
        p.FormattedPrice = product.price;
        p.Type = product.type;
        return p;
    }

    /// <summary>
    /// Create CPaymentTransaction for Google Play Purchase
    /// </summary>
    /// <param name="transaction"></param>
    /// <returns></returns>
    private CPaymentAndroidTransaction MakeTransaction(GooglePurchase transaction)
    {
        CPaymentAndroidTransaction t = new CPaymentAndroidTransaction();
        t.Identifier = transaction.orderId;
        t.ProductIdentifier = transaction.productId;
        t.PackageName = transaction.packageName;
        t.DeveloperPayload = transaction.developerPayload;
        t.OriginalJson = transaction.originalJson;
        t.PurchaseTime = transaction.purchaseTime;
        t.Signature = transaction.signature;
        t.State = transaction.purchaseState;
        t.Token = transaction.purchaseToken;
        // This requires m_Products to be set by a prior inventory query. If no product matches,
        // Product stays null.
        foreach (var p in m_Products)
        {
            if (p.Identifier == t.ProductIdentifier)
            {
                t.Product = p;
            }
        }
        return t;
    }

    /// <summary>
    /// Looks if query items are already purchased and execute OnCheckConsumableProducts
    /// </summary>
    override public void CheckConsumableProducts(Action<bool> _callback)
    {
        CheckConsumableProducts(_callback, false);
    }

    /// <summary>
    /// Looks if query items are already purchased and execute OnCheckConsumableProducts
    /// </summary>
    override public void CheckConsumableProducts(Action<bool> _callback, bool _refreshTransactions)
    {
        // With no SKUs configured, this returns without ever invoking _callback.
        if (m_ProductIdentifier == null || m_ProductIdentifier.Length <= 0)
        {
            CDralaviaDebug.LogError("Check consumable products: product identifier error");
            return;
        }
        // Removing before adding keeps OnCheckConsumableProducts subscribed once, even if this is
        // called again before a result arrives.
        checkConsumableSucceededEvent -= OnCheckConsumableProducts;
        checkConsumableSucceededEvent += OnCheckConsumableProducts;
        // Callbacks accumulate until the next OnCheckConsumableProducts run fires them all and
        // clears the list.
        requestConsumableProductsEvent += _callback;
        if (_refreshTransactions)
        {
            CDralaviaDebug.Log("call queryInventory");
            GoogleIAB.queryInventory( ProductIdentifier );
        }
        else
        {
            CDralaviaDebug.Log("direct call OnCheckConsumableProducts");
            // This path runs synchronously on the cached transactions from the last inventory
            // query.
            checkConsumableSucceededEvent.fire();
        }
    }

    /// <summary>
    /// looks if items are already purchased and consumes not already consumed items
    /// </summary>
    protected void OnCheckConsumableProducts()
    {
        // It unsubscribes itself first, so later inventory queries do not re-run the check.
        checkConsumableSucceededEvent -= OnCheckConsumableProducts;

        bool somethingToConsume = false;

        List<CPaymentTransaction> transactions = CPaymentAndroidManager.Instance.GetTransactions();
        CDralaviaDebug.Log("consume purchases: " + transactions.Count);
        foreach (var transaction in transactions)
        {
            // If a SKU appears twice in m_ProductIdentifier, a matching transaction fires
            // PurchaseFinishedEvent twice. Consuming is left to the purchase handlers.
            foreach(var productIdentifier in m_ProductIdentifier )
            {
                if (productIdentifier == transaction.ProductIdentifier)
                {
                    somethingToConsume = true;
                    PurchaseFinishedEvent(EPurchaseResult.SUCCESSFUL, transaction, string.Empty);
                }
            }
        }

        if (requestConsumableProductsEvent != null)
        {
            // The callback gets true if at least one cached transaction matched a configured SKU.
            // It is cleared afterwards, so each callback runs only once.
            requestConsumableProductsEvent.fire(somethingToConsume);
            requestConsumableProductsEvent = null;
        }
    }
}
