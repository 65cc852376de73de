using System.Collections.Generic;
using System;

// handles platform depended in app purchase functionality
public abstract class CPaymentManager : CDralaviaManagerBase
{
	/// <summary>
	/// This is looked up through the master manager on every access instead of being cached here.
	/// </summary>
	public static CPaymentManager Instance { get { return CDralaviaMasterManager.Instance.Get<CPaymentManager>(); } }

	// if purchases are not supported the state won't get beyond NOT_SUPPORTED
	public enum EState
	{
		NOT_INITIALIZED,		    // no init event was called
		WAIT_FOR_INIT_REPLY,        // init event got called; waiting on success/fail
		INITIALIZED,			    // init okay; no products
		LOADING_HISTORY_AND_PRODUCTS,
		READY,					    // init okay; with products
		NOT_SUPPORTED,			    // no maketplace -> no purchases allowed
	};

	// result of an in app purchase
	public enum EPurchaseResult
	{
		SUCCESSFUL,
		CANCELED,
		FAILED
	};

	// state of CPaymentManager
	protected EState m_State = EState.NOT_SUPPORTED;
	public EState GetState() { return m_State; }

	// known products
	protected List<CPaymentProduct> m_Products = null;
	public List<CPaymentProduct> GetProducts() { return m_Products; }

    // known product identifier
    protected static string[] m_ProductIdentifier = null;
    /// <summary>
    /// This is static, so every manager instance shares the same identifier array.
    /// </summary>
    public string[] GetProductIdentifier() { return m_ProductIdentifier; }



	// list of all transactions
	protected List<CPaymentTransaction> m_Transactions = null;
	public virtual List<CPaymentTransaction> GetTransactions()
	{
		return m_Transactions;
	}

	// currency code from app store as soon as its loaded
	protected string priceCurrencyCode;

    // only one purchase request can be active. used to blocking timer after request
    protected bool m_bActiveRequestProducts = false;
    protected bool m_bActiveRequestPurchase = false;
    public bool ActiveRequestPurchase { get { return m_bActiveRequestPurchase; } }
    /// <summary>
    /// -1 means no countdown is running; it is armed by SetActiveRequestPurchase.
    /// </summary>
    private float m_fActiveRequestPurchaseTimer = -1.0f;
    private float m_fActiveRequestPurchaseTimerDefaultValue = 10.0f;

    protected override void OnUpdateManager(float aTimeElapsed)
    {
        base.OnUpdateManager(aTimeElapsed);

        
        // check the purchase process for timeout
        if (ActiveRequestPurchase && m_fActiveRequestPurchaseTimer > 0f)
        {
            // This counts frame time: with the default of 10, the flag is cleared after about 10
            // seconds of updates with no reply.
            m_fActiveRequestPurchaseTimer -= CUtils.DeltaTime;

            if (m_fActiveRequestPurchaseTimer <= 0f)
            {
                ResetActiveRequestPurchase();
                CDralaviaDebug.LogWarning("manual reset of purchase request flag");
            }
        }
    }

    protected override void OnRemoveManager()
    {
        base.OnRemoveManager();

        // Subclasses unhook their store callbacks here when the manager is removed.
        RemoveCallbacks();

    }
    protected abstract void RemoveCallbacks();

    public virtual void Init()
    {
        // Without a backend, both events fire at once with this message, and the state stays at
        // its NOT_SUPPORTED default.
        InitFinishedEvent("No payment backend found");
        IsReadyEvent("No payment backend found");
    }

    public virtual bool CanPurchaseProduct()
    {
        // The base class never allows purchases; platform stores override this.
        return false;
    }

    public virtual bool GetCurrencyCode(out string _currencyCode)
    {
        // The out value is set before any return, so it is empty whenever false is returned.
        _currencyCode = string.Empty;

        if (m_State != EState.READY && priceCurrencyCode == null)
            return false;

        _currencyCode = priceCurrencyCode;
        return true;
    }

	// starts the purchase process
	public virtual bool PurchaseProduct(CPaymentProduct productInfo)
	{
		if (this.GetType() == typeof(CPaymentManager))
		{
			m_PurchaseFinishedEvent(EPurchaseResult.FAILED, null, "No payment backend found");
			return false;
		}

        if (ActiveRequestPurchase)
        {
            CDralaviaDebug.Log("purchaserequest already initiated");
            return false;
        }
        // The flag is set before a subclass starts its store request. An override that calls the
        // base should contact the store only when this returns true, so at most one purchase is in
        // flight.
        SetActiveRequestPurchase();  

        return true;
	}

    #region timer

    public virtual void ChangeActiveRequestPurchaseFallbackTimer(float _timer)
    {
        // This takes effect at the next SetActiveRequestPurchase and does not change a countdown
        // already running. A value of zero or less turns the fallback off.
        m_fActiveRequestPurchaseTimerDefaultValue = _timer;
    }

    protected virtual void SetActiveRequestPurchase()
    {
        m_bActiveRequestPurchase = true;
        if (m_fActiveRequestPurchaseTimerDefaultValue > 0.0f)
        {
            m_fActiveRequestPurchaseTimer = m_fActiveRequestPurchaseTimerDefaultValue;
            CDralaviaDebug.LogWarning("start timer to reset purchase request flag");
        }

    }

    public virtual void ResetActiveRequestPurchase()
    {
        m_bActiveRequestPurchase = false;
    }
    #endregion

    public virtual void ConsumeProduct(string sku)
    {
    }

    public virtual void CheckConsumableProducts(Action<bool> _callback)
    {
    }

    public virtual void CheckConsumableProducts(Action<bool> _callback, bool _refreshTransactions)
    {
    }

    // load history and wait for reply
    public virtual void RestoreAllTransactions()
	{
		CDralaviaDebug.Log("No payment backend found");
	}

	// APP store product request
	public virtual void RequestProducts()
	{
		CDralaviaDebug.Log("No payment backend found");
	}


#region register_handler

	/// <summary>
	/// Synchronized locks on this instance, so add and remove calls from other threads are
	/// serialized.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
	public void AddInitFinishedHandler(System.Action<string> handler)
	{
		// Removing before adding keeps a handler registered at most once, so calling Add twice
		// does not make it fire twice.
		m_InitFinishedEvent -= handler;
		m_InitFinishedEvent += handler;
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
	public void RemoveInitFinishedHandler(System.Action<string> handler)
	{
		m_InitFinishedEvent -= handler;
	}


	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
	public void AddIsReadyHandler(System.Action<string> handler)
	{
		m_IsReadyEvent -= handler;
		m_IsReadyEvent += handler;
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
	public void RemoveIsReadyHandler(System.Action<string> handler)
	{
		m_IsReadyEvent -= handler;
	}

	// add and remove the PurchaseFinished handler
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
	public void AddPurchaseFinishedHandler(System.Action<EPurchaseResult, CPaymentTransaction, string> handler)
	{
		m_PurchaseFinishedEvent -= handler;
		m_PurchaseFinishedEvent += handler;
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
	public void RemovePurchaseFinishedHandler(System.Action<EPurchaseResult, CPaymentTransaction, string> handler)
	{
		m_PurchaseFinishedEvent -= handler;
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
	public void AddRestoreFinishedHandler(System.Action<bool, string> handler)
	{
		m_RestoreFinishedEvent -= handler;
		m_RestoreFinishedEvent += handler;
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
	public void RemoveRestoreFinishedHandler(System.Action<bool, string> handler)
	{
		m_RestoreFinishedEvent -= handler;
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
	public void AddProductRevokedHandler(System.Action<string> handler)
	{
		m_ProductRevokedEvent -= handler;
		m_ProductRevokedEvent += handler;
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
	public void RemoveProductRevokedHandler(System.Action<string> handler)
	{
		m_ProductRevokedEvent -= handler;
	}
#endregion

#region event_calls
	// inform anyone that want's to listen that initialization is complete (Owner class calls this)
	private event System.Action<string> m_InitFinishedEvent;
	//inform anyone that want's to listen (!= Owner class)
	protected void InitFinishedEvent( string msg)
	{
		// The event is null while no handler is registered.
		if (m_InitFinishedEvent != null)
			m_InitFinishedEvent(msg);
	}

	// inform anyone that want's to listen that initialization is complete (Owner class calls this)
	private event System.Action<string> m_IsReadyEvent;
	//inform anyone that want's to listen (!= Owner class)
	protected void IsReadyEvent( string msg)
	{
		if (m_IsReadyEvent != null)
			m_IsReadyEvent(msg);
	}

	// inform anyone that want's to listen that a purchase has finished (Owner class calls this)
	private event System.Action<EPurchaseResult, CPaymentTransaction, string> m_PurchaseFinishedEvent;
	//inform anyone that want's to listen (!= Owner class)
	protected void PurchaseFinishedEvent(EPurchaseResult result, CPaymentTransaction transaction, string msg)
	{
        // The busy flag is cleared before listeners run, so a handler may start the next purchase
        // from inside this callback without PurchaseProduct rejecting it.
        ResetActiveRequestPurchase();
		if (m_PurchaseFinishedEvent != null)
			m_PurchaseFinishedEvent(result, transaction, msg);
	}

    // use only if BackendProject fails to call PurchaseFailed callback
    public void ManualPurchaseFailedEvent()
    {
        CDralaviaDebug.LogWarning("ManualPurchaseFailedEvent");
        PurchaseFinishedEvent(EPurchaseResult.FAILED, null, "ManualFailedEvent");
        // The state is forced to READY only after the listeners have run, so handlers still see
        // the earlier state.
        m_State = EState.READY;
    }

	// inform anyone that want's to listen that a history restore has finished (Owner class calls this)
	private event System.Action<bool, string> m_RestoreFinishedEvent;
	//inform anyone that want's to listen (!= Owner class)
	protected void RestoreFinishedEvent(bool _successful, string _msg)
	{
		if (m_RestoreFinishedEvent != null)
			m_RestoreFinishedEvent(_successful, _msg);
	}

	// inform anyone that want's to listen that aa purchase got revoked by user (chargeback; Owner class calls this)
	private event System.Action<string> m_ProductRevokedEvent;
	//inform anyone that want's to listen (!= Owner class)
	protected void ProductRevokedEvent(string sku)
	{
		if (m_ProductRevokedEvent != null)
			m_ProductRevokedEvent(sku);
	}
#endregion
}

// a single purchasable item
public class CPaymentProduct
{
	public string Identifier;
	public string Title;
	public string Description;
	public string FormattedPrice;
}

// custom transaction class because of platform depended differences
public abstract class CPaymentTransaction
{
	public string Identifier;
	public string ProductIdentifier;
	public CPaymentProduct Product;
}
