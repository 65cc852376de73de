/*
 * Runs a popup that lists every non-foal horse and lets the player drag one onto a building slot:
 * into a stable, onto the destination building of a wish, or into a training. OnStart reads the
 * mode from the params given to OnParams, switches off personal horse and human handling, builds
 * the preferred-horse and training panels, clones one list entry per horse, adds HUD slots to the
 * matching buildings and then enters STATE_OPEN. A drag creates a temporary copy of the horse for
 * the selection manager. OnDropHorse receives the drop, which may pass through a running-mode step
 * and, in training modes, a purchase, and ApplyAction ends the cycle by reopening the list or
 * closing it. Closing only sets STATE_CLOSED: OnUpdate removes the logic once no training dialog
 * remains, and OnEnd removes the filter, click handler, HUD slots and entries and restores the
 * handling flags and GUI mode.
 */
using UnityEngine.UI;
using UnityEngine;
using System.Collections.Generic;
using System;
using HarborMaster.KPI;

/// <summary>
/// The static Instance points at the running dialog from OnStart until OnEnd. eASSIGN_STATE and
/// m_InitialDelay decide which inputs are acted on.
/// </summary>
public class CAssignHorse : CGuiLogicBase
{
    /// <summary>
    /// STATE_OPEN is the only state in which horse buttons, drags, help buttons and empty clicks
    /// act. STATE_ASSIGN_HORSE covers a running drag and the time after a drop. STATE_CLOSED makes
    /// OnUpdate remove the logic once no CTrainingDialog exists or is being created.
    /// WAIT_TRAINIG_RESULT_CLOSED makes OnUpdate wait for that dialog to go away and then start the
    /// training purchase.
    /// </summary>
    public enum eASSIGN_STATE
    {
        STATE_CLOSED = 0,
        STATE_OPEN,
        STATE_ASSIGN_HORSE,
        WAIT_TRAINIG_RESULT_CLOSED,
    }
    GameObject m_rootCondition = null;
    GameObject m_rootTraining = null;
    Button m_OpenHorseShop = null;
    /// <summary>
    /// Starts as STATE_CLOSED so that the ChangeState(STATE_OPEN) call at the end of OnStart is a
    /// real transition and is not dropped by ChangeState's same-state early return.
    /// </summary>
    eASSIGN_STATE m_eState = eASSIGN_STATE.STATE_CLOSED;
    /// <summary>
    /// Backing field of Instance; assigned in OnStart and reset to null in OnEnd.
    /// </summary>
    static CAssignHorse m_Instance = null;
    CAssignHorseParam m_Params = null;
    /// <summary>
    /// Check marks for the three preferred-horse rows: index 0 is Condition_1, index 1 is
    /// Condition_2 and index 2 is Bonus. They are filled only when InitConditionObject builds the
    /// panel for a lodge destination with a human source. Otherwise they stay null, which is why
    /// UpdatePreferdHorseCondition null-checks each one.
    /// </summary>
    UnityEngine.UI.Image[] m_ImgConditionChecks = new UnityEngine.UI.Image[3];
    /// <summary>
    /// Animator on HorseMove/GuiRoot, driven by the OnIdle, OnBuyBuilding and OnClose triggers in
    /// ChangeState.
    /// </summary>
    Animator m_Animation = null;
    /// <summary>
    /// Animator of the preferred-horse panel. InitConditionObject starts it hidden, and entering
    /// STATE_OPEN or STATE_ASSIGN_HORSE shows it.
    /// </summary>
    Animator m_AnimationPrefHorse = null;
    GameObject m_EntryTemplate = null;
    GameObject m_EntryTemplateTraining = null;
    /// <summary>
    /// Template cloned for each list entry; both training modes use the training template.
    /// InitHorses also compares it with m_EntryTemplateTraining to decide whether an entry gets a
    /// cost list.
    /// </summary>
    GameObject m_UseEntryTemplate = null;
    /// <summary>
    /// One entry per listed horse, rebuilt as a whole by InitHorses; after
    /// SortEntryObjectsByDefault the list order matches the on-screen order.
    /// </summary>
    List<CAssignHorseObject> m_EntryObjects;
    /// <summary>
    /// True in the two training modes; it routes a successful drop through the training purchase
    /// before ApplyAction.
    /// </summary>
    bool m_bAssignTraining = false;
    /// <summary>
    /// Temporary horse that follows the pointer during a drag. Invalid drops, ApplyAction, OnEnd
    /// and the start of a new drag each remove it from the entity list before dropping the
    /// reference.
    /// </summary>
    CEntityHorse m_DragCopy = null;
    /// <summary>
    /// The real horse being assigned, as opposed to the drag copy. The Selected setter keeps it
    /// equal to the selected entry's horse, and it is set again when a drag starts; ApplyAction and
    /// the training KPI read it.
    /// </summary>
    CEntityCharacter m_DropedChar = null;
    /// <summary>
    /// Building the last valid drop landed on; ApplyAction compares it with the destination
    /// building from the params.
    /// </summary>
    CEntityStationaryWithSlots m_DropedOnBld = null;
    /// <summary>
    /// Cost handed to the buy chain started from WAIT_TRAINIG_RESULT_CLOSED. It is computed from
    /// the dropped horse in OnDropHorse and reset to an empty table once the purchase result
    /// arrives.
    /// </summary>
    CResourceTable m_TrainingCost = new CResourceTable();
    CAssignHorseObject m_SelectedObject = null;
    GameObject m_HelpTutorialGuestHorse = null;
    Button m_ShowHelpButton = null;
    /// <summary>
    /// Slots created by OnAddHudSlotOnDestBuilding. OnEnd sets the list to null, and
    /// HandleHudSlotSelectedChar tolerates that.
    /// </summary>
    List<CBuildingHUDSlots> m_HudSlots = new List<CBuildingHUDSlots>();
    /// <summary>
    /// Registered with CSelectionManager for the dialog's lifetime. Its m_objFilter holds the drag
    /// copy during a drag and is cleared on entering STATE_OPEN.
    /// </summary>
    CAssignHorseSelectionFilter m_SelectionFilter = new CAssignHorseSelectionFilter();

    /// <summary>
    /// Marks the logic as a popup for the HorseMove scene and registers it as closeable through
    /// quick links.
    /// </summary>
    public CAssignHorse() : base()
    {
        Scene = "HorseMove";
        IsPopup = true;
        AddToQuicklinkCloseable(this);
    }

    // Set Singleton
    public static CAssignHorse Instance
    {
        get { return m_Instance; }
        private set { m_Instance = value; }
    }

    // IGui
    public override void OnParams(CLogicParams _Params)
    {
        base.OnParams(_Params);
        // The cast yields null for any other parameter type, and OnStart and most handlers
        // dereference m_Params without a check. A CAssignHorseParam therefore has to be supplied
        // before OnStart.
        m_Params = _Params as CAssignHorseParam;
    }
    /// <summary>
    /// Order matters here. The mode picks the entry template before InitHorses lays out the list.
    /// InitGuiObjects runs before InitHorses because InitHorses toggles the buy-horse button.
    /// ChangeState(STATE_OPEN) comes after InitGuiObjects because it uses both animators.
    /// </summary>
    public override void OnStart()
    {
        // Personal horse and human handling stay off while the dialog exists; OnEnd switches them
        // back on together with the two combined-wish flags.
        CEntityPersonalHorseManager.DisableHorseHandling = true;
        CEntityPersonalHumanManager.DisableHumanHandling = true;

        Instance = this;

        m_EntryTemplate = FindTransform("ScrollEntry").gameObject;
        // Both templates are hidden so that only their clones, which InitHorses activates, appear
        // in the list.
        m_EntryTemplate.gameObject.SetActive(false);

        m_EntryTemplateTraining = FindTransform("ScrollEntryTraining").gameObject;
        m_EntryTemplateTraining.gameObject.SetActive(false);

        m_UseEntryTemplate = m_EntryTemplate;

        m_bAssignTraining = false;
        // Wish mode makes the destination building the quick-link target. Both training modes swap
        // in the training template and set m_bAssignTraining. Any other mode falls back to stable
        // assignment, with every CEntityStable as a quick-link target.
        if (m_Params.m_eMode == CAssignHorseParam.EMODE.ASSIGN_WISH)
        {
            CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.ASSIGN_COMBINEDWISH_HORSE);
            CQuickLinkHandler.Instance.InitTarget(m_Params.m_DestinationBuilding, true);
        }
        else if (m_Params.m_eMode == CAssignHorseParam.EMODE.ASSIGN_TRAINING_OPEN)
        {
            CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.ASSIGN_TRAINING_OPEN);
            m_UseEntryTemplate = m_EntryTemplateTraining;
            m_bAssignTraining = true;
        }
        else if (m_Params.m_eMode == CAssignHorseParam.EMODE.ASSIGN_TRAINING_CLOSED)
        {
            CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.ASSIGN_TRAINING_CLOSED);
            m_UseEntryTemplate = m_EntryTemplateTraining;
            m_bAssignTraining = true;
        }
        else
        {
            CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.ASSIGN_HORSE_STABLE);
            CQuickLinkHandler.Instance.InitTargets(typeof(CEntityStable), true);
        }


        // The filter and the empty-click handler are removed again in OnEnd; until then, a click
        // on nothing can close the dialog through OnEmptyClick.
        CSelectionManager.Instance.AddSelectionFilter(m_SelectionFilter);
        CSelectionManager.Instance.onEmptyClick += OnEmptyClick;

        InitGuiObjects();
        InitHorses();

        // add slots on all buildings
        CEntityManager.Instance.ForEachEntityOfType<CEntityStationaryWithSlots>(OnAddHudSlotOnDestBuilding);

        // Applies the STATE_OPEN entry work: GUI mode, camera move towards the destination, and
        // the idle animator triggers.
        ChangeState(eASSIGN_STATE.STATE_OPEN);
        base.OnStart();
    }

    public override void OnEnd()
    {
        // Cleanup mirrors OnStart. The drag copy leaves the entity list, entry objects are
        // destroyed, and each horse loses its OnHorseWishChanged subscription so it no longer
        // calls into this dialog.
        if (m_DragCopy != null)
        {
            CEntityManager.Instance.RemoveFromEntityList(m_DragCopy);
        }
        m_DragCopy = null;

        if (m_EntryObjects != null)
        {
            foreach (CAssignHorseObject entry in m_EntryObjects)
            {
                if (entry.rootObj != null)
                {
                    DestroyImmediate(entry.rootObj);
                }
                if (entry.horse != null)
                {
                    entry.horse.m_OnWishChanged -= OnHorseWishChanged;
                    entry.horse = null;
                }
            }
        }
        Instance = null;

        // remove slots on all buildings
        CMainGUI.Instance.RemoveAllBuildingHUDSlots();
        // HUD slots are removed through CMainGUI's remove-all call rather than through m_HudSlots,
        // so the list is only dropped here.
        m_HudSlots = null;

        CSelectionManager.Instance.RemoveSelectionFilter(m_SelectionFilter);
        CSelectionManager.Instance.onEmptyClick -= OnEmptyClick;

        // The GUI mode returns to DEFAULT, whatever mode OnStart chose.
        CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.DEFAULT);
        CEntityPersonalHorseManager.DisableHorseHandling = false;
        CEntityPersonalHumanManager.DisableHumanHandling = false;
        CEntityPersonalHorseManager.DisableHorseHandlingCombinedWish = false;
        CEntityPersonalHumanManager.DisableHumanHandlingCombinedWish = false;

        base.OnEnd();
    }

    /// <summary>
    /// Called by OnStart for each CEntityStationaryWithSlots. In wish mode and both training modes,
    /// only the destination building gets a slot, with ACTIONHORSE as source type. In
    /// ASSIGN_STABLE, each CEntityStable gets a HORSE slot, and any other mode adds none. A null
    /// slot returned by CMainGUI is not tracked.
    /// </summary>
    private void OnAddHudSlotOnDestBuilding(CEntity _entity)
    {
        // Entities without slots are skipped.
        if (!(_entity is CEntityStationaryWithSlots) || _entity == null)
        {
            return;
        }

        // Example: in ASSIGN_WISH with a destination of uid 7, only the entity with uid 7 passes
        // the next check. With no destination building set, no slot is added at all.
        if (m_Params.m_eMode == CAssignHorseParam.EMODE.ASSIGN_WISH ||
            m_Params.m_eMode == CAssignHorseParam.EMODE.ASSIGN_TRAINING_OPEN ||
            m_Params.m_eMode == CAssignHorseParam.EMODE.ASSIGN_TRAINING_CLOSED)
        {
            if (m_Params.m_DestinationBuilding == null || _entity.uid != m_Params.m_DestinationBuilding.uid)
            {
                return;
            }

            CBuildingHUDSlotsParam param = new CBuildingHUDSlotsParam();
            param.m_SourceType = CRTypes.ESlotType.ACTIONHORSE;
            param.m_SourceCharacter = null;
            param.m_DestinationBuilding = _entity as CEntityStationaryWithSlots;
            CBuildingHUDSlots slot = CMainGUI.Instance.AddBuildingHUDSlots(param);
            if (slot != null)
            {
                m_HudSlots.Add(slot);
            }
        }
        else if (m_Params.m_eMode == CAssignHorseParam.EMODE.ASSIGN_STABLE)
        {
            // ignore non-stable buildings
            if (!(_entity is CEntityStable))
            {
                return;
            }

            CBuildingHUDSlotsParam param = new CBuildingHUDSlotsParam();
            param.m_SourceType = CRTypes.ESlotType.HORSE;
            param.m_SourceCharacter = null;
            param.m_DestinationBuilding = _entity as CEntityStationaryWithSlots;
            CBuildingHUDSlots slot = CMainGUI.Instance.AddBuildingHUDSlots(param);
            if (slot != null)
            {
                m_HudSlots.Add(slot);
            }
        }
    }


    #region GuiInit
    private void InitGuiObjects()
    {
        // Hidden by default; InitHorses shows it when there is no adult horse to list.
        m_OpenHorseShop = FindElement<Button>("btn_BuyHorse", true);
        m_OpenHorseShop.gameObject.SetActive(false);

        // The guest-horse help panel starts hidden. The tutorial check below or the
        // btn_BreedingTut handler shows it, and BtnCloseTutorial hides it.
        m_HelpTutorialGuestHorse = FindTransform("ConditionsTutorial", true).gameObject;
        m_HelpTutorialGuestHorse.SetActive(false);

        m_ShowHelpButton = FindTransform("btn_BreedingTut", true).gameObject.GetComponent<Button>();
        m_ShowHelpButton.interactable = false;
        m_ShowHelpButton.gameObject.SetActive(false);

        // Found by absolute path, so the scene needs a HorseMove root with a GuiRoot child that
        // carries an Animator.
        m_Animation = GameObject.Find("HorseMove/GuiRoot").GetComponent<Animator>();

        // InitConditionObject must run before the tutorial check, since it decides whether
        // m_rootCondition is active.
        InitConditionObject();
        InitTrainingObject();

        // show tutorial
        if (m_rootCondition.activeInHierarchy)
        {
            // One-time tutorial: if the quest trigger has not fired yet, the help panel is shown
            // and the trigger is set to 1 so later openings skip it. activeInHierarchy also needs
            // every parent to be active, not only the condition root.
            bool b_ShowTutorial = CQuestTriggers.Instance.CheckTriggered("ShowGUI\\HideAssignHorseTutorial");
            if (!b_ShowTutorial)
            {
                m_HelpTutorialGuestHorse.SetActive(true);
                CQuestTriggers.Instance.TriggerAbs("ShowGUI\\HideAssignHorseTutorial", 1);
            }
        }
    }

    /// <summary>
    /// Builds up to three rows describing the source human's preferred horse. Most items go only
    /// into a row that is still empty (b_ActiveEntry) and only once across rows (the b_Active*
    /// flags). They are tried in the order level, attribute, gender, age, property, bonus
    /// attributes, race, and a row with nothing placed or reserved is hidden.
    /// </summary>
    private void InitConditionObject()
    {
        m_rootCondition = FindTransform("HorseMoveConditions").gameObject;
        m_AnimationPrefHorse = m_rootCondition.GetComponent<Animator>();
        // The panel starts hidden; entering STATE_OPEN fires OnShowPrefered.
        m_AnimationPrefHorse.ResetTrigger("OnShowPrefered");
        m_AnimationPrefHorse.SetTrigger("OnHidePrefered");

        // Only a lodge destination with a human source gets conditions; any other combination
        // hides the panel in the else branch.
        if (m_Params.m_DestinationBuilding is CEntityLodge && m_Params.m_SourceCharacter is CEntityHuman)
        {
            m_rootCondition.SetActive(true);
            CPreferdHorse pref = (m_Params.m_SourceCharacter as CEntityHuman).GetPreferedHorse();

            bool b_ActiveEntry = false;
            bool b_ActiveLVL = false;
            bool b_ActiveAttrib = false;
            bool b_ActiveGender = false;
            bool b_ActiveAge = false;
            bool b_ActiveRace = false;

            int accProp = 0;
            int accAttrb = 0;

            // i runs from 0 to 2 over m_ImgConditionChecks: rows 0 and 1 are Condition_1 and
            // Condition_2, and row 2 is Bonus.
            for (int i = 0; i < m_ImgConditionChecks.Length; i++)
            {
                b_ActiveEntry = false;

                GameObject conditionObj = null;
                if (i < 2)
                {
                    conditionObj = m_rootCondition.FindScript<RectTransform>("Condition_" + (i + 1).ToString()).gameObject;
                }
                else
                {
                    conditionObj = m_rootCondition.FindScript<RectTransform>("Bonus").gameObject;
                }

                // Each row's check image stays hidden until UpdatePreferdHorseCondition compares
                // the selected horse.
                m_ImgConditionChecks[i] = conditionObj.gameObject.FindScript<Image>("img_Check", true);
                m_ImgConditionChecks[i].gameObject.SetActive(false);

                // LVL
                Image imgLvl = conditionObj.FindScript<Image>("BG_LVL", true);
                Text txtLvl = imgLvl.gameObject.FindScript<Text>("txt_LVL");
                imgLvl.gameObject.SetActive(false);
                // Level can only land in row 0. Either it is shown there, or for i == 0 the flags
                // are set anyway, which keeps row 0 visible but empty and blocks every later item
                // in it. Example: with iLevel 0, row 0 stays visible with no content and the
                // attribute still goes to row 1.
                if (b_ActiveLVL == false && b_ActiveEntry == false && pref.iLevel > 0)
                {
                    imgLvl.gameObject.SetActive(true);
                    txtLvl.text = pref.iLevel.ToString();
                    b_ActiveLVL = true;
                    b_ActiveEntry = true;
                }
                else if(i == 0)
                {
                    b_ActiveLVL = true;
                    b_ActiveEntry = true;
                }

                // Attributes
                for (int a = 0; a < CHorseParamManager.GetNumAttributes(); a++)
                {
                    GameObject attribObj = conditionObj.transform.FindTransform("Cond_Attrib_" + (a + 1).ToString()).gameObject;
                    Image imgBackground = attribObj.gameObject.FindScript<Image>("Square_HauptAttribute", true);
                    Text txtAttrib = attribObj.gameObject.FindScript<Text>("txt_SKILL", true);
                    attribObj.SetActive(false);

                    // The preferred attribute is only tried in a row that is still empty, which
                    // can only be row 1 or later because row 0 is always taken. When no attribute
                    // is preferred, the i == 1 branch reserves row 1 and leaves it empty.
                    if (b_ActiveAttrib == false && b_ActiveEntry == false && pref.eAttribProperty != CRTypes.EHorseProperty.NONE)
                    {
                        foreach (CRTypes.EHorseProperty prop in Enum.GetValues(typeof(CRTypes.EHorseProperty)))
                        {
                            if (Convert.ToInt32(prop) == 15) // the mask itself is not shown in UI
                            {
                                continue;
                            }

                            // A square lights only for an enum value with a bit in mask 15 that
                            // equals pref.eAttribProperty and maps to index a. It shows
                            // pref.iAttribValue with the highlight hidden. Example: if
                            // GetAttributeIdx maps the preferred value to 2, only the a == 2 pass
                            // activates Cond_Attrib_3.
                            if ((Convert.ToInt32(prop) & 15) > 0 && prop == pref.eAttribProperty && CHorseParamManager.GetAttributeIdx(prop) == a)
                            {
                                attribObj.SetActive(true);
                                imgBackground.gameObject.SetActive(false);
                                txtAttrib.text = pref.iAttribValue.ToString();

                                b_ActiveAttrib = true;
                                b_ActiveEntry = true;
                            }
                        }
                    }
                    else if (i == 1)
                    {
                        b_ActiveAttrib = true;
                        b_ActiveEntry = true;
                    }
                }

                // gender
                GameObject genderObj = conditionObj.transform.FindTransform("Gender").gameObject;
                CUGuiImageSwitcher genderSwitch = genderObj.GetComponentInChildren<CUGuiImageSwitcher>();
                genderObj.SetActive(false);
                // Gender uses pref.iGender as the image switcher index; a negative value skips the
                // item.
                if (b_ActiveGender == false && b_ActiveEntry == false && pref.iGender >= 0)
                {
                    genderObj.SetActive(true);
                    genderSwitch.SwitchImage(pref.iGender);
                    b_ActiveGender = true;
                    b_ActiveEntry = true;
                }

                // age
                GameObject ageObj = conditionObj.transform.FindTransform("Age").gameObject;
                CUGuiImageSwitcher ageSwitch = ageObj.GetComponentInChildren<CUGuiImageSwitcher>();
                ageObj.SetActive(false);
                // Same pattern as gender, with pref.iAgeGroup as the switcher index.
                if (b_ActiveAge == false && b_ActiveEntry == false && pref.iAgeGroup >= 0)
                {
                    ageObj.SetActive(true);
                    ageSwitch.SwitchImage(pref.iAgeGroup);
                    b_ActiveAge = true;
                    b_ActiveEntry = true;
                }
                
                // Properties
                GameObject propObj = conditionObj.FindScript<RectTransform>("Skill", true).gameObject;
                CUGuiImageSwitcher propSwitch = propObj.GetComponentInChildren<CUGuiImageSwitcher>();
                propObj.SetActive(false);

                // Only property bits inside mask 1008 that earlier rows have not shown yet are
                // considered. Example: a uiProperty with bits 16 and 32, with accProp already
                // holding 16, gives propToShow 32. With several candidate bits, each one is added
                // to accProp while the single switcher ends on the last matching enum value.
                int propFiltered = pref.uiProperty & 1008;
                int propToShow = propFiltered & ~accProp;
                if (b_ActiveEntry == false && propToShow !=  0)
                {                    
                    foreach (CRTypes.EHorseProperty prop in Enum.GetValues(typeof(CRTypes.EHorseProperty)))
                    {
                        if (Convert.ToInt32(prop) == 1008) // the mask itself is not shown in UI
                        {
                            continue;
                        }

                        if ((Convert.ToInt32(prop) & 1008) > 0 && (propToShow & Convert.ToInt32(prop)) != 0)
                        {
                            propObj.SetActive(true);

                            propSwitch.SwitchImage(CHorseParamManager.GetPropertyIdx(prop));
                            accProp |= Convert.ToInt32(prop);
                            b_ActiveEntry = true;
                        }
                    }
                }

                // Attributes (bonus)
                int attrbFiltered = pref.uiProperty & 15;
                // Bonus attributes read the bits of uiProperty inside mask 15, minus any already
                // recorded in accAttrb.
                int attrbToShow = attrbFiltered & ~accAttrb;
                // This block runs only for row 2 and does not test b_ActiveEntry, so bonus
                // attribute squares can appear next to another item of that row. Each square is
                // shown highlighted with a dash instead of a value.
                if (i >= 2)
                {
                    for (int a = 0; a < CHorseParamManager.GetNumAttributes(); a++)
                    {
                        GameObject attribObj = conditionObj.transform.FindTransform("Cond_Attrib_" + (a + 1).ToString()).gameObject;
                        Image imgBackground = attribObj.gameObject.FindScript<Image>("Square_HauptAttribute", true);
                        Text txtAttrib = attribObj.gameObject.FindScript<Text>("txt_SKILL", true);
                        attribObj.SetActive(false);

                        foreach (CRTypes.EHorseProperty prop in Enum.GetValues(typeof(CRTypes.EHorseProperty)))
                        {
                            if (Convert.ToInt32(prop) == 15) // the mask itself is not shown in UI
                            {
                                continue;
                            }

                            if ((Convert.ToInt32(prop) & 15) > 0 && (attrbToShow & Convert.ToInt32(prop)) != 0 && CHorseParamManager.GetAttributeIdx(prop) == a)
                            {
                                attribObj.SetActive(true);
                                imgBackground.gameObject.SetActive(true);
                                txtAttrib.text = "-";

                                accAttrb |= Convert.ToInt32(prop);
                                b_ActiveEntry = true;
                            }
                        }
                    }
                }

                // Races
                GameObject raceObj = conditionObj.transform.FindTransform("RASSE").gameObject;
                // The race text is looked up on the row itself, not under RASSE.
                Text txtRace = conditionObj.FindScript<Text>("txt_RASSE");
                raceObj.SetActive(false);
                // Race is tried once. b_ActiveRace is set even when no horse description exists
                // for pref.eType, and in that case the row gets nothing from this step.
                if (b_ActiveEntry == false && b_ActiveRace == false && pref.eType != CRTypes.EHorseType.NONE)
                {
                    CEntityDescriptionCharacter descr = CDescriptionRegistry.Instance.GetHorseDescriptionByType(pref.eType);
                    if (descr != null)
                    {
                        txtRace.text = CDralaviaLocaManager.GetInstance().Get(descr.m_LocaId);
                        raceObj.SetActive(true);
                        b_ActiveEntry = true;
                    }
                    else
                    {
                        raceObj.SetActive(false);
                    }

                    b_ActiveRace = true;
                }

                // A row shows when something was placed or reserved in it.
                conditionObj.SetActive(b_ActiveEntry);
            }
        }
        else
        {
            m_rootCondition.SetActive(false);
        }
    }

    private void InitTrainingObject()
    {
        m_rootTraining = FindTransform("HorseMoveTraining").gameObject;

        // A fresh CEntityTrainingOpen or CEntityTrainingClosed is created only to ask which values
        // the training covers. Other modes leave it null and hide the panel.
        CEntityTraining training = null;
        if (m_Params.m_eMode == CAssignHorseParam.EMODE.ASSIGN_TRAINING_OPEN)
        {
            training = new CEntityTrainingOpen();
        }
        else if (m_Params.m_eMode == CAssignHorseParam.EMODE.ASSIGN_TRAINING_CLOSED)
        {
            training = new CEntityTrainingClosed();
        }

        if (training != null)
        {
            m_rootTraining.SetActive(true);

            // Row Training_(a+1) keeps only the attribute icon whose index GetAttributeIdx returns
            // for the a-th trainable attribute. Example: if the second trainable value maps to
            // index 0, Training_2 shows just Train_Attrib_1.
            for (int a = 0; a < training.GetNumTrainableValues(); a++)
            {
                GameObject trainingEntryRoot = m_rootTraining.transform.FindTransform("Training_" + (a + 1).ToString()).gameObject;

                for (int i = 0; i < CHorseParamManager.GetNumAttributes(); i++)
                {
                    GameObject attribObj = trainingEntryRoot.transform.FindTransform("Train_Attrib_" + (i + 1).ToString()).gameObject;
                    attribObj.SetActive(i == CHorseParamManager.GetAttributeIdx(training.GetTrainableAttrib(a)));
                }
            }
        }
        else
        {
            m_rootTraining.SetActive(false);
        }
    }

    #endregion
    #region Horse Display+Selection

    public void NotifyCharWishChanged(CCharacterWish _charWish)
    {
        // A null wish is ignored; any other change rebuilds the whole list through InitHorses,
        // including the default sort.
        if (_charWish == null)
        {
            return;
        }

        InitHorses();
    }

    public void Show()
    {
        // Returns to the idle list; ChangeState makes this a no-op when the list is already open.
        ChangeState(eASSIGN_STATE.STATE_OPEN);
    }

    private void ChangeState(eASSIGN_STATE _state)
    {
        // Entry work runs only on a real transition; requesting the current state does nothing.
        if (m_eState == _state)
        {
            return;
        }

        switch (_state)
        {
            case eASSIGN_STATE.STATE_CLOSED:
                {
                    // Closing only clears the quick-link target; OnUpdate does the actual removal
                    // of the logic.
                    CQuickLinkHandler.Instance.ClearTarget();
                }
                break;

            case eASSIGN_STATE.STATE_OPEN:
                {
                    // Template and training flag are reset to the list defaults and then
                    // overridden for the training modes, matching what OnStart chose.
                    m_UseEntryTemplate = m_EntryTemplate;
                    m_bAssignTraining = false;

                    if (m_Params.m_eMode == CAssignHorseParam.EMODE.ASSIGN_WISH)
                    {
                        CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.ASSIGN_COMBINEDWISH_HORSE);
                    }
                    else if (m_Params.m_eMode == CAssignHorseParam.EMODE.ASSIGN_TRAINING_OPEN)
                    {
                        CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.ASSIGN_TRAINING_OPEN);
                        m_UseEntryTemplate = m_EntryTemplateTraining;
                        m_bAssignTraining = true;
                    }
                    else if (m_Params.m_eMode == CAssignHorseParam.EMODE.ASSIGN_TRAINING_CLOSED)
                    {
                        CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.ASSIGN_TRAINING_CLOSED);
                        m_UseEntryTemplate = m_EntryTemplateTraining;
                        m_bAssignTraining = true;
                    }
                    else
                    {
                        CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.ASSIGN_HORSE_STABLE);
                    }

                    if (m_Params.m_eMode == CAssignHorseParam.EMODE.ASSIGN_TRAINING_OPEN ||
                        m_Params.m_eMode == CAssignHorseParam.EMODE.ASSIGN_TRAINING_CLOSED ||
                        m_Params.m_eMode == CAssignHorseParam.EMODE.ASSIGN_WISH)
                    {
                        // The camera is sent to the destination's claim position plus
                        // CalcWatchPosOffset, with 2.0f as the second argument of MovePositionTo.
                        // Stable mode has no single building and does not move the camera.
                        if (m_Params.m_DestinationBuilding != null && m_Params.m_DestinationBuilding.Visual != null)
                        {
                            CCamera2DSmooth.Instance.MovePositionTo(m_Params.m_DestinationBuilding.Visual.GetClaimPosition2D() + CalcWatchPosOffset(), 2.0f);
                        }
                    }

                    m_Animation.SetTrigger("OnIdle");
                    m_Animation.ResetTrigger("OnBuyBuilding");
                    m_Animation.ResetTrigger("OnClose");

                    m_AnimationPrefHorse.SetTrigger("OnShowPrefered");
                    m_AnimationPrefHorse.ResetTrigger("OnHidePrefered");

                    // Clears the drag-copy filter set when a drag began.
                    m_SelectionFilter.m_objFilter = null;
                }
                break;

            case eASSIGN_STATE.STATE_ASSIGN_HORSE:
                {
                    // Drag and post-drop phase: the GUI animator switches to OnBuyBuilding while
                    // the preferred-horse panel stays shown.
                    m_Animation.ResetTrigger("OnIdle");
                    m_Animation.SetTrigger("OnBuyBuilding");
                    m_Animation.ResetTrigger("OnClose");

                    m_AnimationPrefHorse.SetTrigger("OnShowPrefered");
                    m_AnimationPrefHorse.ResetTrigger("OnHidePrefered");
                }
                break;

            // Nothing happens on entry; OnUpdate polls until the training dialog has closed.
            case eASSIGN_STATE.WAIT_TRAINIG_RESULT_CLOSED:
                {

                }
                break;
        }

        // The state is stored after the entry work, so code inside the switch still sees the
        // previous state.
        m_eState = _state;
    }

    /// <summary>
    /// Finds the ground offset between the screen center and the point three quarters across the
    /// screen at half height. Both screen points are cast as rays onto the y = 0 plane, and the
    /// difference of the hit points is returned as x and z. If the camera centers on the target
    /// plus this offset, the target ends up under the three-quarter point.
    /// </summary>
    private Vector2 CalcWatchPosOffset()
    {
        Vector2 vScreen = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
        Vector2 vModScreen = new Vector2(Screen.width * 0.75f, Screen.height * 0.5f);
        Plane plane = new Plane(Vector3.up, Vector3.zero);

        float rayDistance = 0.0f;
        float modRayDistance = 0.0f;

        Ray ray = CCamera2DSmooth.Instance.Camera.ScreenPointToRay(vScreen);
        Ray modRay = CCamera2DSmooth.Instance.Camera.ScreenPointToRay(vModScreen);
        plane.Raycast(ray, out rayDistance);
        plane.Raycast(modRay, out modRayDistance);

        Vector3 vOffset = (ray.GetPoint(rayDistance) - modRay.GetPoint(modRayDistance));
        return new Vector2(vOffset.x, vOffset.z);
    }

    private void OnHorseWishChanged(CCharacterWish _wish)
    {
        // Subscribed per horse in InitHorses. The entry whose horse is the wish's character,
        // compared as object references, gets its training cost recomputed and its display
        // refreshed; this runs in every mode, not only in training.
        foreach (CAssignHorseObject entry in m_EntryObjects)
        {
            if (entry.horse != null && (object)entry.horse == (object)_wish.Char)
            {
                entry.costResource = entry.horse.CalcTrainingCost();
                entry.Update();
            }
        }
    }

    /// <summary>
    /// Keeps Selected pointing at a listed entry. If the current selection is not in
    /// m_EntryObjects, the first entry is chosen, or null for an empty list. Example: after
    /// ChangeSelectedHorse(null) with three entries, Selected becomes entry 0. The condition check
    /// marks are refreshed either way.
    /// </summary>
    void HandleSelectionUpdate()
    {
        bool bUpdateSelectionRequired = true;
        CAssignHorseObject useForSelection = null;
        for (int i = 0; i < m_EntryObjects.Count; i++ )
        {
            if (m_EntryObjects[i] == Selected)
            {
                bUpdateSelectionRequired = false;
            }

            if (useForSelection == null)
            {
                useForSelection = m_EntryObjects[i];
            }
        }

        if (bUpdateSelectionRequired)
        {
            Selected = useForSelection;
        }

        UpdatePreferdHorseCondition();
    }

    /// <summary>
    /// All check marks are hidden first, so they stay hidden when there is no human source, no
    /// selection, no preference or no horse. Otherwise mark 0 reflects the level check, mark 1 the
    /// attribute check and mark 2 the bonus check on the selected horse.
    /// </summary>
    public void UpdatePreferdHorseCondition()
    {
        for (int i = 0; i < m_ImgConditionChecks.Length; i++ )
        {
            if (m_ImgConditionChecks[i] != null)
            {
                m_ImgConditionChecks[i].gameObject.SetActive(false);
            }
        }

        CEntityHuman _human = m_Params.m_SourceCharacter as CEntityHuman;
        if (_human != null)
        {
            if (Selected != null)
            {
                CPreferdHorse pref = _human.GetPreferedHorse();
                if (pref != null && Selected.horse != null)
                {
                    if (m_ImgConditionChecks[0] != null)
                    {
                        m_ImgConditionChecks[0].gameObject.SetActive(pref.CheckPoropertyLevel(Selected.horse).IsSuccessed);
                    }
                    if (m_ImgConditionChecks[1] != null)
                    {
                        m_ImgConditionChecks[1].gameObject.SetActive(pref.CheckPoropertyAttribute(Selected.horse).IsSuccessed);
                    }
                    if (m_ImgConditionChecks[2] != null)
                    {
                        m_ImgConditionChecks[2].gameObject.SetActive(pref.CheckPoropertyBonus(Selected.horse).IsSuccessed);
                    }
                }
            }
        }
    }

    public void ChangeSelectedHorse(CAssignHorseObject _selected)
    {
        // Anything not in the current list, including null, clears the selection.
        // HandleSelectionUpdate then replaces it with the first entry when the list is not empty.
        if (_selected != null && m_EntryObjects.Contains(_selected))
        {
            Selected = _selected;
        }
        else
        {
            Selected = null;
        }
        HandleSelectionUpdate();

        // Only the entry flags are updated here; the Selected setter has already pushed the horse
        // to the HUD slots.
        if (Selected != null)
        {
            UpdateSelected();
        }
    }

    /// <summary>
    /// Setting the selection also keeps m_DropedChar equal to the selected horse and refreshes the
    /// HUD slots through the null branch of HandleHudSlotSelectedChar.
    /// </summary>
    CAssignHorseObject Selected
    {
        get { return m_SelectedObject; }
        set
        {
            m_SelectedObject = value;
            if (m_SelectedObject == null)
            {
                m_DropedChar = null;
            }
            else
            {
                m_DropedChar = Selected.horse;
            }

            HandleHudSlotSelectedChar(null);
        }
    }

    /// <summary>
    /// With a horse, wish and training modes call ChangeDestinationCharAction on each slot, stable
    /// mode calls ChangeDestinationChar, and other modes change nothing. With null, the selected
    /// entry's horse is pushed to the slots through the non-null branch. Without a selection, each
    /// slot's destination character is cleared.
    /// </summary>
    void HandleHudSlotSelectedChar(CEntityHorse _horse)
    {
        if (m_HudSlots != null)
        {
            foreach (CBuildingHUDSlots slot in m_HudSlots)
            {
                if (_horse != null)
                {
                    if (m_Params.m_eMode == CAssignHorseParam.EMODE.ASSIGN_WISH ||
                        m_Params.m_eMode == CAssignHorseParam.EMODE.ASSIGN_TRAINING_OPEN ||
                        m_Params.m_eMode == CAssignHorseParam.EMODE.ASSIGN_TRAINING_CLOSED)
                    {
                        slot.ChangeDestinationCharAction(_horse);
                    }
                    else if (m_Params.m_eMode == CAssignHorseParam.EMODE.ASSIGN_STABLE)
                    {
                        slot.ChangeDestinationChar(_horse);
                    }
                }
                else // current source character
                {
                    if (m_SelectedObject != null)
                    {
                        HandleHudSlotSelectedChar(m_SelectedObject.horse);
                    }
                    else
                    {
                        slot.ChangeDestinationChar(null);
                    }
                }
            }
        }
    }


    public void UpdateSelected()
    {
        // Only the entry referenced by Selected gets Selected = true; with no selection, every
        // entry is cleared.
        for (int i = 0; i < m_EntryObjects.Count; ++i )
        {
            bool b = Selected == m_EntryObjects[i];
            m_EntryObjects[i].Selected = b;
        }
    }

    /// <summary>
    /// Frames to wait before the first automatic selection. Counting down 3, 2, 1, 0, the fourth
    /// OnUpdate reaches 0 and calls ChangeSelectedHorse(null), which selects the first entry. Until
    /// then, OnEmptyClick ignores clicks.
    /// </summary>
    int m_InitialDelay = 4;
    public override void OnUpdate()
    {
        if (m_InitialDelay > 0)
        {
            --m_InitialDelay;
            if (m_InitialDelay <= 0)
            {
                m_InitialDelay = 0;
                ChangeSelectedHorse(null);
            }
        }
        
        base.OnUpdate();

        switch (m_eState)
        {
            case eASSIGN_STATE.STATE_CLOSED:
                {
                    // The logic stays alive while a training dialog exists or is being created,
                    // and is removed on the first frame when neither is true.
                    if (!CLogicManager.Instance.IsLogicInCreation<CTrainingDialog>() && CLogicManager.Instance.GetLogic<CTrainingDialog>() == null)
                    {
                        CLogicManager.Instance.RemoveLogic(this);
                    }
                }
                break;

            case eASSIGN_STATE.STATE_OPEN:
            case eASSIGN_STATE.STATE_ASSIGN_HORSE:
                break;

            case eASSIGN_STATE.WAIT_TRAINIG_RESULT_CLOSED:
                {
                    // The state is set directly, without ChangeState and its animator work, before
                    // the buy chain starts, so the chain is started only once. The result arrives
                    // in OnTrainingBuyResult.
                    if (!CLogicManager.Instance.IsLogicInCreation<CTrainingDialog>() && CLogicManager.Instance.GetLogic<CTrainingDialog>() == null)
                    {
                        m_eState = eASSIGN_STATE.STATE_ASSIGN_HORSE;
                        CDialogHelper.HandleBuyChain(CDialogHelper.eBUYCHAIN_PREASK_METHOD.NO_ASK,
                                                803120, 
                                                -1, 
                                                m_TrainingCost, 
                                                null, 
                                                OnTrainingBuyResult);
                    }
                }
                break;
        }

        // Repeated every frame: the scroll view's clipping mask is flagged for reapplication and
        // its scroll sensitivity is forced to 0, which turns off mouse-wheel scrolling.
        ScrollRect scroll = FindElement<ScrollRect>("ScrollElements", true);
        if (scroll != null)
        {
            CUGuiClippingMask clippingMask = scroll.GetComponent<CUGuiClippingMask>();
            clippingMask.NeedsApply = true;

            scroll.scrollSensitivity = 0;
        }
    }

    /// <summary>
    /// InitHorses renames horse buttons to this prefix plus the horse uid. The handlers use the
    /// prefix to recognise them and take the element after the first underscore as the uid.
    /// </summary>
    string prefix = "horse_";
    /// <summary>
    /// Pointer position at the last press on a horse button; the release handler uses it to tell a
    /// tap from a drag.
    /// </summary>
    Vector3 m_vPointerDownPos = Vector3.zero;
    public override void OnUGuiButtonPressed(Selectable _Button, string _EventIdentifier)
    {
        base.OnUGuiButtonPressed(_Button, _EventIdentifier);
        if (_EventIdentifier.StartsWith(prefix))
        {
            m_vPointerDownPos = Input.mousePosition;
        }
    }

    public override void OnUGuiButtonReleased(Selectable _Button, string _EventIdentifier)
    {
        base.OnUGuiButtonReleased(_Button, _EventIdentifier);
        if (_EventIdentifier.StartsWith(prefix))
        {
            // A horse-button release more than 10 pixels from its press is treated as a drag and
            // not handled as a click. Example: a press at (100, 200) and a release at (106, 208)
            // are exactly 10 apart, so it still counts as a click.
            if ((Input.mousePosition - m_vPointerDownPos).magnitude > 10.0f)
            {
                return;
            }
        }
        HandleButtonInput(_Button, _EventIdentifier);
    }

    public override void OnUGuiEvent(UnityEngine.EventSystems.EventTriggerType _EventType, UnityEngine.UI.Selectable _Button)
    {
        base.OnUGuiEvent(_EventType, _Button);

        switch (_EventType)
        {
            case (UnityEngine.EventSystems.EventTriggerType.PointerDown):
                {
                    if (_Button.name.StartsWith(prefix) && m_eState == eASSIGN_STATE.STATE_OPEN)
                    {
                        int iHorseID = Convert.ToInt32(_Button.name.Split('_')[1]);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Returns false for null or for a horse without an entry; otherwise the entry decides whether
    /// its running mode is shown. OnDropHorse uses this to have the horse resolve its current
    /// action first.
    /// </summary>
    bool CheckHorseRunningMode(CEntityHorse _horse)
    {
        if (_horse == null)
        {
            return false;
        }

        foreach (CAssignHorseObject entry in m_EntryObjects)
        {
            if (entry.horse == _horse)
            {
                return entry.IsRunningModeShown();
            }
        }
        return false;
    }

    public override void OnUGuiButtonEvent(UnityEngine.EventSystems.EventTriggerType _EventType, UnityEngine.UI.Selectable _Button, string _EventIdentifier)
    {
        base.OnUGuiButtonEvent(_EventType, _Button, _EventIdentifier);

        switch (_EventType)
        {
            case (UnityEngine.EventSystems.EventTriggerType.BeginDrag):
                {
                    // Drags start only from interactable horse buttons while in STATE_OPEN.
                    // Entering STATE_ASSIGN_HORSE below blocks further drags and horse selections
                    // until the state returns to open.
                    if (_Button.interactable && _EventIdentifier.StartsWith(prefix) && m_eState == eASSIGN_STATE.STATE_OPEN)
                    {
                        // Example: the identifier horse_42 gives uid 42.
                        int iHorseID = Convert.ToInt32(_EventIdentifier.Split('_')[1]);

                        // The dragged entry becomes the selection first, which also updates the
                        // HUD slots.
                        for (int i = 0; i < m_EntryObjects.Count; i++)
                        {
                            if (m_EntryObjects[i].btnHorse == _Button && _Button != null)
                            {
                                ChangeSelectedHorse(m_EntryObjects[i]);
                            }
                        }

                        // If the uid does not resolve to a horse, the selection has changed but no
                        // drag starts and the state stays open.
                        CEntityHorse horse = CEntityManager.Instance.GetEntityByUID(iHorseID) as CEntityHorse;
                        if (horse != null)
                        {
                            // A copy left over from an earlier drag is removed before a new one is
                            // made.
                            if (m_DragCopy != null)
                            {
                                CEntityManager.Instance.RemoveFromEntityList(m_DragCopy);
                            }
                            m_DragCopy = null;

                            // The copy is a temporary character built from the horse's character
                            // description. It takes the horse's properties and outfit and is
                            // marked as the drag copy of the real horse.
                            m_DragCopy = CEntityFactory.Instance.CreateCharacterTemporary(((CEntityDescriptionCharacter)horse.DescriptionContainer.CharacterDescription), null) as CEntityHorse;
                            m_DragCopy.InitProperties(horse.GetProperty());
                            m_DragCopy.SetOutfit(horse.GetOutfit());
                            m_DragCopy.VisualCharacter.name = "DragCopy_" + horse.uid;
                            m_DragCopy.SetIsDragCopy(true, horse);

                            // The real horse, not the copy, is what later gets assigned.
                            m_DropedChar = horse;

                            ChangeState(eASSIGN_STATE.STATE_ASSIGN_HORSE);

                            // The filter, the selection and the drag all point at the copy;
                            // HandleHudSlotSelectedChar then shows the real horse in every slot.
                            m_SelectionFilter.m_objFilter = m_DragCopy;

                            CHorseFarmCamera.ClearScrollPrevented();
                            CSelectionManager.Instance.SelectEntity(m_DragCopy, true);
                            CSelectionManager.Instance.BeginDrag(true);

                            HandleHudSlotSelectedChar(horse);
                        }

                    }
                }
                break;
        }
    }

    /// <summary>
    /// main button handler for all gui elements 
    /// </summary>
    void HandleButtonInput(Selectable _Button, string _EventIdentifier)
    {

        // btn_close works in every state; all other buttons act only in STATE_OPEN.
        switch (_EventIdentifier)
        {
            case "btn_close":
                {
                    ChangeState(eASSIGN_STATE.STATE_CLOSED);
                }
                break;
            default:
                {
                    // A horse click selects the matching entry.
                    if (_EventIdentifier.StartsWith(prefix) && m_eState == eASSIGN_STATE.STATE_OPEN)
                    {
                        for (int i = 0; i < m_EntryObjects.Count; i++)
                        {
                            if (m_EntryObjects[i].btnHorse == _Button && _Button != null)
                            {
                                ChangeSelectedHorse(m_EntryObjects[i]);
                            }
                        }
                    }
                    else if (_EventIdentifier == "btn_BuyHorse" && m_eState == eASSIGN_STATE.STATE_OPEN)
                    {
                        // The dialog is removed first. If the ShowGUI\\FirstBreed trigger has
                        // fired, an error message with localized text is shown for three seconds;
                        // otherwise the combined GUI opens on the horse shop.
                        CLogicManager.Instance.RemoveLogic(this);
                        if (CQuestTriggers.Instance.CheckTriggered("ShowGUI\\FirstBreed"))
                        {
                            CMessageHUDObject objMessage = new CMessageHUDObject();
                            objMessage.Style = MessageHUDStyle.MessageBoxError;
                            objMessage.Type = MessageHUDType.INSTANT;
                            objMessage.DisplayTime = 3.0f;
                            objMessage.Message = CDralaviaLocaManager.GetInstance().Get(40105);
                            CMessageHUD.Instance.DisplayMessage(objMessage);
                        }
                        else
                        {
                            CCombinedGuiParams param = new CCombinedGuiParams();
                            param.InitOpenHorseShop(false);
                            CCombinedGui.OpenCombinedGui(param);
                        }

                        return;
                    }
                    else if (_EventIdentifier == "btn_BreedingTut" && m_eState == eASSIGN_STATE.STATE_OPEN)
                    {
                        m_HelpTutorialGuestHorse.SetActive(true);
                    }
                    else if (_EventIdentifier == "BtnCloseTutorial" && m_eState == eASSIGN_STATE.STATE_OPEN)
                    {
                        m_HelpTutorialGuestHorse.SetActive(false);
                    }
                }
                break;
        }
    }

    public void OnEmptyClick(CEntity _entity)
    {
        // Closes only on a click that hit no entity, while open, and after the initial delay has
        // run out.
        if (m_eState == eASSIGN_STATE.STATE_OPEN && _entity == null && m_InitialDelay <= 0)
        {
            ChangeState(eASSIGN_STATE.STATE_CLOSED);
        }
    }
    #endregion
    #region Init Horses
    void InitHorses()
    {
        // Old entries are torn down the same way as in OnEnd before the list is rebuilt.
        if (m_EntryObjects != null)
        {
            foreach (CAssignHorseObject entry in m_EntryObjects)
            {
                if (entry.rootObj != null)
                {
                    DestroyImmediate(entry.rootObj);
                }
                if (entry.horse != null)
                {
                    entry.horse.m_OnWishChanged -= OnHorseWishChanged;
                    entry.horse = null;
                }
            }
        }
        m_EntryObjects = null;

        int iNumHorses = 0;

        List<CEntityHorse> ofsorted = new List<CEntityHorse>();
        // Each horse without the IS_FOAL flag is listed, in the order ForeachCharacter yields
        // them; sorting happens at the end.
        CCharacterManager.Instance.ForeachCharacter<CEntityHorse>(
            (CEntityHorse horse) =>
            {
                if (!horse.CheckPropertyFlag(CRTypes.EHorseProperty.IS_FOAL))
                {
                    ofsorted.Add(horse);
                }
            }
        );

        iNumHorses = ofsorted.Count;

        m_EntryObjects = new List<CAssignHorseObject>(iNumHorses);

        // The buy-horse button shows only when there is no adult horse to list.
        if (iNumHorses == 0)
        {
            m_OpenHorseShop.gameObject.SetActive(true);
        }
        else
        {
            m_OpenHorseShop.gameObject.SetActive(false);
        }

        float fEntrySizeY = m_UseEntryTemplate.GetComponent<RectTransform>().sizeDelta.y;
        // Content height is the entry height times the horse count. Example: entries 100 high and
        // 5 horses give a content height of 500.
        float fHeight = fEntrySizeY * iNumHorses;
        RectTransform content = FindTransform("Content");

        float fDiffHeight = fHeight;
        float fPosY = fDiffHeight * 0.5f - (content.rect.height * 0.5f);
        fPosY += m_UseEntryTemplate.GetComponent<RectTransform>().sizeDelta.y * 0.5f;
        content.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, fHeight);

        // The first entry sits at y = -fEntrySizeY/2 and each following one fEntrySizeY lower.
        // With a height of 100, entries are at -50, -150, -250 and so on; the template is moved to
        // the first position too.
        Vector3 vDefaultEntryPos = new Vector3(m_UseEntryTemplate.transform.localPosition.x, - (fEntrySizeY / 2.0f), m_UseEntryTemplate.transform.localPosition.z);
        m_UseEntryTemplate.transform.localPosition = vDefaultEntryPos;

        int iOffs = 0;

        foreach (CEntityHorse horse in ofsorted)
        {
            CAssignHorseObject entry = new CAssignHorseObject();
            entry.param = m_Params;
            entry.horse = horse;
            // Each horse is subscribed here and unsubscribed when the list is rebuilt or the
            // dialog ends.
            entry.horse.m_OnWishChanged += OnHorseWishChanged;
            // Clones share the template's parent, scale and rotation.
            entry.rootObj = Instantiate<GameObject>(m_UseEntryTemplate);
            entry.rootObj.name = "ScrollEntry_" + horse.uid;
            entry.rootObj.transform.SetParent(m_UseEntryTemplate.transform.parent);
            entry.rootObj.transform.localScale = m_UseEntryTemplate.transform.localScale;
            entry.rootObj.transform.localRotation = m_UseEntryTemplate.transform.localRotation;
            entry.rootObj.transform.localPosition = vDefaultEntryPos - new Vector3(0.0f, iOffs * fEntrySizeY, 0.0f);
            entry.rootObj.SetActive(true);
            ++iOffs;

            entry.defaultObj = entry.rootObj.FindScript<RectTransform>("Data").gameObject;
            entry.runningObj = entry.rootObj.FindScript<RectTransform>("Running").gameObject;
            entry.blockObj = entry.rootObj.FindScript<RectTransform>("Block").gameObject;
            entry.selectObj = entry.rootObj.FindScript<RectTransform>("Selected").gameObject;

            CEntityDescriptionCharacter desc = horse.DescriptionContainer.Description as CEntityDescriptionCharacter;
            entry.txtHorseName = entry.rootObj.FindScript<Text>("txt_BLDNAME");
            entry.imgHorse = entry.rootObj.FindScript<Image>("img_Horse");
            Sprite spr = entry.horse.GetAndCacheRenderShot();
            if (spr != null)
            {
                entry.imgHorse.sprite = spr;
            }

            entry.btnHorse = entry.rootObj.FindScript<Button>("btn_Horse");
            // The press, release and drag handlers parse this button name for the uid.
            entry.btnHorse.name = prefix + horse.uid;
            entry.RegisterHorseButtonEvents(GuiScreens);

            Transform offsetArrow = entry.rootObj.transform.FindTransform("Offset_Arrow");
            if (offsetArrow != null)
            {
                entry.offsetArrow = offsetArrow.gameObject;
            }

            // Entries start in a mode where the button is interactable but does not drag by
            // itself; drags are started through OnUGuiButtonEvent.
            entry.ChangeDragHandleMode(CAssignHorseObject.EDRAGHANDLEMODE.ModeNoDragButInteractable);
            entry.imgGender = entry.rootObj.FindScript<Image>("Gender");
            entry.imgAge = entry.rootObj.FindScript<Image>("Age");
            entry.txtRace = entry.rootObj.FindScript<Text>("txt_RASSE");
            entry.txtLevel = entry.rootObj.FindScript<Text>("txt_LVL");
            entry.progressBar = new CUGuiProgressBarBase(
                    entry.rootObj.FindScript<Image>("Fill"),
                    null,
                    entry.rootObj.transform.FindTransform("Bar").GetComponent<RectTransform>()
            );

            // The number of skill slots looked up comes from the entry's own arrays, so Skill_1,
            // Skill_2 and so on must exist in the template.
            for (int i = 1; i <= entry.imgProperties.Length; ++i )
            {
                entry.imgPropertiesSkillRoot[i - 1] = entry.rootObj.FindScript<RectTransform>("Skill_" + i.ToString()).gameObject;
                entry.imgProperties[i - 1] = entry.imgPropertiesSkillRoot[i - 1].FindScript<Image>("Icon");
            }

            // Each Attrib_i child of the template supplies the attribute root, highlight square
            // and value text.
            for (int i = 1; i <= entry.imgAttribRoot.Length; ++i )
            {
                GameObject gameobj = entry.rootObj.transform.FindTransform("Attrib_" + i.ToString()).gameObject;
                if (gameobj != null)
                {
                    entry.imgAttribRoot[i - 1] = gameobj;
                    entry.imgAttribHighlight[i - 1] = gameobj.FindScript<Image>("Square_HauptAttribute");
                    entry.txtAttrib[i - 1] = gameobj.FindScript<Text>("txt_SKILL");
                }
                else
                {
                    throw new GameConfigException("Cant find obj: Attrib_" + i.ToString());
                }
            }

            entry.wishIcon = entry.rootObj.FindScript<CUGuiWishDisplay>("Wish");

            // Only training entries get a cost list and a training cost; OnHorseWishChanged later
            // recomputes that cost.
            if (m_UseEntryTemplate == m_EntryTemplateTraining)
            {
                entry.costList = entry.rootObj.FindScript<CCMonoBehaviour.CGuiResourceList>("CostList");
                entry.costResource = entry.horse.CalcTrainingCost();
            }

            // Update has to run before sorting, because the comparator reads whether the wish icon
            // and the block overlay are active.
            entry.Update();

            m_EntryObjects.Add(entry);
        }

        SortEntryObjectsByDefault();
    }

    public void SortEntryObjectsByDefault()
    {
        // Fewer than two entries need no sorting.
        if(m_EntryObjects.Count <= 1)
        {
            return;
        }

        // The entries' world positions are captured in the current order, the list is sorted, and
        // then the i-th sorted entry is moved to the i-th captured position. The layout stays the
        // same while the order changes.
        List<Vector3> vPos = new List<Vector3>(m_EntryObjects.Count);
        foreach(CAssignHorseObject hsObj in m_EntryObjects)
        {
            vPos.Add(hsObj.rootObj.transform.position);
        }

        // sort handles changed activation status 
        // horses with a shown wish, then blocked horses are sorted to the end
        m_EntryObjects.Sort(SortAssignHorseObjectByDefault);

        int i = 0;
        foreach(CAssignHorseObject hsObj in m_EntryObjects)
        {
            hsObj.rootObj.transform.position = vPos[i];
            ++i;
        }
    }

    /// <summary>
    /// Sorts in ascending order: entries without a visible wish icon first, then unblocked before
    /// blocked, then higher level first, then lower EntityId first. Example: for two unblocked
    /// entries without wishes at levels 5 and 8, b.Level - a.Level = 3 for (5, 8), so the level-8
    /// horse sorts ahead. activeInHierarchy is false when any parent is inactive.
    /// </summary>
    private static int SortAssignHorseObjectByDefault(CAssignHorseObject a, CAssignHorseObject b)
    {
        int iWishA = 0;
        if (a.wishIcon != null)
        {
            iWishA = a.wishIcon.gameObject.activeInHierarchy ? 1 : 0;
        }
        int iWishB = 0;
        if (b.wishIcon != null)
        {
            iWishB = b.wishIcon.gameObject.activeInHierarchy ? 1 : 0;
        }
        int iCompare = iWishA - iWishB;
        if(iCompare != 0)
        {
            return iCompare;
        }

        iCompare = (a.blockObj.activeInHierarchy ? 1 : 0) - (b.blockObj.activeInHierarchy ? 1 : 0);
        if(iCompare != 0)
        {
            return iCompare;
        }

        iCompare = b.horse.Level - a.horse.Level;
        if(iCompare != 0)
        {
            return iCompare;
        }

        return a.horse.EntityId - b.horse.EntityId;
    }
    #endregion
    #region Logic Handle

    /// <summary>
    /// Receives the end of a drag. An invalid drop returns to the open list and removes the copy. A
    /// valid drop records the target building and, in training mode, the training cost, then
    /// continues in OnHandleOverjumpResult, either directly or after the horse handles its running
    /// action.
    /// </summary>
    public void OnDropHorse(CEntityCharacter _char, CEntityStationaryWithSlots _bld, bool bValidDrop)
    {
        if (!bValidDrop)
        {
            ChangeState(eASSIGN_STATE.STATE_OPEN);

            HandleHudSlotSelectedChar(null);

            if (m_DragCopy != null)
            {
                CEntityManager.Instance.RemoveFromEntityList(m_DragCopy);
            }
            m_DragCopy = null;
        }
        else
        {
            // Passes when _char is the non-null real horse, or otherwise the non-null drag copy,
            // and throws in every other case. Example: a drop reporting the copy fails the first
            // test and passes the second.
            if (_char != m_DropedChar || _char == null)
            {
                if (_char != m_DragCopy || m_DragCopy == null)
                {
                    throw new GameConfigException("Invalid Horse Drop in AssignHorseDialog");
                }
            }

            // From here on the real horse is used, even when the drop reported the copy.
            CEntityPersonal.AbortTaskForEntity(m_DropedChar);

            CAudioManager.Instance.Play("sfx_horse_drop");

            m_DropedOnBld = _bld;
            if (m_bAssignTraining)
            {
                m_TrainingCost = (m_DropedChar as CEntityHorse).CalcTrainingCost();
            }

            // When the entry shows running mode, the horse first resolves its wish or current
            // action and reports back through OnHandleOverjumpResult; otherwise the flow continues
            // as if that had succeeded.
            if (CheckHorseRunningMode(m_DropedChar as CEntityHorse))
            {
                m_DropedChar.HandleOverjumpWishOrFinishCurrentAction(OnHandleOverjumpResult);
            }
            else    // no special runningDialog... just continue
            {
                OnHandleOverjumpResult(true);
            }
        }
    }

    /// <summary>
    /// Object sucessfully dropped, but character is running through some buildings we are interested in
    /// </summary>
    public void OnHandleOverjumpResult(bool _result)
    {
        // A success in training mode waits for the training dialog and the purchase. A failure
        // goes straight to ApplyAction(false), and so does any result outside training.
        if (_result && m_bAssignTraining)       // training always has to be bought first
        {
            ChangeState(eASSIGN_STATE.WAIT_TRAINIG_RESULT_CLOSED);
            return;
        }

        ApplyAction(_result);
    }

    public void OnTrainingBuyResult(CDialogResult _result)
    {
        // On confirmation, the cost table carried by the dialog parameters, not m_TrainingCost, is
        // consumed and booked under training for the dropped horse. Either way, the pending cost
        // is cleared before ApplyAction.
        if (_result.m_bOk)
        {
            CPlayerManager.Instance.ConsumeResources(
                (_result.m_DialogParams as CBuyDialogParams).m_CostTable,
                new CResourceKPI(EKPIReason.REASON_TRAINING, m_DropedChar.uid, m_DropedChar.typeId));

            m_TrainingCost = new CResourceTable();
            ApplyAction(true);
        }
        else
        {
            m_TrainingCost = new CResourceTable();
            ApplyAction(false);
        }
    }

    public void ApplyAction(bool _result)
    {
        CDralaviaDebug.LogError("APPLY ACTION: " + _result.ToString());

        // The drag copy is removed on every outcome.
        if (m_DragCopy != null)
        {
            CEntityManager.Instance.RemoveFromEntityList(m_DragCopy);
        }
        m_DragCopy = null;

        if (_result)
        {
            // In the stable-related GUI modes, a success reopens the list so that another horse
            // can be assigned.
            if (CGuiHandler.Instance.Mode == CGuiHandler.MODE.ASSIGN_HORSE_STABLE              ||
                CGuiHandler.Instance.Mode == CGuiHandler.MODE.DRAG_HORSE_STABLE               ||
                CGuiHandler.Instance.Mode == CGuiHandler.MODE.ASSIGN_FOAL_STABLE              ||
                CGuiHandler.Instance.Mode == CGuiHandler.MODE.DRAG_FOAL_STABLE)
            {
                ChangeState(eASSIGN_STATE.STATE_OPEN);

                HandleHudSlotSelectedChar(null);
            }
            else if (m_DropedChar != null && m_DropedOnBld != null && m_DropedOnBld == m_Params.m_DestinationBuilding)
            {
                // In wish and training modes, the drop must land on the destination building from
                // the params. The dialog closes, and the wish link receives the horse and building
                // uids before the building links the wish action, so m_Params.m_WishLink must be
                // set in these modes.
                ChangeState(eASSIGN_STATE.STATE_CLOSED);

                m_Params.m_WishLink.HorseId = m_DropedChar.uid;
                m_Params.m_WishLink.BuildingId = m_Params.m_DestinationBuilding.uid;
                m_DropedOnBld.LinkBuildingWishAction(m_Params.m_WishLink);
            }
            else
            {
                CDralaviaDebug.LogError("INVALID DROP DETECTED (char or building does not match :( )");
                // A mismatch is logged and the list reopens.
                ChangeState(eASSIGN_STATE.STATE_OPEN);

                HandleHudSlotSelectedChar(null);
            }
        }
        else
        {
            // Failure or cancellation reopens the list and resets the HUD slots to the current
            // selection.
            ChangeState(eASSIGN_STATE.STATE_OPEN);

            HandleHudSlotSelectedChar(null);
        }
    }

    #endregion
}
