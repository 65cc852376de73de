using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// base class for payment handling
/// </summary>
public abstract class CPaymentHandler
{
    /// <summary>
    /// indicates instance of CPaymentHandler
    /// </summary>
    protected static CPaymentHandler s_Instance;

    /// <summary>
    /// base constructor for CPaymentHandler. must be initialized once by the
    /// specific product handler by a static 'Instance' method
    /// </summary>
    protected CPaymentHandler()
    {
    }

    /// <summary>
    /// indicates instance for CPaymentHandler
    /// </summary>
    public static CPaymentHandler Instance
    {
        // This is null until a subclass assigns s_Instance, and after EndPayment.
        get { return s_Instance; }
    }

    /// <summary>
    /// Add Product and Transaction manager to MasterManager
    /// and Initialize both
    /// </summary>
    /// <param name="_ProductIdentifier">SKU for the product</param>
    /// <param name="_AndroidPublicKey">Public Key for Google Play Billing</param>
    public virtual void InitPayment(string[] _ProductIdentifier, string _AndroidPublicKey)
    {
        CDralaviaDebug.Log("InitPayment");
        // Only the editor gets the dummy manager. Every other platform gets the Android manager.
        if ( CDralaviaAppInfo.IsInEditor() )
        {
            CPaymentDummyManager.ProductIdentifier = _ProductIdentifier;
            CDralaviaMasterManager.Instance.AddManager<CPaymentDummyManager>("CPaymentManager");
        }
        else
        {
            CPaymentAndroidManager.ProductIdentifier = _ProductIdentifier;
            CDralaviaMasterManager.Instance.AddManager<CPaymentAndroidManager>("CPaymentManager");
            // This must be set before Init below, which passes PublicKey to GoogleIAB.init.
            CPaymentAndroidManager.PublicKey = _AndroidPublicKey;
        }

        CPaymentManager tTransactionMan = CDralaviaMasterManager.Instance.Get<CPaymentManager>();
        // Handlers are added before Init because the dummy manager raises InitFinishedEvent
        // synchronously inside Init.
        tTransactionMan.AddInitFinishedHandler(OnInitFinished);
        tTransactionMan.AddRestoreFinishedHandler(OnRestoreFinished);
        tTransactionMan.AddIsReadyHandler(OnPurchaseReady);
        tTransactionMan.AddPurchaseFinishedHandler(OnPurchaseFinished);
        tTransactionMan.AddProductRevokedHandler(OnProductRevoked);

        CDralaviaMasterManager.Instance.Get<CPaymentManager>().Init();
    }

    /// <summary>
    /// Remove manager from MasterManager
    /// </summary>
    public virtual void EndPayment()
    {
        CPaymentManager transactionMan = CDralaviaMasterManager.Instance.Get<CPaymentManager>();
        if (transactionMan != null)
        {
            transactionMan.RemoveInitFinishedHandler(OnInitFinished);
            transactionMan.RemoveRestoreFinishedHandler(OnRestoreFinished);
            transactionMan.RemoveIsReadyHandler(OnPurchaseReady);
            transactionMan.RemovePurchaseFinishedHandler(OnPurchaseFinished);
            transactionMan.RemoveProductRevokedHandler(OnProductRevoked);

            CDralaviaMasterManager.Instance.RemoveManager("CPaymentManager");
        }
       // This is cleared even when no manager was registered. s_Instance is never assigned in this
       // class and must be set by a subclass.
       s_Instance = null;
    }

    /// <summary>
    /// Returns products that have been purchased
    /// Debug output is shown to know which items contains to product that have been purchased
    /// </summary>
    /// <returns></returns>
    public virtual List<string> GetTransactionProductIdentifier()
    {
        // Each transaction yields one entry, so repeated purchases of a product appear more than
        // once.
        List<CPaymentTransaction> transactions = CPaymentManager.Instance.GetTransactions();
        List<string> s = new List<string>();
        CDralaviaDebug.Log("Transactions: " + transactions.Count);
        foreach (var t in transactions)
        {
            s.Add(t.ProductIdentifier);
            CDralaviaDebug.Log("Transaction: " + t.ProductIdentifier);
        }
        return s;
    }

    /// <summary>
    /// Delegate call for Purchase finished
    /// </summary>
    /// <param name="result">result of the purchase</param>
    /// <param name="trans">the actual transaction with productinformations</param>
    /// <param name="msg">error message</param>
    public static void OnPurchaseFinished(CPaymentManager.EPurchaseResult result, CPaymentTransaction trans, string msg)
    {
        // Instance is dereferenced without a check, so it must be set before any purchase result
        // arrives.
        Instance.PurchaseFinished(result, trans, msg);
    }

    /// <summary>
    /// Handle purchase finished of CPaymentHandler
    /// Debug output onlu here
    /// </summary>
    /// <param name="result">result of purchase finish</param>
    /// <param name="trans">transaction of purchase finish</param>
    /// <param name="msg">error message</param>
    public virtual void PurchaseFinished(CPaymentManager.EPurchaseResult result, CPaymentTransaction trans, string msg)
    {
        // A successful result with a null transaction falls through to the "cancelled" log, the
        // same as CANCELED.
        if (result == CPaymentManager.EPurchaseResult.SUCCESSFUL && trans != null)
        {
            CDralaviaDebug.Log("PurchaseFinished: " + trans.Identifier + "; " + trans.ProductIdentifier);            
        }
        else if (result == CPaymentManager.EPurchaseResult.FAILED)
        {
            CDralaviaDebug.Log("PurchaseFinished: failed");
        }
        else
        {
            CDralaviaDebug.Log("PurchaseFinished: cancelled");
        }
    }

    /// <summary>
    /// Delegate Call if Product list could be received
    /// </summary>
    /// <param name="msg">error message</param>
    protected static void OnPurchaseReady(string msg)
    {
        if (!string.IsNullOrEmpty(msg))
        {
            CDralaviaDebug.Log("CPaymentHandler error message: " + msg);
        }

        CPaymentManager transactionMan = CDralaviaMasterManager.Instance.Get<CPaymentManager>();
        List<CPaymentProduct> products = transactionMan.GetProducts();
        // A null list and an empty list both end in ReceivingPaymentProductsFailed. A non-empty
        // msg alone does not stop the products check.
        if (products == null)
        {
            CDralaviaDebug.Log("Payment failed to initialize. Network problems?");

            if (CPaymentHandler.Instance != null)
                CPaymentHandler.Instance.ReceivingPaymentProductsFailed();
            return;
        }

        //Empty list returned, no product registered or loaded
        if (products.Count == 0)
        {
            CDralaviaDebug.Log("Received list of payment products is empty. No Product registered yet?");
            if (CPaymentHandler.Instance != null)
                CPaymentHandler.Instance.ReceivingPaymentProductsFailed();
            return;
        }

        if (products != null)
        {
            if (CPaymentHandler.Instance != null)
                CPaymentHandler.Instance.PurchaseReady(products);
            else 
                CDralaviaDebug.Log("Received list of payment products. PaymentHandler not initialized!");
        }

    }

    /// <summary>
    /// virtual handler for purchase ready call
    /// exec callback for setting or other methods
    /// </summary>
    /// <param name="products">list of products</param>
    protected virtual void PurchaseReady(List<CPaymentProduct> products)
    {
        foreach (var p in products)
        {
            CDralaviaDebug.Log("PaymentProduct ready: " + p.Identifier);
        }
    }

    /// <summary>
    /// virutal handler for recieving payment products failed
    /// </summary>
    protected virtual void ReceivingPaymentProductsFailed()
    {

    }
    
    /// <summary>
    /// Callback for restore all purchases of the CPamyentHandler
    /// </summary>
    /// <param name="successful">true: Everything is fine | false: there is a network issue</param>
    /// <param name="message">message contains error or succeeded informations</param>
    protected static void OnRestoreFinished(bool successful, string message)
    {
        // Like OnPurchaseFinished, this requires Instance to be set.
        CPaymentHandler.Instance.RestoreFinished(successful, message);
    }

    /// <summary>
    /// virtual handler for restore all purchased products
    /// </summary>
    /// <param name="successful"></param>
    /// <param name="message"></param>
    protected virtual void RestoreFinished(bool successful, string message)
    {
        if (successful)
        {
            CDralaviaDebug.Log("RestoreFinished: successful");
        }
        else
        {
            CDralaviaDebug.Log("RestoreFinished: failed");
        }
    }

    /// <summary>
    /// Delegate callback for the PaymentHandler if all stuff for the payment is initialized and ready-to-use
    /// </summary>
    /// <param name="msg">error or message if initialization is not finished</param>
    public static void OnInitFinished(string msg)
    {
        CDralaviaDebug.Log("Initialization of payment finshed, current state: " + CPaymentManager.Instance.GetState());
        // A null or empty msg means initialization succeeded.
        if (msg != null && msg != string.Empty)
        {
            CDralaviaDebug.Log("Error while initalization of payment: " + msg);
        }
    }

    public static void OnProductRevoked(string identifier)
    {}
}
