using System.Collections.Generic;
using HarborMaster;
using HarborMaster.KPI;
using SimpleJSON;
using System;

/// <summary>
/// CPremiumPackageManager is a simple class to manage the recieved data from the backend
/// for assembling Premium Packages within the game.
/// </summary>
public class CPremiumPackageManager : CSerializableManagerBase
{
    /// <summary>
    /// Singleton accessor
    /// </summary>
    public static CPremiumPackageManager Instance
    {
        get { return s_Instance; }
    }

    /// <summary>
    /// Set only in OnAddManager, so Instance stays null until this manager has been registered.
    /// </summary>
    private static CPremiumPackageManager s_Instance;

    /// <summary>
    /// Packages received from the Backend.
    /// </summary>
    private Dictionary<int, CPremiumPackageData> m_Packages = new Dictionary<int, CPremiumPackageData>();

    internal CDralaviaGenericDelegate<System.Action<CPremiumPackagesBarButtonData>> delegatePackagesBarButtonPressed;

    /// <summary>
    /// Notification dispatched whenever the list of premium packs is received.
    /// </summary>
    public CDralaviaGenericDelegate<System.Action> delegatePremiumPackagesAvailable;

    /// <summary>
    /// Hold the resolved quest ID for "PremiumPackagesActivationQuest".
    /// </summary>
    private int m_premiumPackageActivationQuestId = -1;

    //==================================================================================================================
    // Logic Overrides
    /// <summary>
    /// Post-register function.
    /// 
    /// Will set the instance singleton.
    /// </summary>
    protected override void OnAddManager()
    {
        base.OnAddManager();
        s_Instance = this;
    }

    /// <summary>
    /// Remove all data.
    /// </summary>
    public void Clear()
    {
        m_Packages.Clear();
    }

    /// <summary>
    /// Request all available packages from the Backend.
    /// </summary>
    public void RequestPackages()
    {
        // The handler is added on every call and never removed, so calling this twice makes each
        // response parse and notify twice.
        CBackendServicesManager.Instance.delegatePremiumPackageListResponse += this.OnPackageListResponse;
        // Loads package data from the Server
        CBackendServicesManager.Instance.RequestPremiumPackageList();
    }

    //==================================================================================================================
    // Owned Methods
    /// <summary>
    /// Shows all premium packages which the player can buy.
    /// </summary>
    public void ShowAvailablePackages()
    {
        // Only ITEM_PACKAGES buttons are rebuilt; INFOPAGE_LINKS buttons in the same bar are left
        // untouched.
        CMainGUI.Instance.PremiumPackagesBar.RemoveAllButtons(EPremiumPackagesBarButtonCategory.ITEM_PACKAGES);
        // Only ids that parsed successfully are in m_Packages, so the m_Packages lookups in
        // CanBuyPackage below always find their package.
        foreach (int packageId in m_Packages.Keys)
        {
            if (!CanBuyPackage(packageId))
            {
                CDralaviaDebug.Log("package not available: " + packageId);
                continue;
            }

            CPremiumPackagesBarButtonData buttonData = new CPremiumPackagesBarButtonData();
            buttonData.CategoryId = EPremiumPackagesBarButtonCategory.ITEM_PACKAGES;
            buttonData.UserData = packageId;
            buttonData.Callback = this.OnPackageButtonPressed;

            CMainGUI.Instance.PremiumPackagesBar.AddButton(buttonData);
        }
    }

    /// <summary>
    /// Checks whether the activation quest for premium packages is completed.
    /// Contains shortcut to resolve the id if not read out earlier.
    /// </summary>
	public bool IsPremiumPackagesActivated()
    {
        int questId = GetPremiumPackagesActivationQuestId();
        return CQuestManager.Instance.IsQuestCompleted(questId);
    }

    /// <summary>
    /// Contains shortcut to resolve the id if not read out earlier.
    /// </summary>
    public int GetPremiumPackagesActivationQuestId()
    {
        // -1 marks "not resolved yet"; once a lookup succeeds, the id is cached for later calls.
        if (m_premiumPackageActivationQuestId != -1)
            return m_premiumPackageActivationQuestId;
        string questIdName = CStaticDataManager.Instance.GetString("PremiumPackagesActivationQuest");
        CDralaviaDebug.Log("PremiumPackageActivationQuest: " + questIdName);
        try
        {
            m_premiumPackageActivationQuestId = CQuestManager.Instance.GetQuestId(questIdName);
            return m_premiumPackageActivationQuestId;
        }
        catch (GameConfigException)
        {
            // Rethrown with the configured name so the log shows which static-data value is wrong.
            // The cache stays at -1, so the next call tries again.
            throw new GameConfigException("Given PremiumPackageActivationQuest " + questIdName + " does not exist!");
        }
    }

    // when the user presses a package button in the list
    // we show the popup, then do the buying stuff there
    private void OnPackageButtonPressed(object _buttonData)
    {
        // Only one package dialog at a time; presses while one is open are ignored.
        if (CLogicManager.Instance.GetLogic<CPremiumPackageMenu>() == null)
        {
            // UserData holds the package id, boxed as an int in ShowAvailablePackages.
            int packId = (int) _buttonData;
            CPremiumPackageData pack = m_Packages[packId];
            
            CPremiumPackageMenuParams menuParam = new CPremiumPackageMenuParams(pack);
            CLogicManager.Instance.AddLogic<CPremiumPackageMenu>(menuParam);
        }
    }

    /// <summary>
    /// Determines whether a player can buy the given package
    /// </summary>
    public bool CanBuyPackage(int _packageId)
    {
        // Throws KeyNotFoundException for an id that was never received.
        CPremiumPackageData package = m_Packages[_packageId];

        // A MaxAmount of -1 means there is no limit, and the statistic is not read.
        if (package.MaxAmount == -1)
        {
            // unlimited
            return true;
        }

        string statKey = GetStatisticManagerIdForPackage(_packageId);
        int packAmount = CStatisticsManager.Instance.GetStatisticValueInt(statKey);

        // Example: MaxAmount 3 with a count of 3 gives false; a count of 2 still allows one more
        // purchase.
        if (packAmount >= package.MaxAmount)
        {
            // player already bought the maximum amount
            return false;
        }

        return true;
    }

    /// <summary>
    /// Grants the items and counts the purchase. Spending the currency is left to the caller, so
    /// check CanBuyPackage and consume resources first.
    /// </summary>
    public void RedeemPackage(int _packageId)
    {
        CDralaviaDebug.Log("Player redeeming premium package " + _packageId);
        CPremiumPackageData package = m_Packages[_packageId];

        // KPI
        CEntityKPI packageKPI = new CEntityKPI(EKPIType.PREMIUM_PACKAGE_BOUGHT, -1, _packageId);
        CKPIManager.Instance.AddKPI(packageKPI);


        foreach (CGarageEntity entity in package.Items)
        {
            // Each grant gets its own clone, so the package template in m_Packages is never handed
            // to the garage and stays reusable.
            CGarageEntity cloned = entity.Clone();
            CGarageEntityKPI addKPI = new CGarageEntityKPI(EKPIType.GARAGE_ENTRY_ADDED, EKPIReason.REASON_PREMIUM_PACKAGE_BOUGHT, _packageId);
            CGarageManager.Instance.AddEntity(cloned, addKPI);
        }
        CGarageManager.Instance.CheckForNewEntitiesAndNotify();

        // client side statistic to keep track of bought packages
        string statKey = GetStatisticManagerIdForPackage(_packageId);
        // This count is what CanBuyPackage compares against MaxAmount, so it must be added before
        // the bar is rebuilt.
        CStatisticsManager.Instance.AddStatisticValue(statKey, 1);

        // Rebuilding the bar here removes the button of a package that has just reached its limit.
        ShowAvailablePackages();
    }

    public void ClearPackagesPurchaseStatistics()
    {
        // Keys are collected first, so the statistics are not changed while they are being
        // enumerated.
        List<string> relatedStats = new List<string>();
        foreach (string key in CStatisticsManager.Instance.GetAllCurrentStatisticKeys())
        {
            // Prefix match: this resets every per-package counter built by
            // GetStatisticManagerIdForPackage.
            if (key.StartsWith(CStatisticsManager.KEY_PREMIUM_PACKAGE_PURCHASED))
            {
                relatedStats.Add(key);
            }
        }

        foreach (string key in relatedStats)
        {
            CStatisticsManager.Instance.SetStatisticValue(key, 0);
        }
    }

    //------------------------------------------------------------------------------------------------------------------
    private string GetStatisticManagerIdForPackage(int _packageId)
    {
        // Example: package 12 gives KEY_PREMIUM_PACKAGE_PURCHASED followed by "_12".
        return CStatisticsManager.KEY_PREMIUM_PACKAGE_PURCHASED + "_" + _packageId;
    }

    //==================================================================================================================
    // Callbacks
    /// <summary>
    /// Parse response and wrap it up in appropriate classes.
    /// </summary>
    void OnPackageListResponse(CAsyncResponse _response)
    {
        if (_response is CRequestPremiumPackageListResponse)
        {
            ParsePackageListFromJSON((_response as CRequestPremiumPackageListResponse).jsonData);
        }
        else
        {
            CDralaviaDebug.LogError("OnPackageListResponse failed: " + _response);
        }
    }

    //==================================================================================================================
    // Private Methods
    /// <summary>
    /// Helper method to parse retrieved JSON Output.
    /// </summary>
    private void ParsePackageListFromJSON(JSONNode _jsonData)
    {
        JSONArray packageList = _jsonData as JSONArray;
        if (packageList != null)
        {
            for (int i = 0; i < packageList.Count; ++i)
            {
                JSONNode childNode = packageList[i];
                try
                {
                    var _packageData = new CPremiumPackageData(childNode);
                    // Later entries with the same Id replace earlier ones; entries that fail to
                    // parse are logged and skipped without stopping the rest.
                    m_Packages[_packageData.Id] = _packageData;
                }
                catch (Exception e)
                {
                    CDralaviaDebug.LogError("Received PremiumPackage cannot be deserialized: " + e);
                }
            }
        }

        // Listeners are notified even when the payload was not an array, so they must cope with an
        // unchanged package list.
        if (delegatePremiumPackagesAvailable != null && delegatePremiumPackagesAvailable.Valid)
            delegatePremiumPackagesAvailable.Invoke();

    }

    //------------------------------------------------------------------------------------------------------------------
    internal void NotifyPackagesBarButtonPressed(CPremiumPackagesBarButtonData _buttonData)
    {
        if (delegatePackagesBarButtonPressed != null && delegatePackagesBarButtonPressed.Valid == true)
            delegatePackagesBarButtonPressed.Invoke(_buttonData);
    }
}
