/*
 * Builds and runs the radial menu that opens over a selected building. The parameter object
 * carries the entity and one visibility flag per radial button, indexed by the enum with
 * NUM_BUTTONS as the array size. On start the menu switches the GUI mode, pins itself to the
 * entity visual, listens for camera scrolling and places each visible button into numbered slots.
 * Later, a click outside the GUI, any global button release or a button press closes it through
 * Destroy and returns to default mode, and the pressed button may then open the matching shop,
 * move or assignment view.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class CBuildingHUDMainParam : CLogicParams
{
    public CEntityStationary m_Entity;
    /// <summary>
    /// Every flag starts false; AddButton turns one on by its enum value.
    /// </summary>
    public bool[] m_VisibleButtons = new bool[(int)EBuildingRadialButton.NUM_BUTTONS];

    public CBuildingHUDMainParam(CEntityStationary _entity)
    {
        this.m_Entity = _entity;
    }

    public void AddButton(EBuildingRadialButton _button)
    {
        m_VisibleButtons[(int)_button] = true;
    }
    
    /// <summary>
    /// Clears every flag except those of UNDEFINED, NUM_BUTTONS and MOVE, so afterwards only MOVE
    /// or UNDEFINED can still be set.
    /// </summary>
    public void FilterOutNonValidConstructionButtons()
    {
        var btns = Enum.GetValues(typeof(EBuildingRadialButton));
        foreach(EBuildingRadialButton element in btns)
        {
            switch(element)
            {
                case EBuildingRadialButton.UNDEFINED:
                case EBuildingRadialButton.NUM_BUTTONS:
                case EBuildingRadialButton.MOVE:
                continue;
            }
            m_VisibleButtons[(int)element] = false;
        }
        
    }

    public bool HasButtonSet()
    {
        // Scans all flags from index 0, so a set UNDEFINED flag also counts.
        for (int i = 0; i < (int)EBuildingRadialButton.NUM_BUTTONS; ++i )
        {
            if (m_VisibleButtons[i])
                return true;
        }
        return false;
    }

}
/// <summary>
/// The circular building menu.
/// Intitates specific building options by calling member functions.
/// </summary>
public class CBuildingHUDMain : CGuiLogicBase
{
    /// <summary>
    /// Visible buttons are placed into scene slots named "1" to "5".
    /// </summary>
    public const int NUM_BUTTON_SLOTS = 5;

    private CBuildingHUDMainParam m_Params;
    private RectTransform[] m_buttonSlots = new RectTransform[NUM_BUTTON_SLOTS];

    public CBuildingHUDMain() : base()
    {
        base.GuiScene = "BuildingHUDMain";
        IsPopup = false;
    }

    public override void OnParams(CLogicParams _Params)
    {
        base.OnParams(_Params);
        m_Params = _Params as CBuildingHUDMainParam;
    }

    public override void OnStart()
    {
        // This registration makes any global button release close the menu through
        // OnUGuiGlobalButtonReleased.
        CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.SHOW_RADIALMENU);
        RegisterToGlobalButtonReleasedRecieverList();
        CIsoPositionSyncer syncer = this.FindTransform("DialogRoot", true).GetComponent<CIsoPositionSyncer>();
        syncer.SyncToVisual = m_Params.m_Entity.Visual;

        var cam = CCamera2DSmooth.Instance;
        // Subscribed here and removed in OnEnd; the handler only records that the camera scrolled.
        cam.OnScrollMove += OnScrollMove;


        for (int i = 0; i < NUM_BUTTON_SLOTS; ++i)
        {
            string slot = (i + 1).ToString();
            m_buttonSlots[i] = FindTransform(slot, true);
        }
        SetupButtons();

        base.OnStart();
    }


    public void SetupButtons()
    {        
        int buttonsAdded = 0;
        // Buttons from MOVE up to NUM_BUTTONS are looked up as btn_ plus the enum name. Each
        // visible button takes the next free slot in enum order, so at most five flags may be set.
        // Example: with MOVE and SHOP set, MOVE, the loop's first value, takes slot 1 and SHOP
        // takes slot 2.
        for (EBuildingRadialButton i = EBuildingRadialButton.MOVE; i < EBuildingRadialButton.NUM_BUTTONS; ++i)
        {
            string name = "btn_" + i.ToString();
            Button btn = FindElement<Button>(name, true);

            bool isActive = m_Params.m_VisibleButtons[(int)i];

            if (isActive)
            {
                btn.transform.SetParent(m_buttonSlots[buttonsAdded], false);
                btn.transform.localPosition = new Vector3(0, 0);
                btn.transform.localEulerAngles = new Vector3(0, 0);
                btn.transform.localScale = new Vector3(1, 1);
                buttonsAdded++;
            }

            // Quest triggers can still hide SHOP and HORSEMOVE after the flag check, and the slot
            // taken above is then left empty.
            switch (i)
            {
                case EBuildingRadialButton.SHOP:
                    isActive = isActive && !CQuestTriggers.Instance.CheckTriggered("ShowGUI\\HideBuildingShop");
                    break;
                case EBuildingRadialButton.HORSEMOVE:
                    isActive = isActive && !CQuestTriggers.Instance.CheckTriggered("ShowGUI\\HideHorseMove");
                    break;
            }
            if(i == EBuildingRadialButton.SHOP)
            {
                if(isActive)
                {
                    bool hasNewStats = false;
                    //Bei jeder der 5 Kategorien schauen ob irgendein shop-Objekt neu ist (dann rot machen)
                    for (int n = 0; n < 5; n++) {
                        string cat = CCombinedGuiBuildingUpgradeShopComponent.GetCategoryStringId(n + 1);
                        HashSet<int> newUnlocked = CSingleton<CShopDataCache>.GetInstance().GetNewUnlockedBuildingPartsOfCategory(cat, m_Params.m_Entity.EntityId);
                        if (newUnlocked.Count > 0)
                        {
                            hasNewStats = true;
                            break;
                        }
                    }
                    RectTransform tcmNew = FindTransform("Icon_New_Upgrade", true);
                    tcmNew.gameObject.SetActive(hasNewStats);
                }
            }

            btn.gameObject.SetActive(isActive);
            btn.interactable = isActive;
        }
    }

    public override void OnEnd()
    {
        CCamera2DSmooth cam = CCamera2DSmooth.Instance;
        cam.OnScrollMove -= OnScrollMove;

        base.OnEnd();
    }

    public bool Destroy()
    {
        // Refuses before start and screen init, returning false so callers can tell that nothing
        // was removed.
        if(!m_bStarted || !m_bScreenInit)
        {
            return false;
        }
        CLogicManager.Instance.RemoveLogic(this);
        return true;
    }

    bool m_bIsScrolling = false;
    public void OnScrollMove()
    {
        m_bIsScrolling = true;
    }

    public override void PostUpdate()
    {
        base.PostUpdate();

        // Only a click release outside any GUI element, with no scroll since the last release and
        // while selection changes are allowed, closes the menu.
        bool bOverGUI = CSelectionManager.IsPointerOverGameObject();


        if (CInputManager.Instance.InputClickUp)
        {
            if (!bOverGUI && !m_bIsScrolling && CSelectionManager.Instance.IsSelectionChangeAllowed)
            {
                CGuiHandler.Instance.ChangeMode( CGuiHandler.MODE.DEFAULT );                
                Destroy();
            }

            // Reset on every release, so one scroll suppresses closing for the next release only.
            m_bIsScrolling = false;            
        }
    }

    public override void OnUGuiGlobalButtonReleased(Selectable _Button, string _EventIdentifier)
    {
        base.OnUGuiGlobalButtonReleased(_Button, _EventIdentifier);
        CGuiHandler.Instance.ChangeMode( CGuiHandler.MODE.DEFAULT );        
        Destroy();
    }

    public override void OnUGuiButtonReleased(Selectable _Button, string _EventIdentifier)
    {
        base.OnUGuiButtonReleased(_Button, _EventIdentifier);
        if (_EventIdentifier == "btn_ABBORT")
        {
            CGuiHandler.Instance.ChangeMode( CGuiHandler.MODE.DEFAULT );
            Destroy();
        }
        else if (_EventIdentifier == "btn_INFO")
        {
            CGuiHandler.Instance.ChangeMode( CGuiHandler.MODE.DEFAULT );
            // The menu is destroyed before the follow-up view opens; m_Params is still read
            // afterwards.
            Destroy();
            CEntityBuilding ent = m_Params.m_Entity as CEntityBuilding;
            if(ent != null)
            {
                ent.ShowBuildingInfoMenu();
            }        
        }
        else if (_EventIdentifier == "btn_SHOP")
        {
            CGuiHandler.Instance.ChangeMode( CGuiHandler.MODE.DEFAULT );            
            Destroy();
            CEntityBuilding ent = m_Params.m_Entity as CEntityBuilding;
            if(ent != null)
            {
                ent.ShowBuildingPartShop(-1);
            }
        }else if(_EventIdentifier == "btn_MOVE")
        {
            // Unmoveable entities stay put unless level design mode is on, and the menu then stays
            // open.
            if (m_Params.m_Entity is CEntityUnmoveable && !CEntityManager.Instance.LevelDesignModeEnabled)
                return;
            Destroy();
            CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.MOVE_BUILDING);
            CSelectionManager.Instance.SelectEntity(m_Params.m_Entity, true); //keep radialMenu
        }
        else if(_EventIdentifier == "btn_RECEPTION")
        {
            // The reception opens only for the main building.
            if(m_Params.m_Entity is CEntityMainBuilding)
            {
                Destroy();
                var param = new CCombinedGuiParams();
                param.InitOpenReception();
                CCombinedGui.OpenCombinedGui(param);
            }
        }
        else if(_EventIdentifier == "btn_HORSEBUY")
        {
            if (m_Params.m_Entity is CEntityStable)
            {
                Destroy();

                // While the first-breed trigger is set, the shop is not opened; an instant
                // localized error message is shown with a display time of 3 instead.
                if (CQuestTriggers.Instance.CheckTriggered(@"ShowGUI\FirstBreed"))
                {
                    var msg = new CMessageHUDObject();
                    msg.Style = MessageHUDStyle.MessageBoxError;
                    msg.Type = MessageHUDType.INSTANT;
                    msg.DisplayTime = 3;
                    msg.Message = CDralaviaLocaManager.GetInstance().Get(40105);
                    CMessageHUD.Instance.DisplayMessage(msg);
                    return;
                }

                var param = new CCombinedGuiParams();
                param.InitOpenHorseShop(false);
                CCombinedGui.OpenCombinedGui(param);
            }
        }
        else if (_EventIdentifier == "btn_PERSONAL")
        {
            if (m_Params.m_Entity is CEntityPersonalBuilding)
            {
                Destroy();
                var param = new CCombinedGuiParams();
                param.InitOpenPersonalShop();
                CCombinedGui.OpenCombinedGui(param);
            }
        }
        else if (_EventIdentifier == "btn_HORSEMOVE")
        {
            if (m_Params.m_Entity is CEntityStable)
            {
                Destroy();
                CEntityStable stable = m_Params.m_Entity as CEntityStable;

                // The horse move targets this stable as its destination, with no wish link or
                // source character.
                CAssignHorseParam param2 = new CAssignHorseParam();
                param2.m_eMode = CAssignHorseParam.EMODE.ASSIGN_STABLE;
                param2.m_WishLink = null;
                param2.m_SourceCharacter = null;
                param2.m_DestinationBuilding = stable;

                var param = new CCombinedGuiParams();
                param.InitOpenHorseMove(param2);
                CCombinedGui.OpenCombinedGui(param);
            }
        }
        else if (_EventIdentifier == "btn_TRAINING")
        {
            if (m_Params.m_Entity is CEntityTraining)
            {
                Destroy();
                CEntityTraining ent = m_Params.m_Entity as CEntityTraining;

                CWishLink link = new CWishLink();
                // The link names no character (-1) and this building's uid.
                link.CharId = -1;
                link.BuildingId = ent.uid;
                CAssignHorseParam param2 = new CAssignHorseParam();
                // Open training buildings get the open assignment mode; all others get the closed
                // one.
                if (m_Params.m_Entity is CEntityTrainingOpen)
                {
                    param2.m_eMode = CAssignHorseParam.EMODE.ASSIGN_TRAINING_OPEN;
                }
                else
                {
                    param2.m_eMode = CAssignHorseParam.EMODE.ASSIGN_TRAINING_CLOSED;
                }

                param2.m_WishLink = link;
                param2.m_SourceCharacter = null;
                param2.m_DestinationBuilding = ent;

                var param = new CCombinedGuiParams();
                param.InitOpenHorseMove(param2);
                CCombinedGui.OpenCombinedGui(param);
            }
        }
        else if (_EventIdentifier == "btn_BREEDING")
        {
            // For a breeding house the menu only closes; no further view is opened here.
            if (m_Params.m_Entity is CEntityBreedhouse)
            {
                Destroy();
            }
        }
    }
}
