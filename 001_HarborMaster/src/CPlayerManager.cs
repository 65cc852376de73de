using UnityEngine;
using System;
using System.Collections.Generic;
using HarborMaster;
using HarborMaster.KPI;

//------------------------------------------------------------------------------
// CPlayerManager
//------------------------------------------------------------------------------

/// <summary>
/// Manages most properties of the local player.
/// </summary>
public class CPlayerManager : CSerializableManagerBase {
	//
	// -- private variables -------------------------------------------------
	//

	/// <summary>
	/// The player object.
	/// </summary>
	private CPlayer m_Player = new CPlayer();

	/// <summary>
	/// Do not access directly!
	/// </summary>
	private static CPlayerManager s_Instance;

    private bool m_bDirty;

	private int m_VCMax;

	//
	// -- public variables --------------------------------------------------
	//
	public CDralaviaGenericDelegate<Action<CRTypes.EResourceType, int, int>> delegatePlayerDataChanged;

	/// <summary>
	/// True when the current harbor values are considered dirty and need recalculation next update.
	/// </summary>
	public bool m_HarborValuesDirty = true;
	
	public CDralaviaGenericDelegate<Action<Dictionary<CRTypes.EHarborValue, float>>> delegateHarborValuesChanged;
	public CDralaviaGenericDelegate<Action> delegateLevelUp;
	public CDralaviaGenericDelegate<Action<CRTypes.EResourceGenerationCause, CRTypes.EResourceType, int>> OnResourceGenerated;

	/// <summary>
	/// Gets the only instance of this singleton. Do not call any manager methods in the constructors!
	/// </summary>
	public static CPlayerManager Instance
	{
		get
		{
			return s_Instance;
		}
	}

	public void NotifyResourceGenerated( CRTypes.EResourceGenerationCause cause, CRTypes.EResourceType type, int amount ) {
		if( CDralaviaGenericDelegate<Action<CRTypes.EResourceGenerationCause, CRTypes.EResourceType, int>>.IsValid( OnResourceGenerated ) ) {
			OnResourceGenerated.Invoke( cause, type, amount );
		}
	}
	public void NotifyResourceGenerated( CRTypes.EResourceGenerationCause cause, List<CResourceItemData> _resources ) {
		foreach( CResourceItemData data in _resources ) {
			if( data.type != CRTypes.EResourceType.COLLECTABLE ) {
				NotifyResourceGenerated( cause, data.type, data.amount );
			}
		}
	}
	
	private void NotifyPlayerDataChanged( CRTypes.EResourceType _resource, int _oldValue, int _newValue ) {
		if( delegatePlayerDataChanged != null && delegatePlayerDataChanged.Valid ) {
			delegatePlayerDataChanged.Invoke( _resource, _oldValue, _newValue );
		}
	}
	
	public void Clear() {
		m_Player.Clear();
	}
	
	protected override void OnAddManager() {
		base.OnAddManager();
		// The instance is published before m_Player.Init, so anything Init reaches can already use
		// Instance.
		s_Instance = this;

		// disable updates - we'll enable them later
		UpdatingEnabled = false;

		// register for delegates
		m_Player.delegateLevelUp += OnLevelUp;
		m_Player.delegateFriendshipLevelUp += OnFriendshipLevelUp;

		// cache balancing data
		m_VCMax = CStaticDataManager.Instance.GetValue<int>("MaxVC");

		m_Player.Init();
	}
	
	/// <summary>
	/// Called by CManager when a manager has been removed from the manager list.
	/// </summary>
	protected override void OnRemoveManager() {
		base.OnRemoveManager();

		// unregister delegates
		m_Player.delegateLevelUp -= OnLevelUp;
		m_Player.delegateFriendshipLevelUp -= OnFriendshipLevelUp;

		// set pointer to null
		s_Instance = null;
	}

	public void CalculateOfflineProgress(CSignInData _data) {
	}

	/// <summary>
	/// Applies a signed delta to VC, RC, XP or FP through the clamping setters, so the KPI and HUD
	/// get the change actually applied, not the request. For example, with VC at 990, VCMax 1000
	/// and aValue +50, the difference reported is 10. A zero delta returns before any KPI is
	/// logged; other resource types throw.
	/// </summary>
	public void AdjustResourceAmount( CRTypes.EResourceType aType, int aValue, bool _bAutoUpdateHUD, CResourceKPI _kpi ) {
		if( aValue == 0 ) {
			return;
		}
		int oldResourceValue = GetResourceAmount( aType );
		switch (aType)
		{
		case CRTypes.EResourceType.VC:
			VC += aValue;
			break;

		case CRTypes.EResourceType.RC:
			RC += aValue;
			break;
			
		case CRTypes.EResourceType.XP:
			XP += aValue;
			break;
			
		case CRTypes.EResourceType.FP:
			FP += aValue;
			break;

		default:
			throw new NotImplementedException( "Called AdjustAmount() for unsupported resource type: " + aType );
		}
		
		int newResourceValue = GetResourceAmount( aType );
		// The difference can be smaller than aValue, or zero, once a setter has clamped the value,
		// which is why the HUD update below skips a zero difference.
		int diff = ( newResourceValue - oldResourceValue );

        // The same KPI object is filled in and added each time this runs, so callers that pass one
        // KPI for several items reuse and overwrite it.
        if (_kpi != null) {
			_kpi.resourceType = aType;
			_kpi.oldvalue = oldResourceValue;
			_kpi.difference = diff;
			
			CKPIManager.Instance.AddKPI(_kpi);
        }

		if( _bAutoUpdateHUD && CMainGUI.Instance != null && diff != 0 ) {
			CMainGUI.Instance.AdjustResourceAmount( aType, diff );
		}
	}

	public void AdjustResourceAmount( CResourceTable table, bool updateHUD, CResourceKPI _kpi ) {
		List<CResourceItemData> items = table.GenerateResourceItems();
		AdjustResourceAmount( items, updateHUD, _kpi );
	}
	
	public void AdjustResourceAmount( List<CResourceItemData> _items, bool updateHUD, CResourceKPI _kpi ) {
		for( int i = 0; i < _items.Count; i++ ) {
			CResourceItemData tmp = _items[i];
			AdjustResourceAmount( _items[i], updateHUD, _kpi );
		}
	}
	
	/// <summary>
	/// Resources that need a subtype are sent to their own inventory: a positive amount adds items
	/// and a negative amount removes the absolute value. A zero amount does nothing, and subtyped
	/// kinds not listed here throw.
	/// </summary>
	public void AdjustResourceAmount( CResourceItemData item, bool updateHUD, CResourceKPI _kpi ) {
		if (CRTypes.SResourceInfo.RequiresSubType( item.type )) {
			if (item.type == CRTypes.EResourceType.COLLECTABLE) {
				if (item.amount > 0) {
					CInventoryManager.Instance.Inventory.AddItem(item.subResourceType, item.amount, _kpi);
				}
				else if (item.amount < 0) {
					CInventoryManager.Instance.Inventory.RemoveItem(item.subResourceType, -item.amount, _kpi);
				}
			}
			else if (item.type == CRTypes.EResourceType.EXHIBITION_ITEM) {
				if (item.amount > 0) {
					HorseFarm.Exhibitions.CExhibitionInventoryManager.Instance.AddItemAmount(item.subResourceType, item.amount, _kpi);
				}
				else if (item.amount < 0) {
					HorseFarm.Exhibitions.CExhibitionInventoryManager.Instance.ConsumeItemAmount(item.subResourceType, -item.amount, _kpi);
				}
			}
			else if (item.type == CRTypes.EResourceType.BUILDING_PART) {
				if (item.amount > 0) {
					CInventoryManager.Instance.Inventory.AddItem(item.subResourceType, item.amount, _kpi);
				}
				else if (item.amount < 0) {
					CInventoryManager.Instance.Inventory.RemoveItem(item.subResourceType, -item.amount, _kpi);
				}
			}
			else {
				throw new NotImplementedException("AjustResourceAmount() for " + item.type + " not implemented!");
			}
		}
		else {
			AdjustResourceAmount ( item.type, item.amount, updateHUD, _kpi );
		}
	}
	
	/// <summary>
	/// Gets the amount of a particular resource the player is currently in posession of.
	/// </summary>
	/// <returns>The resource amount.</returns>
	/// <param name="aType">The type to retrieve.</param>
	public int GetResourceAmount(CRTypes.EResourceType aType)
	{
		switch (aType)
		{
		case CRTypes.EResourceType.VC:
			return VC;

		case CRTypes.EResourceType.RC:
			return RC;
			
		case CRTypes.EResourceType.XP:
			return XP;
			
		case CRTypes.EResourceType.FP:
			return FP;
			
		default:
			// Unsupported types return -1, so CheckResources and CheckResource treat any positive
			// requirement for them as lacking.
			return -1;
		}
	}
	
	/// <summary>
	/// Returns one row for each requirement that is not met, with the shortfall as its amount. For
	/// example, a need of 100 VC while holding 60 gives a VC row of 40. An empty result means every
	/// requirement is met.
	/// </summary>
	public CResourceTable CheckResources(CResourceTable _resourceTable)
	{
		CResourceTable lackedResources = new CResourceTable();
		for (int i = 0; i < _resourceTable.GetNumRows(); i++)
		{
			CResourceTable.CTableRow requirements = _resourceTable.GetRow(i);
			int has = GetResourceAmount(requirements.type);
			int lacking = requirements.amount - has;

			if (lacking > 0)
			{
				lackedResources.AddRow( new CResourceTable.CTableRow(requirements.type, lacking ) );
			}
		}
		
		return lackedResources;
	}
	
	public bool CheckResource(CResourceTable.CTableRow _row) {
        if( _row == null ) {
            return false;
        }
        int resAmount = GetResourceAmount( _row.type );
        int lacking = _row.amount - resAmount;
        if( lacking > 0 ) {
            return false;
        }
        return true;
    }

    public void ConsumeResources( CResourceTable _resourceTable, CResourceKPI _kpi ) {
		for( int i = 0; i < _resourceTable.GetNumRows(); i++ ) {
			CResourceTable.CTableRow consumedResource = _resourceTable.GetRow( i );
			// Only the lower bound of each row's amount range is spent, so a ranged cost always
			// charges its minimum.
			AdjustResourceAmount( consumedResource.type, -consumedResource.amountRange.min, true, _kpi );
		}

        // center related resources can raise here only right now
        if (null != _resourceTable.GetRowByType( CRTypes.EResourceType.RC )) {
            CAudioManager.Instance.Play("sfx_farm_money_spend_diamond", PlayType.OneTime);
        }
        else if (null != _resourceTable.GetRowByType( CRTypes.EResourceType.VC )) {
            CAudioManager.Instance.Play("sfx_farm_money_spend", PlayType.OneTime);
        }
	}
	
	public void GainResources( CResourceTable _resourceTable, CResourceKPI _kpi ) {
		for( int i = 0; i < _resourceTable.GetNumRows(); i++ ) {
			CResourceTable.CTableRow addedResource = _resourceTable.GetRow( i );
			// Gains also use the minimum of each range, unlike
			// AdjustResourceAmount(CResourceTable), which generates items from the table.
			AdjustResourceAmount( addedResource.type, addedResource.amountRange.min, true, _kpi );
		}
	}

    public int GetHarborValueInt(CRTypes.EHarborValue _harborValue) {
        return (int) GetHarborValueFloat(_harborValue);
    }

    /// <summary>
    /// Recalculates lazily through the full RecalcHarborValues if the values are dirty, which
    /// reports the changes and clears the flag.
    /// </summary>
    public float GetHarborValueFloat(CRTypes.EHarborValue _harborValue) {
        if (m_HarborValuesDirty) {
		    RecalcHarborValues();
	    }
	    return m_Player.GetHarborValueFloat( _harborValue );
    }
	

	
	//
	// -- properties --------------------------------------------------------
	//

	/// <summary>
	/// Setter will clamp the amount between 0 and VCMax.
	/// </summary>
	/// <value>The VC.</value>
	public int VC {
        get {
            return m_Player.VC;
        }
        
        set {
		    int oldVCvalue = m_Player.VC;
		    m_Player.VC = value;
		    // Keeps VC between 0 and VCMax. When the requested value is higher than the stored
		    // result, the limit message is shown.
		    m_Player.VC = Mathf.Clamp( m_Player.VC, 0, VCMax );
		    if( m_Player.VC < value ) {
		        // limit reached!
                CMessageHUD.Instance.DisplayMessage("M�nzen Limit erreicht! (Dummy)", MessageHUDStyle.MessageBox, MessageHUDType.INSTANT);
		    }
		    // Listeners are notified, and a sync is marked as needed, only when the stored value
		    // really changed, so a clamp that leaves the value unchanged stays silent.
		    if( m_Player.VC != oldVCvalue ) {
				NotifyPlayerDataChanged( CRTypes.EResourceType.VC, oldVCvalue, m_Player.VC );
				
				// set dirty flag
				m_bDirty = true;
			}
	    }
    }
    
	/// <summary>
	/// Setter will clamp the amount between 0 and MaxInt.
	/// </summary>
	/// <value>The RC.</value>
    public int RC {
        get {
            return m_Player.RC;
        }

        set {
		    int oldRCvalue = m_Player.RC;
		    m_Player.RC = value;
		    // RC, XP and FP have only a lower bound of 0; nothing here caps them from above.
		    if( m_Player.RC < 0 ) {
			    m_Player.RC = 0;
		    }
		    if( m_Player.RC != oldRCvalue ) {
				NotifyPlayerDataChanged( CRTypes.EResourceType.RC, oldRCvalue, m_Player.RC );
				
				// set dirty flag
				m_bDirty = true;
			}
        }
    }
    
	/// <summary>
	/// Setter will clamp the amount between 0 and MaxInt.
	/// </summary>
	/// <value>The XP.</value>
    public int XP {
        get {
            return m_Player.XP;
        }
        
        set {
	        int oldXPvalue = m_Player.XP;
	        m_Player.XP = value;
	        if( m_Player.XP < 0 ) {
		        m_Player.XP = 0;
	        }
	        if( m_Player.XP != oldXPvalue ) {
				NotifyPlayerDataChanged( CRTypes.EResourceType.XP, oldXPvalue, m_Player.XP );

				// set dirty flag
				m_bDirty = true;
			}
        }
    }

	/// <summary>
	/// Setter will clamp the amount between 0 and MaxInt.
	/// </summary>
	/// <value>The FP.</value>
    public int FP {
        get {
            return m_Player.FP;
        }
        
        set {
	        int oldFPvalue = m_Player.FP;
	        m_Player.FP = value;
	        if( m_Player.FP < 0 ) {
		        m_Player.FP = 0;
	        }
	        if( m_Player.FP != oldFPvalue ) {
				NotifyPlayerDataChanged( CRTypes.EResourceType.FP, oldFPvalue, m_Player.FP );

				// set dirty flag
				m_bDirty = true;
			}
        }
    }

    public int Level {
		get {
			return m_Player.Level;
		}
    }

    public int FriendshipLevel {
		get {
			return m_Player.FriendshipLevel;
		}
    }

    public int GridLevel
    {
		get {
			return 1;
		}
    }
	
	public int CamBoundingLevel
	{
		get{
			return GridLevel;
		}
	}

	/// <summary>
	/// Gets the total amount of XP the player still needs to gain for his next level.
	/// </summary>
	public int GetXPLackingToNextLevel() {
		// The XP still missing within the current level. For example, if 500 is needed and 320 has
		// been gained, this returns 180.
		return m_Player.m_PlayerXPLevel.XpNeededThisLevel - m_Player.m_PlayerXPLevel.XpThisLevel;
	}

	/// <summary>
	/// Gets the total amount of XP that is needed until the player's next level is reached.
	/// </summary>
	public int GetXPToNextLevel() {
		return m_Player.m_PlayerXPLevel.XpNeededThisLevel;
	}

	/// <summary>
	/// Gets how much of his current level the player has achieved.
	/// </summary>
	public float GetXPPercentLevelDone() {
		return m_Player.m_PlayerXPLevel.PercentLevelDone;
	}

	/// <summary>
	/// Gets the total amount of FP that is needed until the player's next friendship level is reached.
	/// </summary>
	public int GetFPToNextLevel() {
		return m_Player.m_PlayerFPLevel.XpNeededThisLevel;
	}
	
	/// <summary>
	/// Gets how much of his current level the player has achieved.
	/// </summary>
	public float GetFPPercentLevelDone() {
		return m_Player.m_PlayerFPLevel.PercentLevelDone;
	}
	
	public int VCMax {
		get {
			return m_VCMax;
		}
	}
	
	public void SetHarborValuesDirty() {
		// While a foreign game is loaded, the local harbor values, prestige ratio and wish list
		// are left alone.
		if( !CEntityManager.Instance.isForeignGameLoaded ) {
			m_HarborValuesDirty = true;
			
			// guest generation - prestigeratio also related to harbor values
			CStaticDataManager.Instance.GetGuestGenerationTable().SetPrestigeRatioDirty();

			// generator wish list generation
			CCharacterWishManager.Instance.GenerateBuildingLevelList();
		}
	}
	
	/// <summary>
	/// Takes a snapshot of every harbor value except NONE, recalculates, and reports only the
	/// increases that go above a small float epsilon. Decreases never appear in the dictionary, and
	/// the delegate still receives an empty dictionary when nothing rose.
	/// </summary>
	public void RecalcHarborValues() {
		if( CEntityManager.Instance.isForeignGameLoaded ) {
			m_HarborValuesDirty = false;
			return;
		}
		
		Dictionary<CRTypes.EHarborValue, float> oldValues = new Dictionary<CRTypes.EHarborValue, float>();
		foreach( CRTypes.EHarborValue hvType in Enum.GetValues( typeof( CRTypes.EHarborValue ) ) ) {
			if( hvType == CRTypes.EHarborValue.NONE ) continue;
			oldValues[ hvType ] = m_Player.GetHarborValueFloat( hvType );
		}
		
		m_Player.RecalcHarborValues();

		Dictionary<CRTypes.EHarborValue, float> changes = new Dictionary<CRTypes.EHarborValue, float>();
		foreach( CRTypes.EHarborValue hvType in Enum.GetValues( typeof( CRTypes.EHarborValue ) ) ) {
			if( hvType == CRTypes.EHarborValue.NONE ) continue;
			float change = m_Player.GetHarborValueFloat( hvType ) - oldValues[ hvType ];
			// The epsilon filters out float noise from the recalculation so that unchanged values
			// are not reported.
			if( change > 0.00000001f ) {
				changes[ hvType ] = change;
			}
		}
		
		if( delegateHarborValuesChanged != null && delegateHarborValuesChanged.Valid ) {
			delegateHarborValuesChanged.Invoke( changes );
		}
		m_HarborValuesDirty = false;
	}
	
	protected override void OnUpdateManager(float aTimeElapsed)
	{
        base.OnUpdateManager(aTimeElapsed);

        if (!UpdatingEnabled)
            return;
	    
	    // Recalculate harbor values (if needed)
		if (m_HarborValuesDirty) {
			RecalcHarborValues();
			m_HarborValuesDirty = false;
		}
		
		// Player data changes are batched and sent to the server at most once per update, after
		// any number of setter calls.
		if( m_bDirty ) {
			CSerializedPlayer playerData = m_Player.Serialize();
			CGameServiceManager.Instance.SyncData( ESerializedEntityCategory.PLAYER, playerData );
			m_bDirty = false;
		}
    }
	//
	// -- private Methods ---------------------------------------------------
	//
	/// <summary>
	/// Callback when the player levels up.
	/// </summary>
	private void OnLevelUp() {
		// The harbor values are marked dirty before the reward is granted, so the next update
		// recalculates them for the new level.
		SetHarborValuesDirty();

        if (null != CHomeTownManager.Instance) {
			CHomeTownManager.Instance.SetExpansionZonesDirty();
        }

        CKPI kpi = new CLevelupKPI(m_Player.Level);
        CKPIManager.Instance.AddKPI(kpi);

        // notify shop data cache
        List<CUnlockedFeatureInfo> newFeatures = CShopDataCache.GetInstance().CacheNewUnlocksForPlayerLevel(m_Player.Level);

        // add level reward to inventory
		CResourceTable reward = CStaticDataManager.Instance.GetXPLevelTable().GetGlobalValueSet(m_Player.Level).GetValue<CResourceTable>("reward");
		// The reward goes through the table overload, so subtyped items land in their own
		// inventories and the HUD is updated.
		CPlayerManager.Instance.AdjustResourceAmount( reward, true, new CResourceKPI(EKPIReason.REASON_LEVELUP) );

		if( null != CMainGUI.Instance ) {
            // GUI Message
            CLevelupDialogParams lvlParams = new CLevelupDialogParams(m_Player.Level);
            lvlParams.newFeatures = newFeatures;
            lvlParams.rewardTable = reward;

			CLogicQueueManager.Instance.QueueLogic<CLevelupDialog>(lvlParams);
			CMainGUI.Instance.OnLevelUp(m_Player.Level);
		}
		
		CCharacterWishManager.Instance.OnLevelUp();
		
		if( delegateLevelUp != null && delegateLevelUp.Valid ) {
			delegateLevelUp.Invoke();
		}
		
		// analytics
		if( Dralavia.Plugins.CMobileAppTrackingManager.Instance != null ) {
			Dralavia.Plugins.CMobileAppTrackingManager.Instance.TrackEvent(
				Dralavia.Plugins.EMobileAppTrackingEvent.LevelUp,
				m_Player.Level
			);
		}
	}
	
	/// <summary>
	/// Callback when the player levels up in friendship.
	/// </summary>
	private void OnFriendshipLevelUp() {
        CKPI kpi = new CFriendshipLevelupKPI(m_Player.FriendshipLevel);
        CKPIManager.Instance.AddKPI(kpi);

        // notify shop data cache
        List<CUnlockedFeatureInfo> newFeatures = CShopDataCache.GetInstance().CacheNewUnlocksForFriendLevel(m_Player.FriendshipLevel);

        CResourceTable reward = CStaticDataManager.Instance.GetFPLevelTable().GetGlobalValueSet(m_Player.FriendshipLevel).GetValue<CResourceTable>("reward");
		CPlayerManager.Instance.AdjustResourceAmount( reward, true, new CResourceKPI(EKPIReason.REASON_FP_LEVELUP) );

		if( null != CMainGUI.Instance ) {
			CMainGUI.Instance.OnFriendshipLevelUp(m_Player.FriendshipLevel);

            CLevelupDialogParams lvlParams = new CLevelupDialogParams(m_Player.FriendshipLevel);
            lvlParams.rewardTable = reward;
            lvlParams.newFeatures = newFeatures;

			CLogicQueueManager.Instance.QueueLogic<CFPLevelupDialog>(lvlParams );
		}
	}

	//
	// -- Methods -----------------------------------------------------------
	//

    public override CSerializedEntityListContainer Serialize() {
        CSerializedEntityListContainer data = new CSerializedEntityListContainer();
        data.AddEntity(ESerializedEntityCategory.PLAYER, m_Player.Serialize());
        return data;
    }

    /// <summary>
    /// Only the first PLAYER entry is read. A missing or empty list leaves the current player data
    /// unchanged.
    /// </summary>
    public override void OnDeSerialize(CSerializedEntityListContainer _container) {
        CSerializedEntityList list = _container.GetEntityListOrNull(ESerializedEntityCategory.PLAYER);
        if (null != list && list.Count > 0) {
            m_Player.DeSerialize((CSerializedPlayer)list[0]);
        }
    }
}
