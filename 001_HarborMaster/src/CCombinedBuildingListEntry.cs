/*
 * Fills a pooled list-entry widget with one building for the build shop, or one building part for
 * the upgrade shop, and resets the widget when it leaves or returns to the pool. OnInitGuiElements
 * looks up all child elements once; NotifyPoolGet hides and clears them before the base class gets
 * the parameter; Configure reads a CCombinedBuildingListEntryParam and, unless it is flagged as
 * precache, ConfigureBase shows the sprite, name, new-marker, prestige, capacity, limit, cost,
 * garage storage and level or friendship block. The static sprite helpers resolve part images by
 * splitting the part name, and the param class records whether the entry is a building or a part.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

// Element displaying a Building (during build Screen) or a BuildingPart (during upgrade screen)
public class CCombinedBuildingListEntry : CCombinedBaseListEntry
{
    // Transient data (current parameter set of the Entry)
    private CCombinedBuildingListEntryParam m_Param = null;

    // GUI: Main Building
    private Image m_ImageBuilding = null;

    // GUI: Parts visualisation
    private Image m_ImageBase = null;
    private Image m_ImageColor = null;

    // GUI: Buttons
    private Button m_BtnBuilding = null;

    private Text m_txtBldName = null;
    private Image m_newIcon = null;
    private GameObject m_BasePrestige;
    private Text m_TxtPrestige = null;
    private Image m_ImgUpgPrestige = null;
    private Image m_ImgBldPrestige = null;
    private GameObject m_BaseCapacity;
    private Text m_TxtCapacity = null;
    /// <summary>
    /// Local position of the capacity block as laid out in the prefab, read once so HideAllElements
    /// can put the block back after ConfigureBase has moved it into the prestige slot.
    /// </summary>
    private Vector3 m_CapacityLocalPos = Vector3.zero;
    private GameObject m_BaseLimit;
    private Text m_TxtLimit = null;
    private GameObject m_Storage;
    private Text m_TxtStorage = null;

    // Resource list
    private CCMonoBehaviour.CGuiResourceList m_ResList = null;

    private GameObject m_Glossy = null;
    private GameObject m_Shine = null;

    private GameObject m_BaseBlock;
    private GameObject m_BaseData;
    private Text m_TxtBlock = null;
    private Image m_LevelIcon = null;
    private Image m_FriendLevelIcon = null;
    private Image m_DragImg = null;

    private GameObject m_Selected = null;

    // Fields for combinig User Interface Elements
    private static string m_BldPrefix = "building_";
    /// <summary>
    /// The prefix plus a description or garage id becomes the main button's object name, e.g.
    /// "building_" and id 12 give "building_12", so screens can tell entries apart by button name.
    /// </summary>
    private static string m_UpgPrefix = "btnpart_";

    /// <summary>
    /// Tell the right element ids to use for building shop or part upgrade shop.
    /// </summary>
    public static string GetPrefix(bool _partMode)
    {
        if( _partMode )
            return m_UpgPrefix;
        return m_BldPrefix;
    }

    public Button MainButton
    {
        get
        {
            return m_BtnBuilding;
        }
    }

    public int DescriptionId
    {
        get
        {
            // Throws if the entry has not been configured, because m_Param is null after
            // HideAllElements.
            return m_Param.Description.m_Id;
        }
    }

    /// <summary>
    /// Every lookup here expects the named child to exist, because results are used without null
    /// checks in HideAllElements and ConfigureBase. The cost list is initialised here once, so
    /// later code only clears it and adds icons to it.
    /// </summary>
    protected override void OnInitGuiElements()
    {
        // Call base
        base.OnInitGuiElements();

        // Prepare access to gui-components
        m_ImageBuilding = FindElement<Image>( "img_building" );
        m_ImageBase = FindElement<Image>( "img_base" );
        m_ImageColor = FindElement<Image>( "img_color" );
        m_BtnBuilding = FindElement<Button>( "btn_building" );
        m_txtBldName = FindElement<Text>("txt_BLDNAME");
        m_newIcon = FindElement<Image>("Icon_NEW");
        m_BasePrestige = FindTransform("Prestige").gameObject;
        m_TxtPrestige = CUnityUtils.FindScript<Text>(m_BasePrestige, "Text");
        m_ImgUpgPrestige = FindElement<Image>( "PrestigeImgUpgShop" );
        m_ImgBldPrestige = FindElement<Image>( "PrestigeImgBldShop" );
        m_BaseCapacity = FindTransform("Capacity").gameObject;
        m_CapacityLocalPos = m_BaseCapacity.transform.localPosition;
        m_TxtCapacity = CUnityUtils.FindScript<Text>(m_BaseCapacity, "Text");
        m_BaseLimit = FindTransform("Limit").gameObject;
        m_TxtLimit = CUnityUtils.FindScript<Text>(m_BaseLimit, "Text");
        m_Storage = FindTransform("Storage").gameObject;
        m_TxtStorage = CUnityUtils.FindScript<Text>(m_Storage, "Text");
        m_ResList = FindElement<CCMonoBehaviour.CGuiResourceList>( "CostList" );
        m_ResList.Init();
        m_Glossy = FindTransform("Glossy_Glitter" ).gameObject;
        m_Shine = FindTransform("shine" ).gameObject;
        m_BaseBlock = FindTransform("Block").gameObject;
        m_BaseData = FindTransform("Data").gameObject;
        m_TxtBlock = CUnityUtils.FindScript<Text>(m_BaseBlock, "Text");
        m_LevelIcon = FindElement<Image>("LevelIcon");
        m_FriendLevelIcon = FindElement<Image>("FriendLevelIcon");
        m_DragImg = FindElement<Image>("Arrow_Drag");

        m_Selected = FindTransform("Selected").gameObject;
        // Leaves a freshly initialised entry in the same blank state a pooled entry has after
        // NotifyPoolGet.
        HideAllElements();
    }

    // Register the main button at the screen
    public override void RegisterButtons(CUGuiScreen _screen)
    {
        if (_screen == null)
            return;

        // Registers only the main button, and only for the input-down trigger.
        _screen.SetupCallbackReceiver(MainButton);
        _screen.AddTriggerEvents(MainButton, EUGuiEvents.INPUT_DOWN);
    }

    /// <summary>
    /// Puts every element back to its unconfigured state so that nothing from an earlier building
    /// or part is still visible when the pooled entry is reused. The button stays active but not
    /// interactable until ConfigureBase enables it. The drag image is re-enabled because the
    /// friendship block disables its component, and the capacity block gets back its original local
    /// position.
    /// </summary>
    private void HideAllElements()
    {
        m_Param = null;
        m_ImageBuilding.gameObject.SetActive( false );
        m_ImageBase.gameObject.SetActive( false );
        m_ImageColor.gameObject.SetActive( false );
        m_BtnBuilding.interactable = false;
        m_BtnBuilding.gameObject.SetActive( true );
        m_txtBldName.gameObject.SetActive(false);
        m_txtBldName.text = string.Empty;
        m_newIcon.gameObject.SetActive(false);//new icon
        m_BasePrestige.SetActive(false);
        m_TxtPrestige.gameObject.SetActive(false);
        m_TxtPrestige.text = string.Empty;
        m_ImgUpgPrestige.gameObject.SetActive( false );
        m_ImgBldPrestige.gameObject.SetActive( false );
        m_BaseCapacity.gameObject.SetActive(false);
        m_BaseCapacity.transform.localPosition = m_CapacityLocalPos;
        m_TxtCapacity.gameObject.SetActive(false);
        m_TxtCapacity.text = string.Empty;
        m_BaseLimit.gameObject.SetActive(false);
        m_TxtLimit.gameObject.SetActive(false);
        m_TxtLimit.text = string.Empty;
        m_ResList.ClearResourceList();
        m_ResList.gameObject.SetActive( false );
        m_Glossy.SetActive( false );
        m_Shine.SetActive( false );
        m_BaseBlock.SetActive(false);
        m_BaseData.SetActive(false);
        m_TxtBlock.gameObject.SetActive(false);
        m_TxtBlock.text = string.Empty;
        m_LevelIcon.gameObject.SetActive(false);
        m_FriendLevelIcon.gameObject.SetActive(false);
        m_DragImg.gameObject.SetActive( false );
        m_DragImg.enabled = true;
        m_Selected.SetActive(false);
    }

    public override void SetSelected(bool _bSelected)
    {
        m_Selected.SetActive(_bSelected);
    }

    protected override void OnDeinitGuiElements()
    {
        base.OnDeinitGuiElements();
    }

    public override void NotifyPoolGet(object _Param)
    {
        // The reset runs before the base class receives the parameter, so any configuration that
        // follows starts from a blank entry.
        HideAllElements();
        RootElement.gameObject.name = "Used_BuildingEntry";
        base.NotifyPoolGet(_Param);
    }

    public override void NotifyRepool()
    {
        RootElement.gameObject.name = "Unused_BuildingEntry";
        // Clears the id-based button name that ConfigureBase set, so a repooled entry cannot be
        // found under an old name.
        MainButton.gameObject.name = "btn_BL_default";
        base.NotifyRepool();
    }

    /// <summary>
    /// Throws GameConfigException for any parameter that is not a CCombinedBuildingListEntryParam.
    /// If the parameter is flagged as precache, it is stored but nothing is shown, so the entry
    /// stays in its hidden state.
    /// </summary>
    protected override void Configure(object _Param)
    {
        m_Param = _Param as CCombinedBuildingListEntryParam;
        if (m_Param == null)
            throw new GameConfigException("Building List Entry Creation Failed while unexpected given Param Type (Expect CCombinedBuildingListEntryParam)!");

        if (!m_Param.IsPrecacheInit)
            ConfigureBase( m_Param.Description, m_Param.IsPart );
    }

    /// <summary>
    /// bPartShop must match the description type. The part branches use only desc2Part and the
    /// building branches use only desc2Stat, and the cast that does not apply is null. Sections run
    /// in a fixed order because the capacity section needs to know whether prestige was shown.
    /// </summary>
    private void ConfigureBase(CDescription _desc, bool bPartShop)
    {
        CEntityDescriptionBuildingPart desc2Part = _desc as CEntityDescriptionBuildingPart;
        CEntityDescriptionStationary desc2Stat = _desc as CEntityDescriptionStationary;

        // Garage entries are named by garage id instead of description id, so several garage
        // entries for the same description can still have different button names.
        if (m_Param.IsForGarage)
            m_BtnBuilding.name = GetPrefix(bPartShop) + m_Param.GarageId;
        else
            m_BtnBuilding.name = GetPrefix( bPartShop ) + _desc.m_Id;
        m_BtnBuilding.interactable = true;
        m_BtnBuilding.gameObject.SetActive( true );

        // Check if we're dealing with a BuildingPart or with a complete Building
        if( bPartShop )
        {
            // Base needs to be visible
            m_ImageBase.gameObject.SetActive(true);
            m_ImageColor.gameObject.SetActive(true);
            // Part mode draws a base and a tinted colour layer taken from the part's building
            // visual instead of a single building sprite.
            UpdateUpgradeImageFromDesc(_desc as CEntityDescriptionBuildingPart, m_Param.VisStation, m_ImageBase, m_ImageColor);
        }
        else
        {
            // Just main sprite matching description ID
            Sprite buildingSprite = CEntitySpriteInfo.Instance.GetBuildingSprite((_desc as CEntityDescriptionStationary).m_Stages[0].m_PrefabName);
            if (buildingSprite == null)
            {
                buildingSprite = CEntitySpriteInfo.Instance.GetBuildingSprite(_desc.m_Id);
            }
            if (buildingSprite != null)
            {
                m_ImageBuilding.sprite = buildingSprite; 
            }
                
            m_ImageBuilding.gameObject.SetActive( true );
        }
        m_txtBldName.text =  CDralaviaLocaManager.GetInstance().Get(_desc.m_LocaId);
        m_txtBldName.gameObject.SetActive(true);

        // The new marker is left hidden for garage entries. Otherwise it is shown when the shop
        // cache lists this description id among the new unlocks of its shop category.
        if (!m_Param.IsForGarage)
        {
            //new icon
            HashSet<int> newDescriptionIds = CSingleton<CShopDataCache>.GetInstance().GetNewUnlocksOfCategory(_desc.m_ShopCategory);
            bool iconActive = newDescriptionIds.Contains(_desc.m_Id);
            m_newIcon.gameObject.SetActive(iconActive);
        }

        // Stays -1 if the building has no harbor values description, and that keeps prestige
        // hidden.
        float value = -1.0f;

        bool shownPrestige = false;

        // Prestige
        if( bPartShop )
        {
            m_ImgUpgPrestige.gameObject.SetActive( true );
            value = desc2Part.GetHarborValue( CRTypes.EHarborValue.PRESTIGE );
        }
        else
        {
            m_ImgBldPrestige.gameObject.SetActive( true );

            if( desc2Stat.GetHarborValuesDescription() != null )
                desc2Stat.GetHarborValuesDescription().GetHarborValue( CRTypes.EHarborValue.PRESTIGE, ref value );
        }

        // Prestige text is shown only for a positive value. In the building shop it is also hidden
        // once the named quest trigger has fired, while part entries ignore the trigger. The
        // matching prestige icon is switched on above in either case.
        if (value <= 0 || (CQuestTriggers.Instance.CheckTriggered("ShowGUI\\HidePrestige") && bPartShop == false))
        {
        }
        else
        {
            shownPrestige = true;
            m_TxtPrestige.gameObject.SetActive(true);
            m_BasePrestige.SetActive(true);
            m_TxtPrestige.text = value.ToString();
        }

        // Capacity (Not for Upgrades)
        if( !bPartShop )
        {
            // default active
            bool bActiveResult = true;
            m_BaseCapacity.SetActive(true);
            m_TxtCapacity.gameObject.SetActive(true);
            {
                CEntitySlotDescription slots = desc2Stat.SlotDescription;
                if( slots != null && !slots.HideCapacity )
                {
                    int human = slots.GetSlotAmount( CRTypes.ESlotType.HUMAN );
                    int horse = slots.GetSlotAmount( CRTypes.ESlotType.HORSE );
                    if( human > 0 )
                        m_TxtCapacity.text = human.ToString();
                    else if( horse > 0 ) m_TxtCapacity.text = horse.ToString();
                    else
                    {
                        m_BaseCapacity.SetActive(false);
                        bActiveResult = false;
                    }

                    // no prestige icon active?  move the capa icon to its place :)
                    if( bActiveResult && !shownPrestige )
                        m_BaseCapacity.transform.position = m_BasePrestige.transform.position;
                }
                else
                {
                    m_BaseCapacity.SetActive( false );
                    m_TxtCapacity.gameObject.SetActive( false );
                }
            }
        }

        // Limit (Upgrades: empty)
        if( bPartShop )
        {
            // Part entries show an empty limit field, while buildings show the built count against
            // the limit.
            m_TxtLimit.text = string.Empty;
            m_BaseLimit.gameObject.SetActive( true );
            m_TxtLimit.gameObject.SetActive( true );
        }

        // Limit (Not for Upgrades)
        if( !bPartShop )
        {
            // The limit depends on the player's current level, and a negative value means no
            // limit. For example, 2 built with limit -1 gives "2/∞", and with limit 5 it gives
            // "2/5".
            int iLimit = desc2Stat.GetBuildLevelLimit( CPlayerManager.Instance.Level );
            string strLimit = iLimit.ToString();
            if( iLimit < 0 )
                strLimit = "∞";

            m_TxtLimit.text = CEntityManager.Instance.GetNumStationariesOfType( desc2Stat.m_Id, true )  + "/" + strLimit;
            m_BaseLimit.gameObject.SetActive( true );
            m_TxtLimit.gameObject.SetActive( true );
        }

        // Resources Cost
        if (!m_Param.IsForGarage)
        {
            CResourceTable resTable = null;

            if( bPartShop )
                resTable = desc2Part.GetResourceCosts();
            else
                resTable = desc2Stat.GetStageResourceCosts( 1 );

            if( resTable != null )
            {
                m_ResList.gameObject.SetActive( true );

                for( int i = 0; i < resTable.GetNumRows(); i++ )
                {
                    CResourceTable.CTableRow resRow = resTable.GetRow( i );

                    // Rows with zero or negative amounts get no icon, so a table with only such
                    // rows shows an empty, active list.
                    if( resRow.amount > 0 )
                        m_ResList.AddResourceIcon( resRow );
                }
            }

            CResourceTable.CTableRow rResRC = ( resTable != null ) ? resTable.GetRowByType( CRTypes.EResourceType.RC ) : null;
            // The glossy and shine effects mark entries that cost a positive amount of the RC
            // resource.
            bool bRCValid = ( rResRC != null && rResRC.amount > 0 );
            m_Glossy.gameObject.SetActive( bRCValid );
            m_Shine.gameObject.SetActive( bRCValid );
        }

        // Storage (for Garage)
        m_Storage.SetActive( false );

        if( m_Param.IsForGarage )
        {
            bool bIsPremium = false;
            if( bPartShop )
                bIsPremium = desc2Part.IsPremium;

            if( !bPartShop )
                bIsPremium = desc2Stat.IsPremium;

            // For garage entries the premium flag drives the glossy effect instead of the RC cost,
            // which this path never reads.
            m_Glossy.gameObject.SetActive( bIsPremium );
            m_Shine.gameObject.SetActive( bIsPremium );

            m_Storage.SetActive( true );
            m_TxtStorage.text = "1x";
        }

        // Check against level and friendship
        int iLevelMin = -1;
        int iFriendshipMin = -1;

        if( bPartShop )
        {
            iLevelMin = desc2Part.GetRequiredLevel();
        }
        else
        {
            iLevelMin = desc2Stat.GetRequiredLevel( 1 );
            iFriendshipMin = desc2Stat.GetRequiredFriendshipLevel( 1 );
        }

        // The friendship block takes precedence over the level block. For example, a building
        // needing friendship 3 and level 10 shows "3" when both are unmet. Only the friendship
        // block disables the drag arrow's image component. In the level block the arrow just stays
        // inactive.
        if( CPlayerManager.Instance.FriendshipLevel < iFriendshipMin && !bPartShop )
        {
            m_BaseBlock.gameObject.SetActive( true );
            m_FriendLevelIcon.gameObject.SetActive(true);
            m_TxtBlock.text = iFriendshipMin.ToString();
            m_TxtBlock.gameObject.SetActive(true);
            m_DragImg.enabled = false;
        }
        else if( CPlayerManager.Instance.Level < iLevelMin )
        {
            m_BaseBlock.gameObject.SetActive( true );
            m_LevelIcon.gameObject.SetActive(true);
            m_TxtBlock.text = iLevelMin.ToString();
            m_TxtBlock.gameObject.SetActive(true);
        }
        else
        {
            // Data and the drag arrow appear only when neither requirement blocks the entry.
            m_BaseData.gameObject.SetActive(true);
            m_DragImg.gameObject.SetActive(true);
        }
    }

    // Change limit
    public void SetLimit( int _value )
    {
        if( _value > 0 )
        {
            m_TxtLimit.text = _value.ToString();
        }
        else
        {
            m_TxtLimit.text = string.Empty;
        }
    }

    // Change Number of things stored
    public void SetStorage( int _value )
    {
        m_TxtStorage.text = _value + "x";
    }

    // Per-Frame Update
    public override void OnUpdate()
    {
        base.OnUpdate();
    }

    /// <summary>
    /// Get Sprites and Color for the requested upgrade
    /// </summary>
    public static void GetUpgradeSpritesAndColorFromDesc(CEntityDescriptionBuildingPart _desc, CVisualStationary _station, out Sprite _spriteBase, out Sprite _spriteColor, out Color _color)
    {
        if (_station == null)
        {
            CEntityDescriptionStationary entDesc = CDescriptionRegistry.Instance.GetStationaryDescription(_desc.m_bldId);
            CEntityStageDescription stageDesc = entDesc.GetStageDescription(0);
            GameObject buildingprefab = CEntityFactory.Instance.Preloader.GetPreloadedVisual(CEntityFactory.m_BuildingsPrefix + stageDesc.m_PrefabName);
            _station = buildingprefab.GetComponent<CVisualStationary>();
        }

        // if any change change function ApplyPart of CVisualStationaryPartHelper
        // if any change change function UpdateOriginalAvatar in SL_VSL_StationaryParts
        _spriteBase = CModuleSpriteInfo.Instance.TryGetSpriteByName(_desc.m_Name, false); //foundamentals has only partie00 (no partie01)
		string[] nmSplit = _desc.m_Name.Split('_');
		// Names with fewer than three underscore-separated segments only log an error and keep the
		// full-name lookup result for the base.
		if (nmSplit.Length >= 3)
		{
			if (!nmSplit[2].StartsWith("00"))
				_spriteBase = CModuleSpriteInfo.Instance.TryGetSpriteByName(nmSplit[0] + "_" + nmSplit[1] + "_base_01", false); //for slots
			if (_spriteBase == null)
				_spriteBase = CModuleSpriteInfo.Instance.TryGetSpriteByName(nmSplit[0] + "_" + nmSplit[1] + "_base", false);
			if (_spriteBase == null)
				_spriteBase = CModuleSpriteInfo.Instance.TryGetSpriteByName(nmSplit[0] + "_base", false);//for slot 07, 08
		}
		else
			CDralaviaDebug.LogError("Invalid image name in BuildingParts: " + _desc.m_Name);
		
        _spriteColor = CModuleSpriteInfo.Instance.TryGetSpriteByName(_desc.m_Name, false);
        if (_spriteColor == null)
        {
			nmSplit = _desc.m_Name.Split('_');
			if (nmSplit.Length >= 3)
                _spriteColor = CModuleSpriteInfo.Instance.GetSpriteByName(nmSplit[0] + "_" + nmSplit[1]);
			else
				CDralaviaDebug.LogError("Invalid image name in BuildingParts: " + _desc.m_Name);
        }
        
        if (_spriteColor == null)
        {
            _spriteColor = CModuleSpriteInfo.Instance.GetSpriteByName("NOT_DEFINED");    
        }
        _color = Color.white;
        CVisualStationaryPartHelper helper = _station.GetComponent<CVisualStationaryPartHelper>();
        if (helper != null)
        {
            // color
            helper.GetPartColor(_desc.m_Name, out _color);
        }
        else
            CDralaviaDebug.LogError("CVisualStationaryPartHelper is missing in " + _station.gameObject.name);
    }

    /// <summary>
    /// A missing base sprite hides the base image, while the colour image always receives a sprite
    /// and tint, including the placeholder sprite when nothing matched.
    /// </summary>
    public static void UpdateUpgradeImageFromDesc(CEntityDescriptionBuildingPart _desc, CVisualStationary _station, Image _imgBase, Image _imgColor)
    {
        Sprite spriteBase = null;
        Sprite spriteColor = null;
        Color color = Color.white;
        GetUpgradeSpritesAndColorFromDesc(_desc, _station, out spriteBase, out spriteColor, out color);

        if (spriteBase == null)
        {
            _imgBase.gameObject.SetActive(false);
        }
        else
        {
            // If we have a base, use it
            _imgBase.sprite = spriteBase;
        }

        // Color Part always getting updated
        _imgColor.sprite = spriteColor;

        _imgColor.color = color;
    }

    public override float GetElementHeight() 
    {
        // Height is the root element's layout size, not its rendered bounds.
        return RootElement.sizeDelta.y;
    }
}

// Used for parameterizing the list entry (either with a Part Description or with a Building Description)
public class CCombinedBuildingListEntryParam
{
    private bool m_bPrecacheInit = false;
    private CDescription m_Desc = null;

    private bool m_bForGarage = false;
    private int m_iGarageId = -1;

    private bool m_bIsBld = false;

    private CVisualStationary m_VisStation = null;

    public CCombinedBuildingListEntryParam()
    {

    }

    public bool IsPrecacheInit
    {
        get
        {
            return m_bPrecacheInit;
        }
    }

    public CDescription Description
    {
        get
        {
            return m_Desc;
        }
    }

    public bool IsForGarage
    {
        get
        {
            return m_bForGarage;
        }
    }

    public int GarageId
    {
        get
        {
            return m_iGarageId;
        }
    }

    public bool IsPart
    {
        get
        {
            // Derived from the building flag, so a param is always exactly one of building or
            // part.
            return ( m_bIsBld == false );
        }
    }

    public bool IsBuilding
    {
        get
        {
            return m_bIsBld;
        }
    }

    public CVisualStationary VisStation
    {
        get
        {
            return m_VisStation;
        }
    }

    /// <summary>
    /// Marks the param so Configure stores it but skips ConfigureBase, leaving the entry hidden.
    /// </summary>
    public void InitPrecache()
    {
        m_bPrecacheInit = true;
    }

    /// <summary>
    /// Throws if no stationary description is given. The station is cleared because building
    /// entries take their sprite from the sprite registry, and ConfigureBase never reads VisStation
    /// for them.
    /// </summary>
    public void InitBldEntry( CEntityDescriptionStationary _Desc, bool _bForGarage, int _garageId = -1 )
    {
        if( _Desc == null )
            throw new GameConfigException("Building Entry Creation Failed while unexpected given Description Type (expect 'CEntityDescriptionStationary')!");

        m_Desc = _Desc;
        m_bIsBld = true;
        m_bForGarage = _bForGarage;
        m_iGarageId = _garageId;

        m_VisStation = null;
    }

    /// <summary>
    /// Parts need a station for their sprites and tint and are never garage entries, so the garage
    /// flag and id are reset here.
    /// </summary>
    public void InitPartEntry( CEntityDescriptionBuildingPart _Desc, CVisualStationary _visStation )
    {
        if( _Desc == null )
            throw new GameConfigException("Building Part Entry Creation Failed while unexpected given Description Type (expect 'CEntityDescriptionBuildingPart')!");

        if( _visStation == null )
            throw new GameConfigException( "Building Part Entry Creation Failed while given VisStationary is NULL!" );

        m_Desc = _Desc;
        m_bIsBld = false;
        m_bForGarage = false;
        m_iGarageId = -1;

        m_VisStation = _visStation;
    }
}
