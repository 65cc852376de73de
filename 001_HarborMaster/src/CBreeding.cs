/*
 * Runs a popup for choosing one female and one male horse to breed, then takes payment and starts
 * the breeding-chance screen. OnStart wires the category toggles and GUI elements and fills a
 * scrolling list with the adult horses of the chosen gender; OnUpdate then drives a small state
 * machine held in m_eState. A list entry can be dragged (InitializePotentialDrag, then OnUpdate
 * follows the pointer until release) or clicked (HandleButtonInput); both paths end in
 * OnDropHorse, which may wait on an asynchronous callback before OnHandleOverjumpResult moves the
 * horse into its gender slot and recalculates the cost. A confirmed purchase consumes the cost,
 * waits one update and then opens the chance logic with three bred results, while OnEnd removes
 * overlays, list objects and wish-change subscriptions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HarborMaster.KPI;

/// <summary>
/// GUI logic flagged as a popup for the "Breeding" scene; the static Instance points at the live
/// object only between OnStart and OnEnd.
/// </summary>
public class CBreeding : CGuiLogicBaseScreenSpaceCamera
{
    /// <summary>
    /// Canvas of the first GUI screen; its transform and worldCamera turn mouse positions into drag
    /// positions and drop-zone coordinates.
    /// </summary>
    private Canvas m_Canvas;

    /// <summary>
    /// CLOSING is turned into CLOSED by the next OnUpdate, which also removes this logic;
    /// DELAY_OPENCHANCE lasts exactly one update before OPENCHANCE builds the chance screen.
    /// </summary>
    public enum eASSIGN_STATE
    {
        STATE_CLOSED,
        STATE_OPEN,
        STATE_ASSIGN_HORSE,

        STATE_CLOSING,
        STATE_DELAY_OPENCHANCE,
        STATE_OPENCHANCE
    }

    /// <summary>
    /// Scene object found by the name "HorseDest"; every drag overlay is parented under it at local
    /// origin.
    /// </summary>
    GameObject m_HorseDest;

    /// <summary>
    /// Starting as CLOSED matters because ChangeState ignores a switch to the current state, so the
    /// OPEN switch in OnStart always runs its side effects.
    /// </summary>
    private eASSIGN_STATE m_eState = eASSIGN_STATE.STATE_CLOSED;

    /// <summary>
    /// Set in OnStart and cleared in OnEnd, so it is null whenever the screen is not running.
    /// </summary>
    static CBreeding m_Instance;
    public static CBreeding Instance
    {
        get { return m_Instance; }
        private set { m_Instance = value; }
    }

    /// <summary>
    /// m_HorseDrag holds the horse being dragged or clicked; m_HorseFemale and m_HorseMale hold the
    /// horses placed in the two slots, filled by CopyFrom when a drop succeeds.
    /// </summary>
    private CBreedingOverlayHorses m_HorseDrag = new CBreedingOverlayHorses();
    private CBreedingOverlayHorses m_HorseFemale = new CBreedingOverlayHorses();
    private CBreedingOverlayHorses m_HorseMale = new CBreedingOverlayHorses();

    /// <summary>
    /// Slot widgets that display the dropped horse overlay and its name, one per gender.
    /// </summary>
    CGuiBreedingHorseDropElement m_HorseDropFemale = new CGuiBreedingHorseDropElement();
    CGuiBreedingHorseDropElement m_HorseDropMale = new CGuiBreedingHorseDropElement();

    /// <summary>
    /// Side info panels that show the data of the horse in each slot; InitializeData gets true for
    /// the female panel and false for the male one.
    /// </summary>
    CGuiHorseInfoElement m_HorseInfoFemale = new CGuiHorseInfoElement();
    CGuiHorseInfoElement m_HorseInfoMale = new CGuiHorseInfoElement();

    /// <summary>
    /// Set by OnParams as CAssignHorseParam; it is null when params of another type arrive, and
    /// InitGuiObjects, the OPENCHANCE transition and the cost update all read m_DestinationBuilding
    /// from it.
    /// </summary>
    CAssignHorseParam m_Params = null;

    private Button m_OpenHorseShop = null;

    /// <summary>
    /// Also lets OnCatChanged skip a rebuild when the same category is picked again, and lets a
    /// failed overjump rebuild the category currently shown.
    /// </summary>
    private int m_iCurCat = 0; // 0 = not initialized, 1 = female, 2 = male
    private ToggleGroup m_CatToggleGrp = null;
    private GameObject m_EntryTemplate = null;

    /// <summary>
    /// One entry per listed horse, kept in display order once SortEntryObjectsByDefault has run;
    /// null until the first InitHorsesCat.
    /// </summary>
    List<CAssignHorseObject> m_EntryObjects = null;

    CGuiObjectMover m_MoveInfoFemale = null;
    CGuiObjectMover m_MoveInfoMale = null;

    /// <summary>
    /// Index 0 is the female border and index 1 the male border, so index + 1 equals the category
    /// id used by InitHorsesCat.
    /// </summary>
    GameObject[] m_SidebarImages = new GameObject[2];
    RectTransform m_HorseDropZoneFemale = null;
    RectTransform m_HorseDropZoneMale = null;

    /// <summary>
    /// Seeded with one VC row of amount 0 so the cost list has an icon at start; replaced by
    /// CalcCost after every drop result and handed to the buy chain.
    /// </summary>
    CResourceTable m_CostTable = new CResourceTable();
	CCMonoBehaviour.CGuiResourceList m_CostList = null;

	/// <summary>
	/// Height of one list entry, copied from the template's sizeDelta.y by InitHorsesCat and used
	/// as the row size in ScrollTo.
	/// </summary>
	float m_fElementSize = 1.0f;

    GameObject m_HelpLexikon = null;
    GameObject m_HelpTutorial = null;

    /// <summary>
    /// Only sets the scene name and the popup flag; all GUI lookups wait until OnStart.
    /// </summary>
    public CBreeding()
    {
        Scene = "Breeding";
        IsPopup = true;
    }

    /// <summary>
    /// Set by CheckHorseRunningMode from IsVirtualBirthdayWish; when an overjump then fails,
    /// OnHandleOverjumpResult rebuilds the current category list.
    /// </summary>
    private bool m_bRefreshListAfterOverjumpFailed = false;
    /// <summary>
    /// True from the call to HandleOverjumpWishOrFinishCurrentAction until its callback arrives;
    /// while set, OnUpdate neither moves the overlay nor calls OnDropHorse again.
    /// </summary>
    private bool m_bAwaitingOverjumpResult = false;
    public override void OnParams(CLogicParams _Params)
    {
        base.OnParams(_Params);
        m_Params = _Params as CAssignHorseParam;
    }

    /// <summary>
    /// Order matters: InitGuiObjects must run before the first InitHorsesCat, because the list
    /// build uses m_OpenHorseShop and m_SidebarImages. The template is hidden so it is not shown as
    /// a row itself; each clone is activated on its own.
    /// </summary>
    public override void OnStart()
    {
        CInputManager.Instance.EnableZoom = false;
        Instance = this;

        m_Canvas = GuiScreens[0].gameObject.GetComponent<Canvas>();
        CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.ASSIGN_BREEDING_HORSES);

        m_EntryTemplate = FindTransform("ScrollEntry").gameObject;
        m_EntryTemplate.gameObject.SetActive(false);

        InitCategoryToggles();
        InitGuiObjects();

        // A toggle is normally on, since InitCategoryToggles switches the first one on, and
        // OnCatChanged reads the category from its name; otherwise the list falls back to category
        // 1, the female horses.
        if (m_CatToggleGrp.AnyTogglesOn())
        {
            OnCatChanged();
        }
		else
		{
			InitHorsesCat(1);
		}
        // Entering OPEN sets the GUI mode to ASSIGN_BREEDING_HORSES a second time, keeping mode
        // and state in step.
        ChangeState(eASSIGN_STATE.STATE_OPEN);

        base.OnStart();
    }

	/// <summary>
	/// Only deactivates the first screen object; m_eState is not changed, so the state machine
	/// keeps running.
	/// </summary>
	public void HideGui()
	{
		GuiScreens[0].gameObject.SetActive(false);
	}

    /// <summary>
    /// Drag and slot overlays are destroyed first, then each list row; unsubscribing from
    /// m_OnWishChanged stops horses that outlive this screen from calling OnHorseWishChanged on it.
    /// </summary>
    public override void OnEnd()
    {
        m_HorseDrag.DestroyOverlay(false);
        m_HorseFemale.DestroyOverlay(true);
        m_HorseMale.DestroyOverlay(true);

        if (m_EntryObjects != null)
        {
            // Clear UI
            foreach (CAssignHorseObject horseObj in m_EntryObjects)
            {
                if (horseObj.rootObj != null)
                {
                    GameObject.DestroyImmediate(horseObj.rootObj);
                }
                if (horseObj.horse != null)
                {
                    horseObj.horse.m_OnWishChanged -= OnHorseWishChanged;
                    horseObj.horse = null;
                }
            }
        }
        Instance = null;

        // Global input and GUI modes changed in OnStart are set back here.
        CMainGUI.Instance.RemoveAllBuildingHUDSlots();

        CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.DEFAULT);
        CInputManager.Instance.EnableZoom = true;

        base.OnEnd();
    }

    /// <summary>
    /// The first child toggle is switched on before any listener is attached, so that switch does
    /// not call OnCatChanged. Every later change, on or off, calls it. One switch fires for both
    /// the old and the new toggle, and the m_iCurCat check makes the repeated call return without
    /// rebuilding.
    /// </summary>
    void InitCategoryToggles()
    {
        m_CatToggleGrp = FindElement<ToggleGroup>("cat_grp");
        if (m_CatToggleGrp != null)
        {
            // setup / init
            Toggle[] catToggles = m_CatToggleGrp.gameObject.GetComponentsInChildren<Toggle>();
            if (catToggles[0] != null)
            {
                catToggles[0].isOn = true;
            }
            foreach (Toggle catToggle in catToggles)
            {
                catToggle.onValueChanged.AddListener(
                    (a) => { OnCatChanged(); }
                );
            }
        }
    }

    /// <summary>
    /// Dispatches per-frame work by state; only CLOSING, ASSIGN_HORSE and DELAY_OPENCHANCE do
    /// anything here.
    /// </summary>
    public override void OnUpdate()
    {
        base.OnUpdate();
        switch (m_eState)
        {
            // The state becomes CLOSED before RemoveLogic, so a further update in this frame does
            // nothing.
            case eASSIGN_STATE.STATE_CLOSING:
                ChangeState(eASSIGN_STATE.STATE_CLOSED);
                CLogicManager.Instance.RemoveLogic(this);
                break;

            case eASSIGN_STATE.STATE_CLOSED:
            case eASSIGN_STATE.STATE_OPEN:
                break;
            
            // While the pointer is held, the overlay follows it: the screen point is mapped to
            // canvas-local coordinates through the canvas camera, then back to world space. On
            // release OnDropHorse(false) runs once; if it waits for an overjump result, the state
            // stays ASSIGN_HORSE with the await flag set until the callback.
            case eASSIGN_STATE.STATE_ASSIGN_HORSE:
                if (m_HorseDrag.HorseOverlay != null && !m_bAwaitingOverjumpResult)
                {
                    if (CInputManager.Instance.InputClick)
                    {
                        Vector3 pos = Input.mousePosition;

                        Vector2 screenPoint;
                        RectTransformUtility.ScreenPointToLocalPointInRectangle(m_Canvas.transform as RectTransform, Input.mousePosition, m_Canvas.worldCamera, out screenPoint);

                        Vector3 worldPosition = m_Canvas.transform.TransformPoint(screenPoint);
                        m_HorseDrag.HorseOverlay.transform.position = worldPosition;
                    }
                    else
                    {
                        OnDropHorse(false);
                    }
                }
                break;

            // The one-update gap lets the frame that disabled the root canvas group finish before
            // the chance screen is created.
            case eASSIGN_STATE.STATE_DELAY_OPENCHANCE:
                ChangeState(eASSIGN_STATE.STATE_OPENCHANCE);
                break;
            
			case eASSIGN_STATE.STATE_OPENCHANCE:
				break;
        }
    }

    /// <summary>
    /// A release on a horse button counts as a click only if the pointer moved at most 10 pixels
    /// since PointerDown. Example: down at (100,200) and release at (100,215) gives a distance of
    /// 15, so the release is dropped and treated as a drag or scroll.
    /// </summary>
    public override void OnUGuiButtonReleased( Selectable _Button, string _EventIdentifier )
    {
        base.OnUGuiButtonReleased(_Button, _EventIdentifier);

        if (_EventIdentifier.StartsWith(prefix))
        {
            if ((Input.mousePosition - m_vPointerDownPos).magnitude > 10)
            {
                return;
            }
        }

        HandleButtonInput(_Button, _EventIdentifier);
    }

    private Vector3 m_vPointerDownPos = Vector3.zero;
    /// <summary>
    /// Records the pointer-down position for horse buttons while the screen is OPEN, as the
    /// reference point for the click-distance test on release.
    /// </summary>
    public override void OnUGuiEvent( UnityEngine.EventSystems.EventTriggerType _EventType, Selectable _Button )
    {
        base.OnUGuiEvent(_EventType, _Button);
        switch (_EventType)
        {
            case UnityEngine.EventSystems.EventTriggerType.PointerDown:
                if (_Button.name.StartsWith(prefix) && m_eState == eASSIGN_STATE.STATE_OPEN)
                {
                    int uid = Convert.ToInt32(_Button.name.Split('_')[1]);
                    m_vPointerDownPos = Input.mousePosition;
                }
                break;
        }
    }

    /// <summary>
    /// Returns the IsRunningModeShown result of the list entry holding this horse, or false for a
    /// null horse or one not in the list. The refresh flag is reset on every call and is set only
    /// for a found horse.
    /// </summary>
    private bool CheckHorseRunningMode(CEntityHorse _horse)
    {
        // by default, set refresh output to false;
        m_bRefreshListAfterOverjumpFailed = false;
        
        // check if this horse selection is illegal
        if (_horse == null)
        {
            return false;
        }

        // iterate through list to find the horse and check the running mode of it
        foreach (CAssignHorseObject b in m_EntryObjects)
        {
            if (b.horse == _horse)
            {
                // note: if the horse was found, but its a virtual birthday horse, we get to the list refresh later on
                // so, the first thing we check here, we must ask the horse whether its a virtual bdhorse, 
                // and IF this case applies (virtual bdhorse), then we set the output to "true"
                m_bRefreshListAfterOverjumpFailed = b.horse.IsVirtualBirthdayWish;

                // this is, if the horse was found, the result of the later checks will already be returned as the function output
                return b.IsRunningModeShown();
            }
        }

        // this is, if the horse was not found - so no matches
        return false;
    }

    /// <summary>
    /// Starts a drag from a list entry. The UID comes from the identifier "horse_&lt;uid&gt;":
    /// splitting "horse_42" on '_' gives "42", which becomes 42. The overlay is a disabled copy of
    /// the horse's visual, placed at the origin of HorseDest with a fixed scale of 15 and a fixed
    /// rotation.
    /// </summary>
    public override void OnUGuiButtonEvent( UnityEngine.EventSystems.EventTriggerType _EventType, Selectable _Button, string _EventIdentifier )
    {
        base.OnUGuiButtonEvent(_EventType, _Button, _EventIdentifier);
        switch (_EventType)
        {
            case UnityEngine.EventSystems.EventTriggerType.InitializePotentialDrag:
                if ( _Button.interactable == true && _EventIdentifier.StartsWith(prefix) && m_eState == eASSIGN_STATE.STATE_OPEN)
                {
                    CAudioManager.Instance.Play("sfx_building_drag_move_pick"); 
                    int uid = Convert.ToInt32(_EventIdentifier.Split('_')[1]);
                    CEntityHorse horse = CEntityManager.Instance.GetEntityByUID(uid) as CEntityHorse;
                    if (horse != null)
                    {
                        ChangeState(eASSIGN_STATE.STATE_ASSIGN_HORSE);
                        CGuiHandler.Instance.Mode = CGuiHandler.MODE.DRAG_BREEDING_HORSE;
                        // Any overlay left from an earlier drag is destroyed before the new one is
                        // assigned.
                        m_HorseDrag.DestroyOverlay(true);
                        m_HorseDrag.HorseOverlay = horse.VisualCharacter.InstantiateDisabled();
                        m_HorseDrag.HorseEntity = horse;

                        if (m_HorseDrag.HorseOverlay)
                        {
                            m_HorseDrag.HorseOverlay.ApplyDragShader(true);
                        }
                        m_HorseDrag.HorseOverlay.ApplyGuiEventBreedingDragSettings();
                        m_HorseDrag.HorseOverlay.transform.parent = m_HorseDest.transform;
                        m_HorseDrag.HorseOverlay.transform.localPosition = Vector3.zero;
                        m_HorseDrag.HorseOverlay.transform.localScale = new Vector3(15, 15, 15);
                        m_HorseDrag.HorseOverlay.transform.rotation = Quaternion.identity;
                        m_HorseDrag.HorseOverlay.transform.localRotation = Quaternion.EulerAngles(new Vector3(0.0f, 2.355f, 0.0f));
                    }
                }
                break;
        }
    }

    #region EVENT HANDLER

    /// <summary>
    /// Maps button identifiers to actions; horse buttons come last because they match by prefix
    /// rather than by exact name.
    /// </summary>
    void HandleButtonInput(Selectable _Button, string _EventIdentifier)
    {
        if (_EventIdentifier == "btn_close")
        {
            ChangeState(eASSIGN_STATE.STATE_CLOSING);
        }
        else if (_EventIdentifier == "btn_InOut_F")
        {
            m_MoveInfoFemale.Toggle( );
        }
        else if (_EventIdentifier == "btn_InOut_M")
        {
            m_MoveInfoMale.Toggle();
        }
		else if (_EventIdentifier == "btn_Lexikon")
		{
			m_HelpLexikon.SetActive(true);
		}
		else if( _EventIdentifier == "BtnCloseLexicon" )
		{
			m_HelpLexikon.SetActive( false );
		}
        else if (_EventIdentifier == "btn_BreedingTut")
        {
            m_HelpTutorial.SetActive(true);
        }
        else if (_EventIdentifier == "BtnCloseTutorial")
        {
            m_HelpTutorial.SetActive(false);
        }
        else if (_EventIdentifier == "btn_BuyHorse")
        {
            // The shop opens only from OPEN, and this screen removes its own logic before the
            // combined shop GUI is opened.
            if (m_eState == eASSIGN_STATE.STATE_OPEN)
            {
                // close this gui
                CLogicManager.Instance.RemoveLogic(this);
                // open buy horse shop gui
                CCombinedGuiParams _Param = new CCombinedGuiParams();
                _Param.InitOpenHorseShop(false);
                CCombinedGui.OpenCombinedGui(_Param);
            }            
        }
		else if (_EventIdentifier == "btn_BuyParts")
		{
            // Buying needs both slots filled. The dialog gets m_CostTable as set by the last
            // UpdateBreedingCost, and BuyChainResultCallback sets the GUI mode back once the
            // dialog finishes.
            if (m_HorseFemale.HorseEntity != null && m_HorseMale.HorseEntity != null)
            {
                CDialogHelper.HandleBuyChain(CDialogHelper.eBUYCHAIN_PREASK_METHOD.RC_ASK,
                                        803103, -1, m_CostTable, null, BuyChainResultCallback);
                CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.BUYSELL_BREEDING_HORSE);
            }
		}
        else if (_EventIdentifier.StartsWith(prefix))
        {
            int uid = Convert.ToInt32(_Button.name.Split('_')[1]);
            CEntityHorse horse = CEntityManager.Instance.GetEntityByUID(uid) as CEntityHorse;
            if (horse != null)
            {
                ChangeState(eASSIGN_STATE.STATE_ASSIGN_HORSE);
                CGuiHandler.Instance.Mode = CGuiHandler.MODE.DRAG_BREEDING_HORSE;
                m_HorseDrag.DestroyOverlay(true);
                m_HorseDrag.HorseOverlay = horse.VisualCharacter.InstantiateDisabled();
                m_HorseDrag.HorseEntity = horse;

                if (m_HorseDrag.HorseOverlay)
                {
                    m_HorseDrag.HorseOverlay.ApplyDragShader(true);
                }
                m_HorseDrag.HorseOverlay.ApplyGuiEventBreedingDragSettings();
                m_HorseDrag.HorseOverlay.transform.parent = m_HorseDest.transform;
                m_HorseDrag.HorseOverlay.transform.localPosition = Vector3.zero;
                m_HorseDrag.HorseOverlay.transform.localScale = new Vector3(15, 15, 15);
                m_HorseDrag.HorseOverlay.transform.rotation = Quaternion.identity;
                m_HorseDrag.HorseOverlay.transform.localRotation = Quaternion.EulerAngles(new Vector3(0.0f, 2.355f, 0.0f));
                
				m_HorseDrag.HorseOverlay.gameObject.SetActive( false );

                OnDropHorse(true);
            }
        }
    }
    #endregion

    #region GUI HANDLING
    /// <summary>
    /// List buttons are renamed to this prefix plus the horse UID, and all three UID parsers split
    /// on '_' and take the second part.
    /// </summary>
    private const string prefix = "horse_";

    /// <summary>
    /// Looks up the fixed GUI parts and sets their start visibility: shop button, both help panels
    /// and the male sidebar border hidden. The tutorial opens only for a breedhouse destination
    /// whose quest trigger is set. A missing CGuiObjectMover on either info panel throws
    /// GameConfigException, stopping OnStart before the list is built.
    /// </summary>
    void InitGuiObjects()
    {
        m_OpenHorseShop = FindElement<Button>("btn_BuyHorse", true);
        m_OpenHorseShop.gameObject.SetActive(false);

        m_HelpLexikon = FindTransform("Panel_BreedingLexikon", true).gameObject;
        m_HelpLexikon.SetActive(false);
        m_HelpTutorial = FindTransform("BreedingTutorial", true).gameObject;
        m_HelpTutorial.SetActive(false);
        CEntityBreedhouse breedingBuilding;
        if (m_Params.m_DestinationBuilding is CEntityBreedhouse)
        {
            breedingBuilding = m_Params.m_DestinationBuilding as CEntityBreedhouse;
            m_HelpTutorial.SetActive(CQuestTriggers.Instance.CheckTriggered("ShowGUI\\FirstBreed"));
        }

        m_HorseDest = GameObject.Find("HorseDest").gameObject;

        m_MoveInfoFemale = FindElement<Image>("info_female", true).GetComponent<CGuiObjectMover>();
        if (null == m_MoveInfoFemale) { throw new GameConfigException("info_female has no CGuiObjectMover-Component!"); }
        m_MoveInfoMale = FindElement<Image>("info_male", true).GetComponent<CGuiObjectMover>();
        if (null == m_MoveInfoMale) { throw new GameConfigException("info_male has no CGuiObjectMover-Component!"); }

        m_SidebarImages[0] = FindTransform("img_shopBorder_female", true).gameObject;
        m_SidebarImages[1] = FindTransform("img_shopBorder_male", true).gameObject;
        m_SidebarImages[1].SetActive(false);

        m_HorseDropZoneFemale = FindTransform("HorseDropFemale", true);
        m_HorseDropZoneMale = FindTransform("HorseDropMale", true);

		m_HorseDropFemale.Initialize( this, "Female" );
		m_HorseDropFemale.InitializeNameInRootObject( "txt_BLDNAME" );
		
		m_HorseDropMale.Initialize( this, "Male" );
		m_HorseDropMale.InitializeNameInRootObject( "txt_BLDNAME" );

        m_HorseInfoFemale.InitializeData(this, "info_female", true);
		m_HorseInfoFemale.InitializeNameInRootObject( "txt_BLDNAME" );
		
		m_HorseInfoMale.InitializeData(this, "info_male", false);
		m_HorseInfoMale.InitializeNameInRootObject( "txt_BLDNAME" );
        
		m_CostList = CUnityUtils.FindScript<CCMonoBehaviour.CGuiResourceList>(GuiScreens[0].gameObject, "OverallPartCostList", true);
        // Placeholder VC row of amount 0 so one cost icon shows before any horse is dropped;
        // UpdateBreedingCost later replaces the whole table.
        CResourceTable.CTableRow RCCostRow = new CResourceTable.CTableRow(CRTypes.EResourceType.VC, 0);
		m_CostTable.AddRow( RCCostRow );
        for (int i = 0; i < m_CostTable.GetNumRows(); i++)
		{
			m_CostList.AddResourceIcon( m_CostTable.GetRow(i) );
		}
    }

    /// <summary>
    /// Returns to OPEN, which also sets the GUI mode back to ASSIGN_BREEDING_HORSES.
    /// </summary>
    public void Show()
    {
        ChangeState( eASSIGN_STATE.STATE_OPEN );
    }

    /// <summary>
    /// Runs a state's entry side effects and then stores the state. Switching to the current state
    /// does nothing, so entry actions run once per transition. If the OPENCHANCE entry throws,
    /// m_eState keeps its previous value.
    /// </summary>
    void ChangeState( eASSIGN_STATE _state )
    {
        if (m_eState == _state)
            return;

        switch (_state)
        {
            case eASSIGN_STATE.STATE_CLOSING:
                break;
            case eASSIGN_STATE.STATE_CLOSED:
                break;
            case eASSIGN_STATE.STATE_OPEN:
                CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.ASSIGN_BREEDING_HORSES);
                break;
            case eASSIGN_STATE.STATE_ASSIGN_HORSE:
                break;

            // Disabling the root canvas group blocks all input on this screen while the chance
            // screen is being prepared.
            case eASSIGN_STATE.STATE_DELAY_OPENCHANCE:
                SetRootCanvasGroupInteractable(false);
                break;

            // Needs a breedhouse destination and horses in both slots, as assured by the buy
            // check. Both parents start their cooldown, then BreedHorse is called with indices 0,
            // 1 and 2, giving three results that are passed to a new CBreedingChance logic with
            // this screen as parent.
            case eASSIGN_STATE.STATE_OPENCHANCE:
                CBreedingChanceParams params_ = new CBreedingChanceParams();
                params_.m_ParentLogic = this;
                params_.m_BreedList = new List<CBreededHorse>();
                params_.m_BreedHouse = m_Params.m_DestinationBuilding as CEntityBreedhouse;
                if (null == params_.m_BreedHouse)
                {
                    throw new GameConfigException("Destination building is not the Breeding House!");
                }
				
				m_HorseMale.HorseEntity.StartCooldown();
				m_HorseFemale.HorseEntity.StartCooldown();

                for (int i = 0; i < 3; i++)
                {
                    CBreededHorse horse = CStaticDataManager.Instance.GetHorseParamManager().GetBreedingParameters().BreedHorse(m_HorseMale.HorseEntity, m_HorseFemale.HorseEntity, i);

                    params_.m_BreedList.Add(horse);
                }

                CBreedingChance chance = CLogicManager.Instance.AddLogic<CBreedingChance>(params_);
                break;

        }

        m_eState = _state;
    }

    /// <summary>
    /// Wish changes are ignored once the chance states begin; otherwise only the row whose horse
    /// owns the changed wish is refreshed.
    /// </summary>
    void OnHorseWishChanged( CCharacterWish _wish )
    {
        if(m_eState == eASSIGN_STATE.STATE_OPENCHANCE || m_eState == eASSIGN_STATE.STATE_DELAY_OPENCHANCE)
		{ 
			return; 
		}
		
        foreach (CAssignHorseObject entry in m_EntryObjects)
        {
            if ( null != entry.horse && entry.horse == _wish.Char)
            {
                entry.Update();
            }
        }
    }

    /// <summary>
    /// Rebuilds the list for catId: 1 lists female non-foals, 2 lists non-female non-foals, and any
    /// other id lists nobody, which shows the shop button. Old rows are destroyed and unsubscribed
    /// first, and sprites are cleared before the rows are destroyed.
    /// </summary>
    private void InitHorsesCat(int catId)
	{
		CAssignHorseObject selectedObj = null;
		
        m_iCurCat = catId;

        // clear entries
        if (m_EntryObjects != null)
        {
            foreach (CAssignHorseObject horseObj in m_EntryObjects)
            {
                if (horseObj.imgHorse != null)
                {
                    horseObj.imgHorse.sprite = null;
                }
                if (horseObj.rootObj != null)
                {
                    GameObject.DestroyImmediate(horseObj.rootObj);
                }
                if (horseObj.horse != null)
                {
                    horseObj.horse.m_OnWishChanged -= OnHorseWishChanged;
                    horseObj.horse = null;
                }
            }
        }
        m_EntryObjects = null;

        int idx = 0;
        for (idx = 0; idx < m_SidebarImages.Length; idx++)
        {
            // Shows only the border whose index + 1 equals catId; for catId 2, index 0 is hidden
            // and index 1 shown.
            m_SidebarImages[idx].SetActive( idx + 1 == catId);
        }


        int horseCount = 0;
        {
            List<CEntityHorse> CharList = new List<CEntityHorse>();
            CCharacterManager.Instance.ForeachCharacter<CEntityHorse>((CEntityHorse horse) =>
            {
                if (horse.CheckPropertyFlag(CRTypes.EHorseProperty.IS_FOAL) == false)
                {
                    if (m_iCurCat == 1 && horse.CheckPropertyFlag(CRTypes.EHorseProperty.IS_FEMALE))
                    {
                        CharList.Add(horse);
                    }
                    else if (m_iCurCat == 2 && !horse.CheckPropertyFlag(CRTypes.EHorseProperty.IS_FEMALE))
                    {
                        CharList.Add(horse);
                    }
                }
            }
            );

            horseCount = CharList.Count;

            // create data
            m_EntryObjects = new List<CAssignHorseObject>(horseCount);
            if (horseCount == 0)
            {
                m_OpenHorseShop.gameObject.SetActive(true);
            }
            else
            {
                m_OpenHorseShop.gameObject.SetActive(false);
            }

            // resize parent control depending on number of horses
            float elementHeight = m_EntryTemplate.GetComponent<RectTransform>().sizeDelta.y;
            // Content height is one row per horse plus 300. Example: row height 100 and 5 horses
            // give 800. The template is moved to y = -50, and clones are placed at -50, -150, -250
            // and so on by subtracting idx2 * elementHeight.
            float requiredHeight = elementHeight * horseCount + 300;
            m_fElementSize = elementHeight;
            RectTransform rt = FindTransform("Content");
            float contentHalfTemplateHeight = (requiredHeight - rt.rect.height) * 0.5f;
            float fStart = contentHalfTemplateHeight + m_EntryTemplate.GetComponent<RectTransform>().sizeDelta.y * 0.5f;		//start with the first entry where half is already visible
            rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, requiredHeight);
            // reset template position
            m_EntryTemplate.transform.localPosition = new Vector3(m_EntryTemplate.transform.localPosition.x, -elementHeight / 2, m_EntryTemplate.transform.localPosition.z);
            Vector3 startpos = m_EntryTemplate.transform.localPosition;

            // copying entries
            int idx2 = 0;
            foreach (CEntityHorse horse in CharList)
            {
                CAssignHorseObject horseObj = new CAssignHorseObject();

                horseObj.param = m_Params;
                horseObj.horse = horse;
                // Each listed horse is subscribed here and unsubscribed when the list is cleared
                // or the screen ends, so each horse has exactly one subscription.
                horseObj.horse.m_OnWishChanged += OnHorseWishChanged;


                // create root GO from template
                horseObj.rootObj = GameObject.Instantiate(m_EntryTemplate);
                // Rows are named "ScrollEntry_" plus the UID, and the button inside is renamed to
                // prefix + UID so the UID parsers can read it back.
                horseObj.rootObj.name = "ScrollEntry_" + horse.uid;
                horseObj.rootObj.transform.SetParent(m_EntryTemplate.transform.parent);
                horseObj.rootObj.transform.localScale = m_EntryTemplate.transform.localScale;
                horseObj.rootObj.transform.localRotation = m_EntryTemplate.transform.localRotation;
                
                // set new pos
                horseObj.rootObj.transform.localPosition = startpos - new Vector3(0, idx2 * elementHeight, 0);

                // set active
                horseObj.rootObj.SetActive(true);
                idx2++;

                // get script references
                horseObj.defaultObj = CUnityUtils.FindScript<RectTransform>(horseObj.rootObj, "Data").gameObject;
                horseObj.runningObj = CUnityUtils.FindScript<RectTransform>(horseObj.rootObj, "Running").gameObject;
                horseObj.blockObj = CUnityUtils.FindScript<RectTransform>(horseObj.rootObj, "Block").gameObject;
                horseObj.selectObj = CUnityUtils.FindScript<RectTransform>(horseObj.rootObj, "Selected").gameObject;


                CEntityDescriptionCharacter description = horseObj.horse.DescriptionContainer.Description as CEntityDescriptionCharacter;

                horseObj.txtHorseName = CUnityUtils.FindScript<Text>(horseObj.rootObj, "txt_BLDNAME");

                horseObj.imgHorse = CUnityUtils.FindScript<Image>(horseObj.rootObj, "img_Horse");
                Sprite renderShot = horseObj.horse.GetAndCacheRenderShot();
                if (renderShot != null)
                {
                    horseObj.imgHorse.sprite = renderShot;
                }
                horseObj.btnHorse = CUnityUtils.FindScript<Button>(horseObj.rootObj, "btn_Horse");
                horseObj.btnHorse.name = prefix + horse.uid;

                horseObj.RegisterHorseButtonEvents(GuiScreens);


                horseObj.imgGender = CUnityUtils.FindScript<Image>(horseObj.rootObj, "Gender");
                horseObj.imgAge = CUnityUtils.FindScript<Image>(horseObj.rootObj, "Age");
                horseObj.txtRace = CUnityUtils.FindScript<Text>(horseObj.rootObj, "txt_RASSE");
                horseObj.txtLevel = CUnityUtils.FindScript<Text>(horseObj.rootObj, "txt_LVL");

                // Fills the fixed-size skill and attribute arrays of the entry from children named
                // "Skill_1", "Skill_2" and so on and "Attrib_1", "Attrib_2" and so on; an
                // attribute that is not found throws GameConfigException.
                for (int i = 1; i <= horseObj.imgProperties.Length; ++i)
                {
                    horseObj.imgPropertiesSkillRoot[i - 1] = CUnityUtils.FindScript<RectTransform>(horseObj.rootObj, "Skill_" + i).gameObject;
                    horseObj.imgProperties[i - 1] = CUnityUtils.FindScript<Image>(horseObj.imgPropertiesSkillRoot[i - 1], "Icon");
                }
                for (int j = 1; j <= horseObj.imgAttribRoot.Length; ++j)
                {
                    GameObject go = CUnityUtils.FindTransform(horseObj.rootObj.transform, "Attrib_" + j).gameObject;
                    if (go != null)
                    {
                        horseObj.imgAttribRoot[j - 1] = go;
                        horseObj.imgAttribHighlight[j - 1] = CUnityUtils.FindScript<Image>(go, "Square_HauptAttribute");
                        horseObj.txtAttrib[j - 1] = CUnityUtils.FindScript<Text>(go, "txt_SKILL");
                    }
                    else
                    {
                        throw new GameConfigException("Cant find obj: Attrib_" + j.ToString());
                    }
                }

                horseObj.wishIcon = CUnityUtils.FindScript<CUGuiWishDisplay>( horseObj.rootObj, "Wish" );

                // update GUI data
                horseObj.Update();

                // A horse already placed in either slot stays highlighted after a category switch,
                // and becomes the scroll target.
                if (m_HorseFemale.HorseEntity != null &&
                    m_HorseFemale.HorseEntity == horse)
                {
                    horseObj.Selected = true;
                    selectedObj = horseObj;
                }
                else if (m_HorseMale.HorseEntity != null &&
                            m_HorseMale.HorseEntity == horse)
                {
                    horseObj.Selected = true;
                    selectedObj = horseObj;
                }

                // finalize                
                m_EntryObjects.Add(horseObj);
            }

            // Sorting comes before scrolling so that the index ScrollTo finds matches the row's
            // new visual position.
            SortEntryObjectsByDefault();
			ScrollTo(selectedObj);
        }
    }

    /// <summary>
    /// Scrolls so the selected row is visible. visible = (height - rowSize) / rowSize and step = 1
    /// / (count - visible). Example: viewport 500 gives height 800 and, with rows of 100, visible =
    /// 7; with 10 rows, step = 1/3, and idx 2 gives 1 - 0.667 = 0.333. With fewer rows than
    /// visible, step is negative and the clamp pins the list to the top.
    /// </summary>
    void ScrollTo(CAssignHorseObject _object)
	{		
        ScrollRect scrollRect = FindElement<ScrollRect>("ScrollElements", true);
        if (null == scrollRect) { return; }

        // With at most one row, or no selected row, the list simply goes to the top.
        if (m_EntryObjects.Count <= 1 || _object == null)
        {
            scrollRect.verticalNormalizedPosition = 1.0f;
            return;
        }

		float height = scrollRect.GetComponent<RectTransform>().sizeDelta.y + 300 - 0;  // initial scrollview.height + 300
        int idx = 0;
        for (int i = 0; i < m_EntryObjects.Count; i++)
        {
            if (m_EntryObjects[i] == _object)
            {
                idx = i;
            }
        }

        float elementsVisible = (height - m_fElementSize) / m_fElementSize;

        float stepSize = 1.0f / (m_EntryObjects.Count - elementsVisible);
        scrollRect.verticalNormalizedPosition = Mathf.Clamp(1.0f - idx * stepSize, 0, 1.0f);
    }

    /// <summary>
    /// Saves the world positions in the old order, sorts, then gives the i-th sorted row the i-th
    /// saved position, so the rows change places on screen without any layout being recomputed.
    /// </summary>
    public void SortEntryObjectsByDefault()
    {
        if (m_EntryObjects.Count <= 1)
        {
            return;
        }

        List<Vector3> posBackup = new List<Vector3>(m_EntryObjects.Count);
        foreach (CAssignHorseObject horseObj in m_EntryObjects)
        {
            posBackup.Add(horseObj.rootObj.transform.position);
        }

        //sort entries
        m_EntryObjects.Sort(SortBreedingObjectByDefault);

        // restore original orientation
        int i = 0;
        foreach (CAssignHorseObject horseObj in m_EntryObjects)
        {
            horseObj.rootObj.transform.position = posBackup[i];
            i++;
        }
    }

    /// <summary>
    /// Orders rows with no visible wish icon first, then unblocked before blocked, then higher
    /// level first, then lower EntityId. Example: levels 5 and 3 give v = 3 - 5 = -2, so the level
    /// 5 horse comes first. The final EntityId test keeps the order stable between equal rows.
    /// </summary>
    static int SortBreedingObjectByDefault(CAssignHorseObject a, CAssignHorseObject b)
    {
		int xBlockedInt = a.blockObj.activeInHierarchy ? 1 : 0;
		int yBlockedInt = b.blockObj.activeInHierarchy ? 1 : 0;

        int xWishInt = 0;
        if (a.wishIcon != null)
        {
            xWishInt = a.wishIcon.gameObject.activeInHierarchy ? 1 : 0;
        }
        int yWishInt = 0;
        if (b.wishIcon != null)
        {
            yWishInt = b.wishIcon.gameObject.activeInHierarchy ? 1 : 0;
        }

        int vv = xWishInt - yWishInt;
        if (vv != 0)
        {
            return vv;
		}
		
        int v = xBlockedInt - yBlockedInt;
        if (v != 0)
        {
            return v;
        }

        v = b.horse.Level - a.horse.Level;
        if (v != 0)
        {
            return v;
        }

        return a.horse.EntityId - b.horse.EntityId;
    }

	/// <summary>
	/// Reads the first active toggle; a name such as "btnCAT_2" splits to "2", which selects the
	/// male list. The same category returns early; otherwise the state is set to OPEN before the
	/// list is rebuilt.
	/// </summary>
	public void OnCatChanged()
	{
        if (m_CatToggleGrp == null)
        {
            return;
        }
        
        IEnumerator<Toggle> enumToggle = m_CatToggleGrp.ActiveToggles().GetEnumerator();
        enumToggle.MoveNext();
        Toggle toggle = enumToggle.Current;

        if (toggle.name.StartsWith("btnCAT_"))
        {
            int catId = Convert.ToInt32(toggle.name.Split('_')[1]);
            if (m_iCurCat == catId)
            {
                return;
            }
			
			eASSIGN_STATE oldState = m_eState;
			ChangeState(eASSIGN_STATE.STATE_OPEN);
            InitHorsesCat(catId);
        }
    }

    /// <summary>
    /// The dragged horse's gender picks the drop zone. The mouse is mapped into the zone's local
    /// space and tested against its rect, and a list click (true) skips that test. A hit either
    /// waits for the overjump callback, when the row shows running mode, or completes at once
    /// through OnHandleOverjumpResult(true).
    /// </summary>
    public void OnDropHorse(bool _bDropOnListClick)
    {
        bool horseDropped = false;

        if (m_HorseDrag.HorseEntity != null)
        {
            if (m_HorseDrag.HorseEntity.CheckPropertyFlag(CRTypes.EHorseProperty.IS_FEMALE))
            {
                if (m_HorseDropZoneFemale != null)
                {
                    Vector2 screenPoint;
                    RectTransformUtility.ScreenPointToLocalPointInRectangle(m_HorseDropZoneFemale, Input.mousePosition, m_Canvas.worldCamera, out screenPoint);
                    if (m_HorseDropZoneFemale.rect.Contains(screenPoint) || _bDropOnListClick)
                    {
                        horseDropped = true;

                        if (CheckHorseRunningMode(m_HorseDrag.HorseEntity))
                        {
                            m_bAwaitingOverjumpResult = true;
                            m_HorseDrag.HorseEntity.HandleOverjumpWishOrFinishCurrentAction(OnHandleOverjumpResult);
                        }
                        else
                        {
                            OnHandleOverjumpResult(true);
                        }
                    }
                }
            }
            else
            {
                if (m_HorseDropZoneMale != null)
                {
                    Vector2 screenPoint;
                    RectTransformUtility.ScreenPointToLocalPointInRectangle(m_HorseDropZoneMale, Input.mousePosition, m_Canvas.worldCamera, out screenPoint);
                    if (m_HorseDropZoneMale.rect.Contains(screenPoint) || _bDropOnListClick)
                    {
                        horseDropped = true;

                        if (CheckHorseRunningMode(m_HorseDrag.HorseEntity))
                        {
                            m_bAwaitingOverjumpResult = true;
                            m_HorseDrag.HorseEntity.HandleOverjumpWishOrFinishCurrentAction(OnHandleOverjumpResult);
                        }
                        else
                        {
                            OnHandleOverjumpResult(true);
                        }
                    }
                }
            }
        }

        // A miss plays the failed drop sound, discards the overlay and clears the drag data, and
        // goes back to OPEN; a hit leaves all this to OnHandleOverjumpResult.
        if (!horseDropped && m_HorseDrag.HorseEntity != null)
        {
            m_HorseDrag.HorseEntity.PlayDropSound(horseDropped);
        }

        if (!horseDropped)
        {
            m_HorseDrag.DestroyOverlay(false);
            m_HorseDrag.SetToNull();
            ChangeState(eASSIGN_STATE.STATE_OPEN);
        }
    }

    /// <summary>
    /// This method is called after a while, because the horse which we currently requested the running mode for
    /// should finish the running mode before we actually drop him in the target slot
    /// </summary>
    public void OnHandleOverjumpResult(bool _result)
    {
        // Clearing the await flag first lets OnUpdate handle input again once this result is
        // applied.
        m_bAwaitingOverjumpResult = false;
        CAssignHorseObject selectObj = null;

        // On success the hidden overlay from a list click is shown again, the drag shader is
        // removed, and the drag data is copied into the gender slot. Wish production is turned off
        // for the placed horse, and only its row stays selected in the list. The drag holder is
        // then cleared without destroying the overlay that the slot now shows.
        if (_result)
        {
            if (m_HorseDrag.HorseEntity == null)
            {
                // this must never happen
                CDralaviaDebug.LogError("Invalid drop while entity is null");
            }
            else if (m_HorseDrag.HorseEntity.CheckPropertyFlag(CRTypes.EHorseProperty.IS_FEMALE))
            {
                m_HorseDrag.HorseOverlay.gameObject.SetActive(true);
                m_HorseDrag.HorseEntity.PlayDropSound(true);

                if (m_HorseDrag.HorseOverlay != null)
                {
                    m_HorseDrag.HorseOverlay.ApplyDragShader(false);
                }
                m_HorseFemale.CopyFrom(m_HorseDrag, true);
                m_HorseDrag.HorseEntity.WishProducerAllowed = false;
                m_HorseDropFemale.DoDrop(m_HorseFemale.HorseOverlay );
                m_HorseDropFemale.SetNameFrom(m_HorseFemale.HorseEntity);
                m_HorseInfoFemale.DoDrop( m_HorseFemale.HorseEntity );

                if (m_EntryObjects.Count > 0)
                {
                    foreach (CAssignHorseObject b in m_EntryObjects)
                    {
                        if (b.horse == m_HorseDrag.HorseEntity)
                        {
							selectObj = b;
                            b.Update();
                            b.Selected = true;
                        }
                        else
                        {
                            b.Selected = false;
                        }
                    }
                }
            }
            else
            {
                m_HorseDrag.HorseOverlay.gameObject.SetActive(true);
                m_HorseDrag.HorseEntity.PlayDropSound(true);

                if (m_HorseDrag.HorseOverlay != null)
                {
                    m_HorseDrag.HorseOverlay.ApplyDragShader(false);
                }
                m_HorseMale.CopyFrom(m_HorseDrag, true);
                m_HorseDrag.HorseEntity.WishProducerAllowed = false;
                m_HorseDropMale.DoDrop(m_HorseMale.HorseOverlay );
                m_HorseDropMale.SetNameFrom(m_HorseMale.HorseEntity);
                m_HorseInfoMale.DoDrop( m_HorseMale.HorseEntity );
                if (m_EntryObjects.Count > 0)
                {
                    foreach (CAssignHorseObject b in m_EntryObjects)
                    {
                        if (b.horse == m_HorseDrag.HorseEntity)
                        {
							selectObj = b;
                            b.Update();
                            b.Selected = true;
                        }
                        else
                        {
                            b.Selected = false;
                        }
                    }
                }
            }
            m_HorseDrag.SetToNull();
            ChangeState(eASSIGN_STATE.STATE_OPEN);
        }
        else
        {
            // On failure the overlay is discarded; if the horse had a virtual birthday wish, the
            // current category is rebuilt so its row shows the horse's new data.
            m_HorseDrag.DestroyOverlay(false);
            m_HorseDrag.SetToNull();
            ChangeState(eASSIGN_STATE.STATE_OPEN);

            if (m_bRefreshListAfterOverjumpFailed)
            {
                m_bRefreshListAfterOverjumpFailed = false;
                InitHorsesCat(m_iCurCat);
            }
        }

        // update breeding cost table
        UpdateBreedingCost();
    }

    /// <summary>
    /// Exposes the building from the params; used by code outside this class.
    /// </summary>
    public CEntityStationaryWithSlots GetDestinationBuilding()
    {
        return m_Params.m_DestinationBuilding;
    }

    /// <summary>
    /// Returns the source character as a CEntityHuman, or null when it has another type.
    /// </summary>
    public CEntityHuman GetSourceCharacter()
    {
        return m_Params.m_SourceCharacter as CEntityHuman;
    }

    /// <summary>
    /// Clears the icons, asks the breeding parameters for a new cost table for the breedhouse and
    /// the current female and male (either may still be null), then adds one icon per row. The new
    /// table replaces m_CostTable, which the buy chain later uses.
    /// </summary>
    void UpdateBreedingCost()
    {
		m_CostList.ClearResourceList();

        // recreate dynamic cost
        CHorseBreedingParameters breedingParameters = CStaticDataManager.Instance.GetHorseParamManager().GetBreedingParameters();
        m_CostTable = breedingParameters.CalcCost(m_Params.m_DestinationBuilding as CEntityBreedhouse, m_HorseFemale.HorseEntity, m_HorseMale.HorseEntity);
        for (int i = 0; i < m_CostTable.GetNumRows(); i++)
		{
			m_CostList.AddResourceIcon( m_CostTable.GetRow(i) );
		}
    }

	/// <summary>
	/// On confirm, the cost table carried by the dialog params is consumed with a REASON_BREEDING
	/// KPI record, and the state moves to DELAY_OPENCHANCE; on cancel it only logs. Either way the
	/// GUI mode set before the dialog opened is switched back.
	/// </summary>
	void BuyChainResultCallback(CDialogResult result)
	{
		if(result.m_bOk)
		{
			//Currently we only have cost in Coins.
			CResourceKPI breedingCost = new CResourceKPI( EKPIReason.REASON_BREEDING, -1, -1 );
			CPlayerManager.Instance.ConsumeResources( (result.m_DialogParams as CBuyDialogParams).m_CostTable, breedingCost ); 
			
			ChangeState(eASSIGN_STATE.STATE_DELAY_OPENCHANCE);
		}
		else
		{
			CDralaviaDebug.Log("BREEDING FAILED OR ABBORT");
		}
		CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.ASSIGN_BREEDING_HORSES);
	}
    #endregion
}
