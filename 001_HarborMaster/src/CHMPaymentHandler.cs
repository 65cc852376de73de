/*
 * Manages in-app purchases of diamond packages. At construction it loads the product list from the
 * "android" package list in an XML file and restores any purchase saved in PlayerPrefs.
 * PurchaseReady links the store's products to that list and marks payment as initialized. A
 * successful store purchase is stored as a pending purchase (package id and receipt) before the
 * product is consumed. From then on, each Update resends that purchase to the server through
 * PaymentCommunication until an OK or REFUSED response clears it. Three flags, for initialization,
 * an open store request and an open server request, together decide IsPaymentReady and stop
 * overlapping requests.
 */
using System.Collections.Generic;
using UnityEngine;
using Dralavia;
using Dralavia.Xml;
using HarborMaster;
using Dralavia.Plugins;

//=============================================================================================
public class CHMPaymentHandler : CPaymentHandler
{
    //=========================================================================================
    private class CPendingPurchase
    {
        /// <summary>
        /// Both fields are written to JSON as "id" and "rcpt" by Serialize and read back from the
        /// same keys by Deserialize, so they can be stored as one PlayerPrefs string.
        /// </summary>
        public string packageId;
        public string shopReceipt;

        public CPendingPurchase()
        {
        }

        /// <summary>
        /// Builds a two-key JSON object from the package id and receipt.
        /// </summary>
        public string Serialize()
        {
            SimpleJSON.JSONNode lJson = new SimpleJSON.JSONClass();
            lJson["id"] = packageId;
            lJson["rcpt"] = shopReceipt;

            return lJson.ToString();
        }

        /// <summary>
        /// Reverses Serialize and overwrites both fields from the parsed keys.
        /// </summary>
        public void Deserialize(string _stringData)
        {
            var lJson = SimpleJSON.JSON.Parse(_stringData);

            packageId = lJson.GetProp("id").Value;
            shopReceipt = lJson.GetProp("rcpt").Value;
        }
    }

    //=========================================================================================
    public static string PLAYERPREFS_PURCHASE_DATA = "purchase";

    //=========================================================================================
    private CPendingPurchase m_pendingPurchase;

    /// <summary>
    /// Set only in PurchaseReady, after the store has returned its products.
    /// </summary>
    private bool m_bPaymentInitialized = false;
    /// <summary>
    /// True from PurchaseProduct until PurchaseFinished, whatever the result.
    /// </summary>
    private bool m_bRequestToAppStoreInProgress = false;
    /// <summary>
    /// True from the moment Update starts a server request until OnPaymentCommunicationResponse
    /// handles the reply, so only one request is in flight at a time.
    /// </summary>
    private bool m_bRequestToAlvarioInProgress = false;

    /// <summary>
    /// The waiting popup stays open across retries and is closed only by an OK or REFUSED response.
    /// </summary>
    private CWaitingInfoPopup m_paymentInProgressDialog = null;

    /// <summary>
    /// Local product data in the order read from XML; PurchaseProduct indexes into this list.
    /// </summary>
    public List<CPaymentProductLocalClient> products;

    //=========================================================================================
    public bool IsPaymentInitialized { get { return m_bPaymentInitialized; } }

    /// <summary>
    /// False while any store or server request is open, even after initialization.
    /// </summary>
    public bool IsPaymentReady
    {
        get { return m_bPaymentInitialized && !m_bRequestToAppStoreInProgress && !m_bRequestToAlvarioInProgress; }
    }

    //=========================================================================================
    protected CHMPaymentHandler()
    {
        // Products load first, so GetProductIdentifiers works later. The pending purchase is
        // restored last, so a purchase saved in an earlier session is resent by Update once
        // PurchaseReady has run.
        InitPaymentProducts();
        PaymentCommunication.Init();
        RestorePendingPurchase();
    }

    /// <summary>
    /// Creates the handler on first access, which runs the constructor's loading and restore steps,
    /// then returns the shared instance cast to this type.
    /// </summary>
    public static CHMPaymentHandler Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new CHMPaymentHandler();
            }
            return s_Instance as CHMPaymentHandler;
        }
    }

    /// <summary>
    /// Passes the identifiers of every loaded product, in list order, together with the Android
    /// license key.
    /// </summary>
    public void InitPayment()
    {
        base.InitPayment(GetProductIdentifiers(), CRGlobals.ANDROID_BASE64_LICENSE_KEY);
    }

    //=========================================================================================
    private void InitPaymentProducts()
    {
        // The file must load, and it must contain a "packagelist" element whose id attribute
        // matches; otherwise the product list stays empty.
        XmlElement lPackagesTable = CMiscUtils.LoadXmlFromFile("Assets/Resources/Data/payment_packages.xml");
        CDralaviaDebug.Assert(lPackagesTable != null, "payment_packages.xml could not be loaded!");

        string lDesiredXmlVersionAttribute = "android";

        products = new List<CPaymentProductLocalClient>();

        foreach (XmlNode lPackageTableNode in lPackagesTable.ChildNodes)
        {
            // Skips text and comment nodes and any element that is not a package list.
            if (lPackageTableNode.NodeType != XmlNodeType.Element || lPackageTableNode.Name != "packagelist")
                continue;

            if (lPackageTableNode.Attributes["id"].Text != lDesiredXmlVersionAttribute)
               continue;

                // Each child must have id, rc, discount and locaId attributes. The last three must
                // parse as integers, and rc becomes the diamond count.
                foreach (XmlNode lPackageNode in lPackageTableNode.ChildNodes)
                {
                    string lPackageIdentifier = lPackageNode.Attributes["id"].Text;
                    string lPackageRC = lPackageNode.Attributes["rc"].Text;
                    string lPackageDiscount = lPackageNode.Attributes["discount"].Text;
                    string lPackageLocaId = lPackageNode.Attributes["locaId"].Text;

                    CPaymentProductLocalClient lPackage = new CPaymentProductLocalClient();
                    lPackage.Identifier = lPackageIdentifier;
                    lPackage.Diamonds = int.Parse(lPackageRC);
                    lPackage.Discount = int.Parse(lPackageDiscount);
                    lPackage.LocaId = int.Parse(lPackageLocaId);

                    products.Add(lPackage);
                    CDralaviaDebug.Log("PaymentHandler: Added product: " + lPackage);
                }
            // Only the first package list with the "android" id is read; any later one is ignored.
            break;
        }

        CDralaviaDebug.Log("PaymentHandler: Num Products loaded: " + products.Count);
    }

    /// <summary>
    /// Keeps the same order as products, so an index into the result matches an index into
    /// products.
    /// </summary>
    public string[] GetProductIdentifiers()
    {
        string[] productIdentifiers = new string[products.Count];
        for(int i=0; i<products.Count; i++)
        {
            productIdentifiers[i]= products[i].Identifier;
        }
        return productIdentifiers;
    }

    //=========================================================================================
    override protected void PurchaseReady(List<CPaymentProduct> _products)
    {
        base.PurchaseReady(_products);

        for (int i = 0; i < products.Count; i++)
        {
            foreach (CPaymentProduct p in _products)
            {
                if (p.Identifier == products[i].Identifier)
                {
                    products[i].Product = p;
                    products[i].FormattedPrice = p.FormattedPrice;
                }
            }
            if (products[i].FormattedPrice == string.Empty)
            {
                CDralaviaDebug.LogError("api product not exists: " + products[i].Identifier);
            }
        }

        m_bPaymentInitialized = true;
    }

    /// <summary>
    /// Rejects a negative or out-of-range index and any product that has no linked store product,
    /// which is the case until PurchaseReady has matched it.
    /// </summary>
    public void PurchaseProduct(int _productIdx)
    {
        if(_productIdx < 0 || products == null || products.Count <= _productIdx || products[_productIdx].Product == null)
        {
            CDralaviaDebug.LogWarning("products or product idx invalid!");
            return;
        }
        if (CPaymentManager.Instance != null)
        {
            CDralaviaDebug.Log("Try to purchase product: " + products[_productIdx].Identifier);
            // The flag keeps IsPaymentReady false until PurchaseFinished reports back.
            m_bRequestToAppStoreInProgress = true;
            CPaymentManager.Instance.PurchaseProduct(products[_productIdx].Product);
        }
        else
        {
            CDralaviaDebug.LogWarning("Payment manager not initialized");
        }
    }

    //=========================================================================================
    public override void PurchaseFinished(CPaymentManager.EPurchaseResult result, CPaymentTransaction trans, string msg)
    {
        // Cleared first, so the handler is unblocked for every result, including failures.
        m_bRequestToAppStoreInProgress = false;

        if (result == CPaymentManager.EPurchaseResult.SUCCESSFUL && trans != null)
        {
            CDralaviaDebug.Log("PurchaseFinished: " + trans.Identifier + "; " + trans.ProductIdentifier);

            CLogicManager.Instance.RemoveLogic(typeof(CPaymentDialog));

            // The purchase is stored in PlayerPrefs before tracking and consumption, so the server
            // request can still be sent later if something after this point fails or the app
            // closes.
            CPendingPurchase lPendingPurchase = CreateAndStorePendingPurchase(trans);

            // generate tracking event
            double revenue;
            string currencySymbol;
            // Splits the store's formatted price into a numeric revenue and a currency symbol for
            // the tracking event.
            CMiscUtils.ParseCurrencyString(trans.Product.FormattedPrice, out revenue, out currencySymbol );

            CMobileAppTrackingPurchaseEvent e = new CMobileAppTrackingPurchaseEvent();
            e.packageId = lPendingPurchase.packageId;
            e.revenue = revenue;
            e.currencySymbol = currencySymbol;
            e.receipt = lPendingPurchase.shopReceipt;
            CMobileAppTrackingManager.Instance.TrackEvent(EMobileAppTrackingEvent.Payment, e);

            CMainGUI.Instance.PremiumPackagesBar.RemoveAllButtons(EPremiumPackagesBarButtonCategory.ICONIZED_NEWS, "first_purchase");
            // The store product is consumed at once; the diamonds are granted only through the
            // server request that Update sends for the stored purchase.
            CPaymentManager.Instance.ConsumeProduct(trans.ProductIdentifier);
        }
        else if (result == CPaymentManager.EPurchaseResult.CANCELED)
        {
            // user canceled -> no error dialog
            CDialogHelper.ShowInfoDialog(11200, 94);
        }
        else
        {
            // Covers every result that is neither a success with a transaction nor a cancellation,
            // including a success with a null transaction.
            CDialogHelper.ShowInfoDialog(11200, 95);
        }
    }

    //=========================================================================================
    public void Update()
    {
        if (m_bPaymentInitialized && m_pendingPurchase != null && !m_bRequestToAlvarioInProgress)
        {
            CDralaviaDebug.Log("(Re-)Sending payment request to alvario.");

            m_bRequestToAlvarioInProgress = true;

            // if already we have a dialog, the request is resend -> don't create a new dialog
            if (m_paymentInProgressDialog == null)
            {
                string lText = CDralaviaLocaManager.GetInstance().Get(98);
                var lPopupParams = new CWaitingInfoPopupParams("PaymentInProgress", lText);
                m_paymentInProgressDialog = CLogicManager.Instance.AddLogicExclusive<CWaitingInfoPopup>(lPopupParams);
            }

            // The request is sent after the timer manager has waited 4 updates. The response
            // handler subscribes immediately before sending and unsubscribes in the handler
            // itself.
            CTimerManager.Instance.AddWaitForUpdates("WaitForWaitingInfoPopup", 4, (timer) =>
            {
                PaymentCommunication.Instance.delegatePaymentResponse += OnPaymentCommunicationResponse;
                PaymentCommunication.Instance.PaymentRequest(m_pendingPurchase.packageId, m_pendingPurchase.shopReceipt);
            });
        }
    }

    /// <summary>
    /// Unsubscribes before anything else, so each request is handled once. OK and REFUSED both
    /// delete the stored purchase, so it is not sent again, and both close the popup. Any other
    /// response only clears the open-request flag and keeps the popup for the retry.
    /// </summary>
    private void OnPaymentCommunicationResponse(PaymentCommunication.EResponseType _response, string _message)
    {
        PaymentCommunication.Instance.delegatePaymentResponse -= OnPaymentCommunicationResponse;

        m_bRequestToAlvarioInProgress = false;

        switch (_response)
        {
            case PaymentCommunication.EResponseType.OK:
                {
                    CDralaviaDebug.Log("PaymentCommunication success!");
                    ClearPendingPurchase();

                    if (m_paymentInProgressDialog != null)
                    {
                        CLogicManager.Instance.RemoveLogic(m_paymentInProgressDialog);
                        m_paymentInProgressDialog = null;
                    }

                    CDialogHelper.ShowPaymentResultDialog(49, 97);
                    // Schedules the next keep-alive 3 seconds from now.
                    CGameServiceManager.Instance.SetSecondsUntilNextKeepAlive(3.0f);
                    break;
                }
            case PaymentCommunication.EResponseType.REFUSED:
                {
                    CDralaviaDebug.LogWarning("PaymentCommunication refused: " + _response + " message: " + _message);
                    ClearPendingPurchase();

                    if (m_paymentInProgressDialog != null)
                    {
                        CLogicManager.Instance.RemoveLogic(m_paymentInProgressDialog);
                        m_paymentInProgressDialog = null;
                    }
                    CDialogHelper.ShowInfoDialog(11200, 93);
                    break;
                }
            default:
                {
                    CDralaviaDebug.LogError("PaymentCommunication error: " + _response + " message: " + _message);
                    break;
                }
        }
    }

    /// <summary>
    /// A dummy transaction supplies its receipt directly. Any other transaction is cast to the
    /// Android type, and the cast throws if it is not one. The Android receipt is a JSON object
    /// with the keys json, developerPayload (an empty string when null) and signature.
    /// </summary>
    private CPendingPurchase CreateAndStorePendingPurchase(CPaymentTransaction _trans)
    {
        CPendingPurchase lPendingPurchase = new CPendingPurchase();

        if (_trans is CPaymentDummyTransaction)
        {
            lPendingPurchase.packageId = _trans.ProductIdentifier;
            lPendingPurchase.shopReceipt = (_trans as CPaymentDummyTransaction).Receipt;
        }
        else
        {
            lPendingPurchase.packageId = _trans.ProductIdentifier;

            // create android receipt in the "old" format, because json value cannot be easily extracted on the server
            CPaymentAndroidTransaction lAndroidTrans = (CPaymentAndroidTransaction)_trans;
            var jsonObj = new SimpleJSON.JSONClass();
            jsonObj["json"] = WWW.UnEscapeURL(lAndroidTrans.OriginalJson); // plugin escapes url after query call
            jsonObj["developerPayload"] = lAndroidTrans.DeveloperPayload != null ? lAndroidTrans.DeveloperPayload : string.Empty;
            jsonObj["signature"] = lAndroidTrans.Signature;
            lPendingPurchase.shopReceipt = jsonObj.ToString();
        }

        CreateAndStorePendingPurchase(lPendingPurchase);

        return lPendingPurchase;
    }

    //=========================================================================================
    private void CreateAndStorePendingPurchase(CPendingPurchase _data)
    {
        m_pendingPurchase = _data;
        string lData = _data.Serialize();

        PlayerPrefs.SetString(CHMPaymentHandler.PLAYERPREFS_PURCHASE_DATA, lData);
    }

    /// <summary>
    /// Runs once, from the constructor; with no saved key, m_pendingPurchase stays null.
    /// </summary>
    private void RestorePendingPurchase()
    {
        if (PlayerPrefs.HasKey(CHMPaymentHandler.PLAYERPREFS_PURCHASE_DATA))
        {
            string lData = PlayerPrefs.GetString(CHMPaymentHandler.PLAYERPREFS_PURCHASE_DATA);

            CPendingPurchase l = new CPendingPurchase();
            l.Deserialize(lData);
            m_pendingPurchase = l;
        }
    }

    /// <summary>
    /// Removes the purchase from memory and storage, so neither Update nor a later session resends
    /// it.
    /// </summary>
    private void ClearPendingPurchase()
    {
        m_pendingPurchase = null;
        PlayerPrefs.DeleteKey(CHMPaymentHandler.PLAYERPREFS_PURCHASE_DATA);
    }
}
