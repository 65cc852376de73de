/*
 * Adapts the generic payment manager to the AmazonIAP plugin's events. Init registers handlers,
 * raises init-finished at once and requests item data for ProductIdentifier. Four flags, one per
 * success callback (item data, SDK availability, user id, purchase updates), gate READY, which
 * CheckState sets once all are true, in any order. Purchases pass the base check before reaching
 * the plugin, and receipts become transactions linked to loaded products by SKU.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class CPaymentAmazonManager : CPaymentManager
{
    /// <summary>
    /// Static, so shared by every instance; fill it before Init, which passes it unchanged to the
    /// item data request.
    /// </summary>
    public static string[] ProductIdentifier;

    public CPaymentAmazonManager()
    {
        m_State = EState.NOT_INITIALIZED;
    }

    public override void Init()
    {
        m_State = EState.WAIT_FOR_INIT_REPLY;

        // Handlers go on before the request below so its reply has somewhere to land.
        RegisterCallbacks();        
        // Raised with an empty message before any product data exists; readiness comes later
        // through IsReadyEvent in CheckState.
        InitFinishedEvent(string.Empty);
        m_State = EState.LOADING_HISTORY_AND_PRODUCTS;
        AmazonIAP.initiateItemDataRequest(ProductIdentifier);
    }

    override public bool PurchaseProduct(CPaymentProduct productInfo)
    {
        // The plugin request is sent only when the base accepts the product; the outcome arrives
        // later via OnPurchaseSuccessful or OnPurchaseFailed.
        bool valid = base.PurchaseProduct(productInfo);

        if (valid)
            AmazonIAP.initiatePurchaseRequest(productInfo.Identifier);

        return valid;
    }

    public override void RestoreAllTransactions()
    {
        CDralaviaDebug.LogError("RestoreAllTransactions() is not implements for Amazon");
    }

    public override List<CPaymentTransaction> GetTransactions()
    {
        CDralaviaDebug.LogError("GetTransactions() is not implements for Amazon");
        return m_Transactions;
    }

    void RegisterCallbacks()
    {
        AmazonIAPManager.itemDataRequestFailedEvent += OnItemDataRequestFailed;
        AmazonIAPManager.itemDataRequestFinishedEvent += OnItemDataRequestFinished;
        AmazonIAPManager.purchaseFailedEvent += OnPurchaseFailed;
        AmazonIAPManager.purchaseSuccessfulEvent += OnPurchaseSuccessful;
        AmazonIAPManager.purchaseUpdatesRequestFailedEvent += OnPurchaseUpdatesRequestFailed;
        AmazonIAPManager.purchaseUpdatesRequestSuccessfulEvent += OnPurchaseUpdatesRequestSuccessful;
        AmazonIAPManager.onSdkAvailableEvent += OnSdkAvailable;
        AmazonIAPManager.onGetUserIdResponseEvent += OnGetUserId;
    }

    /// <summary>
    /// Each subscription made in RegisterCallbacks needs its matching removal here, or that handler
    /// keeps receiving plugin events.
    /// </summary>
    override protected void RemoveCallbacks()
    {
        AmazonIAPManager.itemDataRequestFailedEvent -= OnItemDataRequestFailed;
        AmazonIAPManager.itemDataRequestFinishedEvent -= OnItemDataRequestFinished;
        AmazonIAPManager.purchaseFailedEvent -= OnPurchaseFailed;
        AmazonIAPManager.purchaseSuccessfulEvent -= OnPurchaseSuccessful;
        AmazonIAPManager.purchaseUpdatesRequestFailedEvent -= OnPurchaseUpdatesRequestFailed;
        AmazonIAPManager.purchaseUpdatesRequestSuccessfulEvent -= OnPurchaseUpdatesRequestSuccessful;
        AmazonIAPManager.onSdkAvailableEvent -= OnSdkAvailable;
        AmazonIAPManager.onGetUserIdResponseEvent -= OnGetUserId;
    }

    void OnItemDataRequestFailed()
    {
        CDralaviaDebug.LogError("CPaymentAmazonManager.OnItemDataRequestFailed(). No more information available here.");
        // Failure uses the same event as success but passes the method name instead of an empty
        // string, and leaves the state short of READY.
        IsReadyEvent("CPaymentAmazonManager.OnItemDataRequestFailed()");
    }

    void OnItemDataRequestFinished(List<string> skus, List<AmazonItem> items)
    {
        // skus is treated as the identifiers the store did not return; any entry is logged as an
        // error.
        if (skus.Count != 0)
            CDralaviaDebug.LogError("CPaymentAmazonManager.OnItemDataRequestFinished, some items are not available: " + string.Join(", ", skus.ToArray()));
        else
            CDralaviaDebug.Log("CPaymentAmazonManager.OnItemDataRequestFinished, everything ok.");

        m_UnavailableSkus = skus;
        m_AvailableItems = items;

        // Rebuilt from scratch, so MakeTransaction matches only against items from the latest
        // reply.
        m_Products = new List<CPaymentProduct>();
        foreach (var i in items)
            m_Products.Add(MakeProduct(i));

        m_bItemDataFiredSuccessful = true;
        CheckState();
    }

    void OnPurchaseFailed(string msg)
    {
        PurchaseFinishedEvent(EPurchaseResult.FAILED, null, msg);
    }

    void OnPurchaseSuccessful(AmazonReceipt receipt)
    {
        PurchaseFinishedEvent(EPurchaseResult.SUCCESSFUL, MakeTransaction(receipt), string.Empty);
    }

    void OnPurchaseUpdatesRequestFailed()
    {
        CDralaviaDebug.LogError("CPaymentAmazonManager.OnPurchaseUpdatesRequestFailed(). No more information available here.");
        IsReadyEvent("CPaymentAmazonManager.OnPurchaseUpdatesRequestFailed()");
        // Readiness and restore both report failure; the updates flag stays false, so READY needs
        // a later successful updates reply.
        RestoreFinishedEvent(false, string.Empty);
    }

    void OnPurchaseUpdatesRequestSuccessful(List<string> skus, List<AmazonReceipt> receipts)
    {
        CDralaviaDebug.Log("CPaymentAmazonManager.OnPurchaseUpdatesRequestSuccessful, everything ok.");

        m_UpdateResponseSkus = skus;
        m_UpdateResponseReceipts = receipts;

        m_bUpdatesFiredSuccessful = true;
        // Checked before the restore and purchase events, so listeners see READY first when this
        // was the last missing reply.
        CheckState();

        RestoreFinishedEvent(true, string.Empty);

        // Each SKU is raised as revoked and each receipt replayed as a successful purchase: one
        // SKU and two receipts give one revoke and two purchase events.
        foreach (var s in skus)
            ProductRevokedEvent(s);

        foreach (var r in receipts)
            PurchaseFinishedEvent(EPurchaseResult.SUCCESSFUL, MakeTransaction(r), string.Empty);
    }

    void OnSdkAvailable(bool isSandbox)
    {
        m_bIsSandbox = isSandbox;

        m_bSdkAvailableFiredSuccessful = true;
        CheckState();
    }

    void OnGetUserId(string result)
    {
        m_UserIdResponse = result;

        m_bUserIdFiredSuccessful = true;
        CheckState();
    }
    private bool m_bIsSandbox;
    private string m_UserIdResponse;

    private List<string> m_UpdateResponseSkus;
    private List<AmazonReceipt> m_UpdateResponseReceipts;
    private List<string> m_UnavailableSkus;
    private List<AmazonItem> m_AvailableItems;

    private bool m_bSdkAvailableFiredSuccessful;
    private bool m_bItemDataFiredSuccessful;
    private bool m_bUserIdFiredSuccessful;
    private bool m_bUpdatesFiredSuccessful;

    /// <summary>
    /// Whichever success handler arrives last flips the state; flags are never reset, so a later
    /// updates reply raises IsReadyEvent again.
    /// </summary>
    void CheckState()
    {
        if (m_bItemDataFiredSuccessful && m_bSdkAvailableFiredSuccessful && m_bUpdatesFiredSuccessful && m_bUserIdFiredSuccessful)
        {
            m_State = EState.READY;
            CDralaviaDebug.Log("CPaymentAmazonManager init successful. Sandbox: " + m_bIsSandbox);
            IsReadyEvent(string.Empty);
        }
    }

    CPaymentProduct MakeProduct(AmazonItem product)
    {
        // The price is kept only as the store's preformatted string.
        return new CPaymentAmazonProduct()
        {
            Identifier = product.sku,
            Description = product.description,
            Type = product.type,
            FormattedPrice = product.price,
            SmallIconUrl = product.smallIconUrl,
            Title = product.title,
        };
    }

    CPaymentAmazonTransaction MakeTransaction(AmazonReceipt transaction)
    {
        var t = new CPaymentAmazonTransaction();
        // The SKU fills both ids, so two receipts for one product give equal transaction
        // identifiers.
        t.Identifier = transaction.sku;
        t.ProductIdentifier = transaction.sku;
        t.type = transaction.type;
        t.token = transaction.token;
        t.subscriptionEndDate = transaction.subscriptionEndDate;
        t.subscriptionStartDate = transaction.subscriptionStartDate;

        // No break: the last matching product wins, and Product stays null when the SKU isn't
        // among loaded items.
        foreach (var p in m_Products)
            if (p.Identifier == t.ProductIdentifier)
                t.Product = p;

        return t;
    }
}
