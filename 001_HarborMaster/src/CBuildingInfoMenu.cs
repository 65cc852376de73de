/*
 * Shows an information window for one building, with a row of category tabs that each switch on
 * one panel. OnParams stores the parameters, resolves an optional product quicklink for factories,
 * checks an optional slot-buy quicklink and publishes the building in a static field. OnStart
 * builds every panel component, adds as categories only those that the building's type and slot
 * definitions call for, clones one tab toggle per category and turns on either the quicklinked tab
 * or the first one. Tab changes flow through OnCatChanged, which maps a toggle's name back to its
 * index in m_menuComponents. OnEnd restores camera, input and GUI mode, runs any after-close
 * action and clears the static field.
 */
using UnityEngine;
using System.Collections.Generic;

using System;

using UnityEngine.UI;

public class CBuildingInfoMenu : CGuiLogicBase
{
    public CBuildingInfoMenu()
    {
        Scene = "BuildingInfoMenu";
        IsPopup = false;
        AddToQuicklinkCloseable(this);
    }

    #region fields and properties

    /// <summary>
    /// Toggles in creation order; the toggle at index i belongs to the component at index i in
    /// m_menuComponents, and the number in each toggle's name is that same index.
    /// </summary>
    private List<Toggle> m_categoryToggles = new List<Toggle>();

    /// <summary>
    /// Hidden template that every category toggle is cloned from; its width also sets the spacing
    /// between toggles.
    /// </summary>
    private RectTransform m_catToggleTemplate;
    private RectTransform m_catToggleRoot;
    private ToggleGroup m_CatToggleGrp;

    /// <summary>
    /// Toggle of the category a quicklink asks for; stays null when no quicklink matches, and then
    /// the first tab is selected instead.
    /// </summary>
    private Toggle m_QuickLinkInitialToggle;

    private CBuildingInfoComponentGeneral m_componentGeneral;
    private CBuildingInfoComponentInfo m_componentInfo;
    private CBuildingInfoComponentInfoMainBuilding m_componentInfoMainBuilding;
    private CBuildingInfoComponentProduction m_componentProduction;
    private CBuildingInfoComponentSlotsAccomodationVisitor m_componentSlotsAccomVisitor;
    private CBuildingInfoComponentSlotsAccomodationHorse m_componentSlotsAccomHorse;
    private CBuildingInfoComponentSlotsOverviewHorse m_componentSlotsOverviewHorse;
    private CBuildingInfoComponentSlotsServiceHorse m_componentSlotsServiceHorse;
    private CBuildingInfoComponentSlotsServiceVisitor m_componentSlotsServiceVisitor;
    private CBuildingInfoComponentSlotsServiceVisitorHorse m_componentSlotsServiceVisitorHorse;
    private CBuildingInfoComponentSlotsBreeding m_componentSlotsBreeding;
    private CBuildingInfoComponentSlotsExhibition m_componentSlotsEvents;
    private CBuildingInfoComponentPersonal m_componentPersonal;

    private CInfoHorseComponent m_infoHorseComponent;

    /// <summary>
    /// Only the components added as categories, in tab order; the general and horse-info components
    /// are not in this list, so switching tabs leaves them alone.
    /// </summary>
    private List<CBaseBuildingInfoComponent> m_menuComponents = new List<CBaseBuildingInfoComponent>();

    private CBuildingInfoMenuParams m_params;
    public CBuildingInfoMenuParams Params { get { return m_params; } }

    /// <summary>
    /// Building of the menu that is currently open, set in OnParams and cleared at the end of
    /// OnEnd.
    /// </summary>
    private static CEntityBuilding sCheckForPersonalOpenOnBuildingHelper = null;
    public static CEntityBuilding CheckForPersonalOpenOnBuildingHelper { get { return sCheckForPersonalOpenOnBuildingHelper; } }

    public CEntityBuilding Building { get { return m_params.building; } }
    public CEntityDescriptionStationary Desc { get { return m_params.building.DescriptionContainer.StationaryDescription; } }

    /// <summary>
    /// Keeps its defaults (NONE, -1, ERROR) unless OnParams resolves a factory product quicklink.
    /// </summary>
    private CBuildingInfoProductQuickLinkInfo m_productQuickLinkInfo = new CBuildingInfoProductQuickLinkInfo();
    public CBuildingInfoProductQuickLinkInfo QuickLinkProductInfo { get { return m_productQuickLinkInfo; } }

    /// <summary>
    /// Set by CloseSelf and run in OnEnd.
    /// </summary>
    private Action m_AfterCloseAction = null;

    #endregion

    #region CEntityGUILogic overrides

    public override void OnParams(CLogicParams _Params)
    {
        base.OnParams(_Params);
        m_params = _Params as CBuildingInfoMenuParams;

        //quicklink parsing
        CEntityBuildingFactory factory = m_params.building as CEntityBuildingFactory;
        // The product quicklink is only looked at for factories, and only when a result to resolve
        // was given; ERROR is the params default and means there is no quicklink.
        if (factory != null && m_params.quickLinkToResolve != CEntityBuildingFactory.CAN_PRODUCE_RESULT.ERROR)
        {
            // The wish id is turned into a product type and then into the factory's internal
            // product index; the info is stored only when both steps succeed (type not NONE, index
            // >= 0), otherwise the quicklink is dropped without an error.
            CRTypes.EResourceType product = factory.GetProductTypeFromWishId(m_params.quickLinkProductWishId, false);
            if (product != CRTypes.EResourceType.NONE)
            {
                int internalProductId = factory.GetInternalProductIdFromType(product);
                if (internalProductId >= 0)
                {
                    m_productQuickLinkInfo.product = product;
                    m_productQuickLinkInfo.internalProductId = internalProductId;
                    m_productQuickLinkInfo.toResolve = m_params.quickLinkToResolve;
                }
            }
        }

        // A slot-buy quicklink must name a slot type that the building still offers for purchase;
        // otherwise opening fails with GameConfigException before any panel is built.
        if (m_params.building != null && m_params.quickLinkBuySlotType != CRTypes.ESlotType.INVALID)
        {
            var det = m_params.building.GetSlotManager().CheckHasBuyableSlot(m_params.quickLinkBuySlotType);
            if(!det.IsSuccessed)
            {
                throw new GameConfigException("Linked Building has no SlotType of: " + m_params.quickLinkBuySlotType.ToString());
            }
        }

        sCheckForPersonalOpenOnBuildingHelper = m_params.building;
    }

    public override void OnStart()
    {
        base.OnStart();
        // While the menu is open, camera scrolling and zoom are off and selection input is locked;
        // OnEnd undoes each of these.
        CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.SHOW_BUILDINGINFO);
        CCamera2DSmooth.Instance.ActivatedScrolling = false;
        CCamera2DSmooth.Instance.ActivatedZoom = false;
        CSelectionManager.Instance.LockInput();

        //=============================================================
        //get category toggles
        m_catToggleRoot = FindTransform("cat_grp");
        m_CatToggleGrp = FindElement<ToggleGroup>("cat_grp");
        m_catToggleTemplate = FindTransform("btnCAT_1");
        // The template is only a source for clones and would otherwise show as an extra tab with
        // no component behind it.
        m_catToggleTemplate.gameObject.SetActive(false);
        //=============================================================



        //=============================================================
        //misc stuff
        m_componentGeneral = new CBuildingInfoComponentGeneral();
        m_componentGeneral.Init(this, FindTransform("Panel_Base"), true, true);
        AddGuiComponent(m_componentGeneral);

        m_infoHorseComponent = new CInfoHorseComponent();
        // Horse info is a plain GUI component rather than a category; it starts inactive and is
        // shown only through ShowHorseInfo.
        m_infoHorseComponent.Init(this, FindTransform("info_Horse"), false, false);
        AddGuiComponent(m_infoHorseComponent);

        RectTransform bgLevel = FindTransform("BG_LVL");
        Text text_level = CUnityUtils.FindScript<Text>(bgLevel.gameObject, "txt_LVL");
        text_level.text = m_params.building.Level.ToString();

        //=============================================================

        //menu components
        m_componentInfo = new CBuildingInfoComponentInfo();
        // Init only prepares each panel; a panel appears in the menu only if AddMenuCategory is
        // called for it below.
        m_componentInfo.Init(this, FindTransform("Panel_Info"), true);

        m_componentInfoMainBuilding = new CBuildingInfoComponentInfoMainBuilding();
        m_componentInfoMainBuilding.Init(this, FindTransform("Panel_Info_MainBuilding"), true);

        m_componentProduction = new CBuildingInfoComponentProduction();
        m_componentProduction.Init(this, FindTransform("Panel_Production"), true);

        m_componentSlotsAccomVisitor = new CBuildingInfoComponentSlotsAccomodationVisitor();
        m_componentSlotsAccomVisitor.Init(this, FindTransform("Panel_Slots_AccomodationVisitor"), true);

        m_componentSlotsAccomHorse = new CBuildingInfoComponentSlotsAccomodationHorse();
        m_componentSlotsAccomHorse.Init(this, FindTransform("Panel_Slots_AccomodationHorse"), true);

        m_componentSlotsOverviewHorse = new CBuildingInfoComponentSlotsOverviewHorse();
        m_componentSlotsOverviewHorse.Init(this, FindTransform("Panel_Slots_OverviewHorses"), true);

        m_componentSlotsServiceVisitor = new CBuildingInfoComponentSlotsServiceVisitor();
        m_componentSlotsServiceVisitor.Init(this, FindTransform("Panel_Slots_ServiceVisitor"), true);

        m_componentSlotsServiceHorse = new CBuildingInfoComponentSlotsServiceHorse();
        m_componentSlotsServiceHorse.Init(this, FindTransform("Panel_Slots_ServiceHorse"), true);

        m_componentSlotsServiceVisitorHorse = new CBuildingInfoComponentSlotsServiceVisitorHorse();
        m_componentSlotsServiceVisitorHorse.Init(this, FindTransform("Panel_Slots_ServiceVisitorHorse"), true);

        m_componentSlotsBreeding = new CBuildingInfoComponentSlotsBreeding();
        m_componentSlotsBreeding.Init(this, FindTransform("Panel_Slots_Breeding"), true);

        m_componentSlotsEvents = new CBuildingInfoComponentSlotsExhibition();
        m_componentSlotsEvents.Init(this, FindTransform("Panel_Slots_Events"), true);

        m_componentPersonal = new CBuildingInfoComponentPersonal();
        m_componentPersonal.Init(this, FindTransform("Panel_Slots_Personal"), true);


        //=============================================================


        if (m_params.building is CEntityBuildingFactory)
            AddMenuCategory(m_componentProduction);

        // Categories are added in a fixed order that becomes the tab order: production, visitor
        // accommodation, one of breeding, personal or horse accommodation, exhibition, one service
        // panel, and info last.
        if (m_params.building.GetNumDefinedSlots(CRTypes.ESlotType.HUMAN) > 0)
        {
            AddMenuCategory(m_componentSlotsAccomVisitor);
            
            //quicklink
            if (m_params.quickLinkBuySlotType == CRTypes.ESlotType.HUMAN)
            {
                // The quicklinked tab is the toggle just created, which is the last in the list;
                // if several quicklink branches match, the latest one wins.
                m_QuickLinkInitialToggle = m_categoryToggles[m_categoryToggles.Count - 1];
                m_componentSlotsAccomVisitor.SetQuicklinkBuySlot();
            }
        }

        // This chain gives a building at most one of breeding, personal or horse accommodation,
        // checked in that order; for example, a breedhouse with horse slots shows only the
        // breeding tab.
        if (m_params.building is CEntityBreedhouse)
        {
            AddMenuCategory(m_componentSlotsBreeding);
        }
        else if (m_params.building is CEntityPersonalBuilding)
        {
            AddMenuCategory(m_componentPersonal);
        }
        else if (m_params.building.GetNumDefinedSlots(CRTypes.ESlotType.HORSE) > 0)
        {
            AddMenuCategory(m_componentSlotsAccomHorse);

            //quicklink
            if(m_params.quickLinkBuySlotType == CRTypes.ESlotType.HORSE)
            {
                m_QuickLinkInitialToggle = m_categoryToggles[m_categoryToggles.Count - 1];
                m_componentSlotsAccomHorse.SetQuicklinkBuySlot();
            }


			// The horse overview tab is left out once this quest trigger has fired.
			if (!CQuestTriggers.Instance.CheckTriggered("ShowGUI\\HideHorseAttrib"))
			{
				AddMenuCategory(m_componentSlotsOverviewHorse);
			}
        }

        if (m_params.building.GetNumDefinedSlots(CRTypes.ESlotType.EXHIBITION) > 0)
        {
            AddMenuCategory(m_componentSlotsEvents);

            //quicklink
            if (m_params.quickLinkBuySlotType == CRTypes.ESlotType.EXHIBITION)
            {
                m_QuickLinkInitialToggle = m_categoryToggles[m_categoryToggles.Count - 1];
                m_componentSlotsEvents.SetQuicklinkBuySlot();
            }
        }

        // Buildings whose wish source is a visitor with horse get the combined service panel, and
        // horse or visitor action slots are then not checked; only the overjump quicklink applies
        // to that panel.
        if (m_params.building.DescriptionContainer.Description.WishDefinition.m_BuildingWish.m_Source == CRTypes.EWishSource.HUMANWITHHORSE)
        {
            AddMenuCategory(m_componentSlotsServiceVisitorHorse);

            //quicklink
            if (m_params.quickLinkOverjumpAction)
            {
                m_QuickLinkInitialToggle = m_categoryToggles[m_categoryToggles.Count - 1];
                m_componentSlotsServiceVisitorHorse.SetQuicklinkOverjumpAction();
            }
        }
        else if (m_params.building.GetNumDefinedSlots(CRTypes.ESlotType.ACTIONHORSE) > 0)
        {
            AddMenuCategory(m_componentSlotsServiceHorse);
            
            //quicklink
            if(m_params.quickLinkBuySlotType == CRTypes.ESlotType.ACTIONHORSE)
            {
                // A buy-slot quicklink takes precedence over an overjump quicklink for the same
                // panel.
                m_QuickLinkInitialToggle = m_categoryToggles[m_categoryToggles.Count - 1];
                m_componentSlotsServiceHorse.SetQuicklinkBuySlot();
            }
            else if (m_params.quickLinkOverjumpAction)
            {
                m_QuickLinkInitialToggle = m_categoryToggles[m_categoryToggles.Count - 1];
                m_componentSlotsServiceHorse.SetQuicklinkOverjumpAction();
            }
        }
        else if (m_params.building.GetNumDefinedSlots(CRTypes.ESlotType.ACTIONHUMAN) > 0)
        {
            AddMenuCategory(m_componentSlotsServiceVisitor);

            //quicklink
            if (m_params.quickLinkBuySlotType == CRTypes.ESlotType.ACTIONHUMAN)
            {
                m_QuickLinkInitialToggle = m_categoryToggles[m_categoryToggles.Count - 1];
                m_componentSlotsServiceVisitor.SetQuicklinkBuySlot();
            }
            else if (m_params.quickLinkOverjumpAction)
            {
                m_QuickLinkInitialToggle = m_categoryToggles[m_categoryToggles.Count - 1];
                m_componentSlotsServiceVisitor.SetQuicklinkOverjumpAction();
            }
        }

        // One of these two info panels is always added, so the toggle list is never empty and
        // index 0 below always exists.
        if (m_params.building is CEntityMainBuilding)
            AddMenuCategory(m_componentInfoMainBuilding);
        else
            AddMenuCategory(m_componentInfo);


        if(m_QuickLinkInitialToggle != null)
        {
            m_QuickLinkInitialToggle.isOn = true;
        }
        else
        {
            m_categoryToggles[0].isOn = true;
        }

        // Called directly so that the active panel matches the selected toggle once setup is done.
        OnCatChanged();
    }

    private void AddMenuCategory(CBaseBuildingInfoComponent _component)
    {
        // The component is added before its toggle is created, so the toggle's name number equals
        // the component's index in this list.
        m_menuComponents.Add(_component);
        AddCategoryToggleButton(_component);
        AddGuiComponent(_component);
    }

    private void AddCategoryToggleButton(CBaseBuildingInfoComponent _component)
    {
        // Instantiated far to the side, then reparented with worldPositionStays false and given a
        // local position, so the spawn point does not affect its final place.
        GameObject toggleGO = (GameObject)Instantiate(m_catToggleTemplate.gameObject, new Vector3(-3000f,0f,0f), new Quaternion());
        CDralaviaDebug.Assert(toggleGO != null, "Category Toggle template could not be instantiated.");

        Toggle toggle = toggleGO.GetComponent<Toggle>();
        CDralaviaDebug.Assert(toggle != null, "Category Toggle Template missing a Toggle component.");
        // Each image that carries a CSpriteRefStorage gets the sprite for this component's
        // categorySpriteId; images without one keep the template's sprite.
        List<Image> images = CUnityUtils.FindScripts<Image>(toggleGO, "Image");
        foreach(Image img in images)
        {
            CSpriteRefStorage storage = img.GetComponent<CSpriteRefStorage>();
            if (storage != null)
            {
                img.sprite = storage.GetSprite(_component.categorySpriteId);
            }
        }

        toggle.transform.SetParent(m_catToggleRoot, false);
        // Toggles are laid out left to right, one template width apart; with a width of 80, the
        // third toggle (count 2) sits at x = 160.
        toggle.transform.localPosition = new Vector3(m_catToggleTemplate.sizeDelta.x * m_categoryToggles.Count, 0f, 0f);
        toggle.transform.localScale = new Vector3(1f, 1f, 1f);
        // OnCatChanged reads the part after the first underscore back as the component index, so
        // this name needs exactly one underscore, directly before the number.
        toggle.name = "btnCat_" + m_categoryToggles.Count;
        toggle.gameObject.SetActive(true);

        // The listener ignores the new value and re-reads the whole toggle group.
        toggle.onValueChanged.AddListener((a) => { OnCatChanged(); });
        m_categoryToggles.Add(toggle);
    }

    public override void OnEnd()
    {
        CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.DEFAULT);
        CCamera2DSmooth.Instance.ActivatedScrolling = true;
        CCamera2DSmooth.Instance.ActivatedZoom = true;
        CSelectionManager.Instance.UnlockInput();

        // Runs after camera, input and mode are restored and before base.OnEnd.
        if (m_AfterCloseAction != null)
            m_AfterCloseAction();

        base.OnEnd();

        // Cleared last, so the building is still available in the static field while base.OnEnd
        // runs.
        sCheckForPersonalOpenOnBuildingHelper = null;
    }

    #endregion

    private void OnCatChanged()
    {
        // When no toggle in the group is on, the current panel stays as it is.
        if (!m_CatToggleGrp.AnyTogglesOn())
            return;

        // Horse info is closed on every tab change.
        HideHorseInfo();

        // Uses the first active toggle; for example, a toggle named "btnCat_2" splits into
        // "btnCat" and "2", so the component at index 2 is activated.
        var catEnum = m_CatToggleGrp.ActiveToggles().GetEnumerator();
        catEnum.MoveNext();
        Toggle tog = catEnum.Current;
        int componentIdx = Convert.ToInt32(tog.name.Split('_')[1]);
        SwitchToMenuCategory(componentIdx);
    }

    private void SwitchToMenuCategory(int _componentIdx)
    {
        // The component at the index is made active and all others inactive; an index outside the
        // list leaves every component inactive.
        for (int i = 0; i < m_menuComponents.Count; i++)
        {
            m_menuComponents[i].Active = (i == _componentIdx);
        }
    }

    #region gui input

    public override void OnUGuiButtonReleased(UnityEngine.UI.Selectable _Button, string _EventIdentifier)
    {
        base.OnUGuiButtonReleased(_Button, _EventIdentifier);
        HandleButtonInput(_EventIdentifier);
    }

    void HandleButtonInput(string _EventIdentifier)
    {
        // Both spellings of the close identifier close the menu.
        if (_EventIdentifier == "btn_close" || _EventIdentifier == "BtnClose")
        {
            CloseSelf();
        }
    }



    #endregion

    public void ShowHorseInfo(CEntityHorse _horse)
    {
        // Fills the horse info panel for the given horse and shows it over the current tab until
        // the next tab change or HideHorseInfo.
        m_infoHorseComponent.ConfigureForHorse(_horse);
        m_infoHorseComponent.Active = true;
    }

    public void HideHorseInfo()
    {
        m_infoHorseComponent.Active = false;
    }


    public void CloseSelf(Action _afterCloseAction)
    {
        // Stores the action for OnEnd, removes this logic from the logic manager and clears the
        // quicklink handler's target.
        m_AfterCloseAction = _afterCloseAction;

        CLogicManager.Instance.RemoveLogic(this);
        CQuickLinkHandler.Instance.ClearTarget();
    }

    public void CloseSelf()
    {
        CloseSelf(null);
    }





}





/// <summary>
/// Parameters for opening the menu; the default of each quicklink field means that quicklink is not
/// used.
/// </summary>
public class CBuildingInfoMenuParams : CLogicParams
{
    public CEntityBuilding building;
    /// <summary>
    /// Wish id that OnParams uses to find the product for a factory quicklink; -1 when unused.
    /// </summary>
    public int quickLinkProductWishId = -1;
    /// <summary>
    /// ERROR means no product quicklink; any other value makes OnParams look up the product.
    /// </summary>
    public CEntityBuildingFactory.CAN_PRODUCE_RESULT quickLinkToResolve = CEntityBuildingFactory.CAN_PRODUCE_RESULT.ERROR;
    public bool quickLinkOverjumpAction = false;
    /// <summary>
    /// INVALID means no slot-buy quicklink; any other type must be buyable on the building, or
    /// OnParams throws.
    /// </summary>
    public CRTypes.ESlotType quickLinkBuySlotType = CRTypes.ESlotType.INVALID;

    public CBuildingInfoMenuParams(CEntityBuilding _building)
    {
        building = _building;
    }
}

/// <summary>
/// Result of the product quicklink lookup, exposed through QuickLinkProductInfo; the defaults mean
/// that nothing was resolved.
/// </summary>
public class CBuildingInfoProductQuickLinkInfo
{
    public CRTypes.EResourceType product = CRTypes.EResourceType.NONE;
    public int internalProductId = -1;
    public CEntityBuildingFactory.CAN_PRODUCE_RESULT toResolve = CEntityBuildingFactory.CAN_PRODUCE_RESULT.ERROR;
}
