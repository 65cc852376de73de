using System.Collections.Generic;

/// <summary>
/// Dummy payment manager for Unity Editor
/// </summary>
public class CPaymentDummyManager : CPaymentManager
{
    //SKU of your product
    public static string[] ProductIdentifier
    {
        get { return CPaymentManager.m_ProductIdentifier; }
        set { CPaymentManager.m_ProductIdentifier = value; }
    }

    //async helper to call msg async
    private CPaymentDummyManagerAsyncHelper m_asyncHelper = null;

    //Initialize Dummy Payment Manager
    public CPaymentDummyManager() : base()
    {
        m_State = EState.NOT_INITIALIZED;
    }

    //Initialize Dummy Payment Manager
    override public void Init()
    {
        // create gameobject for async callback calls
        UnityEngine.GameObject go = new UnityEngine.GameObject("PaymentDummyManagerAsyncHelper");
        // The helper GameObject survives scene loads, so delayed callbacks still arrive. It must
        // exist before RequestProducts, which uses it. Each Init call creates another one.
        this.m_asyncHelper = go.AddComponent<CPaymentDummyManagerAsyncHelper>();
        UnityEngine.Object.DontDestroyOnLoad(go);

        m_State = EState.INITIALIZED;
        InitFinishedEvent(string.Empty);
        m_State = EState.LOADING_HISTORY_AND_PRODUCTS;
        RequestProducts();
    }

    //Dummy has no callbacks to remove
    override protected void RemoveCallbacks()
    {
    }

    /// <summary>
    /// allways true
    /// </summary>
    /// <returns></returns>
    override public bool CanPurchaseProduct()
    {
        // Returns true regardless of the manager state.
        return true;
    }

    /// <summary>
    /// fake the purchase
    /// </summary>
    /// <param name="productInfo">Identifier of the Product</param>
    /// <returns>true: Product could be purchased, false: Product could not be purchased</returns>
    override public bool PurchaseProduct(CPaymentProduct productInfo)
    {
        bool bReturn = base.PurchaseProduct(productInfo);
        if (bReturn)
        {
            // The success result arrives after the helper delay. This requires Init to have
            // created m_asyncHelper.
            m_asyncHelper.CallDelayed(() =>
            {
                OnPurchaseSuccessful(productInfo);
            }
            );
        }
        return bReturn;
    }

    /// <summary>
    /// Get Product list and then back to IAP Manager
    /// </summary>
    override public void RequestProducts()
    {
        // Request already initiated. It is possible to start more than one requests but this way consumes time 
        if (m_bActiveRequestProducts)
        {
            CDralaviaDebug.Log("requestproducts already initiated");
            return;
        }
        CDralaviaDebug.Log("Request Products");

        // With no identifiers, IsReadyEvent never fires and the state stays
        // LOADING_HISTORY_AND_PRODUCTS.
        if (ProductIdentifier == null)
        {
            CDralaviaDebug.LogError("No product identifier defined!");
            return;
        }

        List<CPaymentProduct> products = new List<CPaymentProduct>();

        foreach( var i in ProductIdentifier )
        {
            var p = MakeProduct(i);
            products.Add(p);
        }
        // The list is built now but delivered about two seconds later, which mimics a store round
        // trip.
        m_asyncHelper.CallDelayed(() =>
        {
            OnProductListReceived(products);
        }
        );
    }

    /// <summary>
    /// Product list is received. create Transactions list and start Product request callback event
    /// </summary>
    /// <param name="products">List of fake products</param>
    private void OnProductListReceived(List<CPaymentProduct> products)
    {
        CDralaviaDebug.Log("CPaymentDummyManager.OnProductListReceived");

        m_Products = new List<CPaymentProduct>();

        Dictionary<string, CPaymentProduct> dict = new Dictionary<string, CPaymentProduct>();

        foreach (var p in products)
        {
            m_Products.Add(p);

            // Dictionary.Add throws ArgumentException if an identifier is listed twice.
            dict.Add(p.Identifier, p);
        }
        // Every product gets a transaction, so in the editor all products look already purchased.
        InitTransactions(m_Products);            
        m_State = EState.READY;
        IsReadyEvent(string.Empty);
    }

    /// <summary>
    /// request of product list failed.
    /// </summary>
    /// <param name="msg">error message</param>
    private void OnProductListRequestFailed(string msg)
    {
        CDralaviaDebug.Log("CPaymentDummySManager.OnProductListRequestFailed");
        m_State = EState.NOT_SUPPORTED;
        IsReadyEvent(msg);
    }

    /// <summary>
    /// When purchase was successful create Transaction start Purchase Callback event
    /// </summary>
    /// <param name="_productInfo">purchased product</param>
    private void OnPurchaseSuccessful(CPaymentProduct _productInfo)
    {
        PurchaseFinishedEvent(EPurchaseResult.SUCCESSFUL, MakeTransaction(_productInfo), string.Empty);
    }

    /// <summary>
    /// Callback for fake Purchase failed
    /// </summary>
    /// <param name="msg"></param>
    private void OnPurchaseFailed(string msg)
    {
        PurchaseFinishedEvent(EPurchaseResult.FAILED, null, msg);
    }

    /// <summary>
    /// Callback for fake Purchase was cancelled
    /// </summary>
    /// <param name="msg"></param>
    private void OnPurchaseCancelled(string msg)
    {
        PurchaseFinishedEvent(EPurchaseResult.CANCELED, null, msg);
    }

    /// <summary>
    /// Fake restore of all purchases
    /// </summary>
    private void OnRestoreSuccessful()
    {
        // The restore event fires before the transactions are rebuilt, so handlers still see the
        // previous list.
        RestoreFinishedEvent(true, string.Empty);
        ReinitTransactions();
    }

    /// <summary>
    /// Callback for fake Restore of all purchases failed
    /// </summary>
    /// <param name="msg"></param>
    private void OnRestoreFailed(string msg)
    {
        RestoreFinishedEvent(false, msg);
    }

    /// <summary>
    /// Create fake product
    /// </summary>
    /// <param name="_identifier">identifier to craete fake product</param>
    /// <returns>fake product</returns>
    private CPaymentProduct MakeProduct(string _identifier)
    {
        CPaymentDummyProduct p = new CPaymentDummyProduct();
        p.Title = _identifier;
        p.Identifier = _identifier;
        p.Description = _identifier;
        // Every dummy product gets the same formatted price.
        p.FormattedPrice = "$13.37";
        return p;
    }

    /// <summary>
    /// Create fake transaction realted to product
    /// </summary>
    /// <param name="_productInfo">product to create a fake purchase</param>
    /// <returns></returns>
    private CPaymentTransaction MakeTransaction(CPaymentProduct _productInfo)
    {
        CPaymentDummyTransaction t = new CPaymentDummyTransaction();
        // The transaction id equals the product id, so repeated purchases of one product share an
        // identifier.
        t.Identifier = _productInfo.Identifier;
        t.ProductIdentifier = _productInfo.Identifier;
        t.Receipt = "receipt_" + _productInfo.Identifier;
        t.Product = _productInfo;
        return t;
    }

    // disable restore for fraud security / fake restore!
    override public void RestoreAllTransactions()
    {
    }

    /// <summary>
    /// init transactions from products all purchases are fake/empty
    /// </summary>
    public void ReinitTransactions()
    {
        InitTransactions(m_Products);
    }

    /// <summary>
    /// create all purchases to product list
    /// </summary>
    /// <param name="products">list of Productkeys</param>
    public void InitTransactions(List<CPaymentProduct> products)
    {            
        m_Transactions = new List<CPaymentTransaction>();
        foreach (var p in products)
        {
            CPaymentTransaction t = MakeTransaction(p);
            m_Transactions.Add(t);
        }
    }
}
