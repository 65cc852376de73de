/*
 * Builds and drives a scrollable list of grown horses for an exhibition assignment screen, where
 * the player can click or drag a horse out of the list. InitHorses makes one row per horse from a
 * hidden template, subscribes each row to that horse's wish changes, sorts the rows, and scrolls
 * to the horse the owning equipment menu has selected. Pressing or dragging a "horse_" button
 * reads the horse uid from the button's name, spawns a 3D drag copy under HorseDest and moves into
 * the assign state; OnUpdate then moves that copy with the pointer until the pointer is released.
 * OnDropHorse either asks a horse shown as running to resolve its current action first, or accepts
 * the drop at once. OnHandleOverjumpResult then notifies delegateHorseDropped, removes the drag
 * copy and returns to the open state.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using static UnityEngine.Object;


public class CExhibitionAssignHorseComponent : CGuiLogicComponent
{
    /// <summary>
    /// Start of every horse button name, followed by the horse uid. Button handlers match
    /// identifiers against this prefix and read the uid back from the part after the underscore.
    /// </summary>
    private string prefix = "horse_";
    private string prefixSkip = "skip_";

    /// <summary>
    /// Invoked only after an accepted drop, with the dragged horse and the drop point in
    /// canvas-local coordinates.
    /// </summary>
    public CDralaviaGenericDelegate<Action<CEntityHorse, Vector2>> delegateHorseDropped;

    public enum eASSIGN_STATE
    {
        /// <summary>
        /// Starting at -1 means the first ChangeState call can never match the current state, so
        /// entering STATE_OPEN always runs its setup.
        /// </summary>
        STATE_UNINITIALIZED = -1,
        STATE_OPEN,
        STATE_ASSIGN_HORSE
    }

    private eASSIGN_STATE m_eState = eASSIGN_STATE.STATE_UNINITIALIZED;
    private Canvas m_Canvas;
    private GameObject m_HorseDest;
    private GameObject m_HorseSelectRoot;
    private GameObject m_EntryTemplate;
    private List<CAssignHorseObject> m_EntryObjects;
    /// <summary>
    /// Height of one list row, cached by InitHorses for the scroll math in ScrollTo.
    /// </summary>
    private float m_fElementSize = 1f;

    private CEntityHorse m_draggedHorse;
    /// <summary>
    /// Drop point in the canvas RectTransform's local space, or a far-off sentinel when the horse
    /// was clicked in the list instead of dragged.
    /// </summary>
    private Vector2 m_droppedPos = Vector3.zero;
    private CVisualCharacter m_HorseDragObj;
    /// <summary>
    /// Set by CheckHorseRunningMode from the horse's virtual birthday wish. A failed overjump then
    /// rebuilds the whole list.
    /// </summary>
    private bool m_bRefreshListAfterOverjumpFailed;
    /// <summary>
    /// Screen position at button press, used to tell a click from a drag or scroll when the button
    /// is released.
    /// </summary>
    private Vector3 m_vPointerDownPos = Vector3.zero;
    /// <summary>
    /// True while an asynchronous overjump request is outstanding. OnDropHorse ignores further
    /// drops until the callback clears it.
    /// </summary>
    private bool m_bOverjumpPending;

    protected override void OnInitGuiElements()
    {
        base.OnInitGuiElements();

        // Only the first GUI screen's Canvas is used for all pointer-to-canvas conversions.
        m_Canvas = GuiLogic.GuiScreens[0].gameObject.GetComponent<Canvas>();
        m_HorseSelectRoot = FindTransform("HorseSelect", true).gameObject;
        m_HorseDest = CUnityUtils.FindTransform(m_HorseSelectRoot.transform, "HorseDest").gameObject;
        m_EntryTemplate = CUnityUtils.FindTransform(m_HorseSelectRoot.transform, "ScrollEntry").gameObject;
        // The template stays hidden and serves only as the source of clones for each row.
        m_EntryTemplate.gameObject.SetActive(false);

        InitHorses();

        // Switches the GUI handler into horse-assignment mode, because the state is still
        // uninitialized at this point.
        ChangeState(eASSIGN_STATE.STATE_OPEN);
    }

    protected override void OnDeinitGuiElements()
    {
        base.OnDeinitGuiElements();

        // Tears down the drag copy and the rows, and unsubscribes from each horse so wish events
        // no longer reach this component.
        if (m_HorseDragObj != null)
        {
            DestroyImmediate(m_HorseDragObj);
            m_HorseDragObj = null;
        }

        if (m_EntryObjects != null)
        {
            foreach (CAssignHorseObject obj in m_EntryObjects)
            {
                if (obj.rootObj != null)
                    GameObject.DestroyImmediate(obj.rootObj);

                if (obj.horse != null)
                {
                    obj.horse.m_OnWishChanged -= OnHorseWishChanged;
                    obj.horse = null;
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the list from scratch. It also runs after a failed overjump, so it first destroys
    /// the old rows and unsubscribes them before creating new ones.
    /// </summary>
    private void InitHorses()
    {
        CAssignHorseParam param = new CAssignHorseParam();
        param.m_eMode = CAssignHorseParam.EMODE.ASSIGN_EVENT;

        if (m_EntryObjects != null)
        {
            foreach (CAssignHorseObject obj in m_EntryObjects)
            {
                if (obj.rootObj != null)
                    GameObject.DestroyImmediate(obj.rootObj);

                if (obj.horse != null)
                {
                    obj.horse.m_OnWishChanged -= OnHorseWishChanged;
                    obj.horse = null;
                }
            }
        }

        m_EntryObjects = null;

        int numElements = 0;

        List<CEntityHorse> CharList = new List<CEntityHorse>();

        // Horses flagged IS_FOAL are left out, so the list holds only grown horses.
        CCharacterManager.Instance.ForeachCharacter(delegate (CEntityHorse horse)
        {
            if (!horse.CheckPropertyFlag(CRTypes.EHorseProperty.IS_FOAL))
                CharList.Add(horse);
        });

        numElements = CharList.Count;

        m_EntryObjects = new List<CAssignHorseObject>(numElements);

        float fElementSize = m_EntryTemplate.GetComponent<RectTransform>().sizeDelta.y;
        // Content height grows one row per horse. For example, 80-unit rows and 3 horses give a
        // height of 240.
        float fContentHeight = fElementSize * numElements;
        m_fElementSize = fElementSize;

        RectTransform ScrollRect = CUnityUtils.FindTransform(m_HorseSelectRoot.transform, "Content").GetComponent<RectTransform>();
        float fViewHeight = fContentHeight;
        float fOffsetElements = (fViewHeight - ScrollRect.rect.height) * 0.5f;
        float fOffsetTopElement = fOffsetElements + (m_EntryTemplate.GetComponent<RectTransform>().sizeDelta.y * 0.5f);
        ScrollRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, fContentHeight);

        // Rows hang downward from the content top: the first row's centre is half a row below it.
        // With 80-unit rows, centres land at -40, -120 and -200.
        Vector3 fPosTopEntry = new Vector3(m_EntryTemplate.transform.localPosition.x, -(fElementSize / 2), m_EntryTemplate.transform.localPosition.z);
        m_EntryTemplate.transform.localPosition = fPosTopEntry;

        int nCurrElement = 0;
        foreach (CEntityHorse horse in CharList)
        {
            CAssignHorseObject newEntry = new CAssignHorseObject();
            newEntry.param = param;
            newEntry.horse = horse;
            // Each subscription made here is undone in OnDeinitGuiElements and at the start of the
            // next InitHorses.
            newEntry.horse.m_OnWishChanged += OnHorseWishChanged;

            newEntry.rootObj = GameObject.Instantiate(m_EntryTemplate);
            newEntry.rootObj.name = "ScrollEntry_" + horse.uid;
            newEntry.rootObj.transform.SetParent(m_EntryTemplate.transform.parent);
            newEntry.rootObj.transform.localScale = m_EntryTemplate.transform.localScale;
            newEntry.rootObj.transform.localRotation = m_EntryTemplate.transform.localRotation;
            newEntry.rootObj.transform.localPosition = fPosTopEntry - new Vector3(0, nCurrElement * fElementSize, 0);
            newEntry.rootObj.SetActive(true);
            nCurrElement++;

            newEntry.defaultObj = CUnityUtils.FindScript<RectTransform>(newEntry.rootObj, "Data").gameObject;
            newEntry.runningObj = CUnityUtils.FindScript<RectTransform>(newEntry.rootObj, "Running").gameObject;
            newEntry.blockObj = CUnityUtils.FindScript<RectTransform>(newEntry.rootObj, "Block").gameObject;
            newEntry.selectObj = CUnityUtils.FindScript<RectTransform>(newEntry.rootObj, "Selected").gameObject;

            CEntityDescriptionCharacter horseDesc = horse.DescriptionContainer.Description as CEntityDescriptionCharacter;

            newEntry.txtHorseName = CUnityUtils.FindScript<Text>(newEntry.rootObj, "txt_BLDNAME");
            newEntry.imgHorse = CUnityUtils.FindScript<Image>(newEntry.rootObj, "img_Horse");
            Sprite hSprite = newEntry.horse.GetAndCacheRenderShot();
            if (hSprite != null) { newEntry.imgHorse.sprite = hSprite; }

            newEntry.btnHorse = CUnityUtils.FindScript<Button>(newEntry.rootObj, "btn_Horse");
            // The uid is embedded in the button name. HandleButtonInput and the BeginDrag handler
            // take it from index 1 of a split on '_', so the prefix must hold exactly one
            // underscore, at its end.
            newEntry.btnHorse.name = prefix + horse.uid;
            newEntry.RegisterHorseButtonEvents(GuiLogic.GuiScreens);

            newEntry.imgGender = CUnityUtils.FindScript<Image>(newEntry.rootObj, "Gender");
            newEntry.imgAge = CUnityUtils.FindScript<Image>(newEntry.rootObj, "Age");
            newEntry.txtRace = CUnityUtils.FindScript<Text>(newEntry.rootObj, "txt_RASSE");
            newEntry.txtLevel = CUnityUtils.FindScript<Text>(newEntry.rootObj, "txt_LVL");

            // Skill slots are looked up by name as Skill_1 through Skill_N, where N is the length
            // of the entry's imgProperties array.
            for (int i = 1; i <= newEntry.imgProperties.Length; i++)
            {
                GameObject prop_root = CUnityUtils.FindScript<RectTransform>(newEntry.rootObj, "Skill_" + i).gameObject;
                newEntry.imgPropertiesSkillRoot[i - 1] = prop_root;
                newEntry.imgProperties[i - 1] = CUnityUtils.FindScript<Image>(prop_root, "Icon");
            }

            for (int i = 1; i <= newEntry.imgAttribRoot.Length; i++)
            {
                GameObject sq_root = CUnityUtils.FindTransform(newEntry.rootObj.transform, "Attrib_" + i).gameObject;
                // A missing attribute slot aborts the build with a GameConfigException instead of
                // leaving a gap in the row.
                if (sq_root != null)
                {
                    newEntry.imgAttribRoot[i - 1] = sq_root;
                    newEntry.imgAttribHighlight[i - 1] = CUnityUtils.FindScript<Image>(sq_root, "Square_HauptAttribute");
                    newEntry.txtAttrib[i - 1] = CUnityUtils.FindScript<Text>(sq_root, "txt_SKILL");
                }
                else
                {
                    throw new GameConfigException("Cant find obj: Attrib_" + i);
                }
            }
            newEntry.wishIcon = CUnityUtils.FindScript<CUGuiWishDisplay>(newEntry.rootObj, "Wish");
            newEntry.Update();

            m_EntryObjects.Add(newEntry);
        }

        // Sorting runs only after every row exists and has been filled by Update, because the sort
        // reads each row's Block visibility.
        SortEntryObjectsByDefault();
        UpdateSelected();
        ScrollToSelected();
    }

    /// <summary>
    /// Returns null when this component is not hosted by a CExhibitionEquipmentMenu, in which case
    /// no row matches the selection.
    /// </summary>
    CEntityHorse GetSelectedHorse()
    {
        CExhibitionEquipmentMenu exMenu = this.GuiLogic as CExhibitionEquipmentMenu;
        if (exMenu != null)
        {
            return exMenu.GetSelectedHorse();
        }

        return null;
    }

    /// <summary>
    /// Marks exactly the row whose horse is the menu's selected horse. If no horse is selected,
    /// every row is cleared.
    /// </summary>
    public void UpdateSelected()
    {
        if (m_EntryObjects == null) return;
        if (m_EntryObjects.Count > 0)
        {
            foreach (CAssignHorseObject entry in m_EntryObjects)
            {
                if (entry.horse == GetSelectedHorse())
                {
                    entry.Selected = true;
                }
                else
                {
                    entry.Selected = false;
                }
            }
        }
    }

    public void ScrollToSelected()
    {
        if (m_EntryObjects == null) return;
        if (m_EntryObjects.Count > 0)
        {
            foreach (CAssignHorseObject entry in m_EntryObjects)
            {
                if (entry.horse == GetSelectedHorse())
                {
                    ScrollTo(entry);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Maps a row index to the ScrollRect's vertical normalized position, where 1 is the top.
    /// offScreen is the number of rows beyond the first that fit in the viewport. Example: a
    /// viewport of 500, rows of 100 and 10 entries give offScreen 4 and a step of 1/(10-1-4) = 0.2.
    /// Index 3 then scrolls to 0.4, and index 6 would give -0.2, which is clamped to 0.
    /// </summary>
    void ScrollTo(CAssignHorseObject _object)
    {
        ScrollRect rect = CUnityUtils.FindScript<ScrollRect>(m_HorseSelectRoot, "ScrollElements", true);
        if (rect == null)
        {
            return;
        }

        // With zero or one entry, or no target, the list simply shows its top.
        if (m_EntryObjects.Count <= 1 || _object == null)
        {
            rect.verticalNormalizedPosition = 1;
            return;
        }

        int _num = 0;
        for (int i = 0; i < m_EntryObjects.Count; i++)
        {
            if (m_EntryObjects[i] == _object)
            {
                _num = i;
            }
        }

        float _height = rect.GetComponent<RectTransform>().sizeDelta.y;
        float offScreen = (_height - m_fElementSize) / m_fElementSize;
        float scrollStep = 1f / (m_EntryObjects.Count - 1 - offScreen);

        rect.verticalNormalizedPosition = Mathf.Clamp(1f - ((float)_num * scrollStep), 0, 1);
    }

    /// <summary>
    /// Keeps the row slots on screen fixed and reorders which entry sits in each slot. Positions
    /// are saved in the current list order, the list is sorted, and the saved positions are handed
    /// out again in the new order.
    /// </summary>
    public void SortEntryObjectsByDefault()
    {
        if (m_EntryObjects.Count <= 1)
        {
            return;
        }

        List<Vector3> oldPositions = new List<Vector3>(m_EntryObjects.Count);
        foreach (CAssignHorseObject obj in m_EntryObjects)
        {
            oldPositions.Add(obj.rootObj.transform.position);
        }

        m_EntryObjects.Sort(SortAssignHorseObjectByDefault);
        int counter = 0;
        foreach (CAssignHorseObject obj in m_EntryObjects)
        {
            obj.rootObj.transform.position = oldPositions[counter];

            counter++;
        }
    }

    /// <summary>
    /// Blocked rows go last, then higher levels come first, then lower EntityId comes first. For
    /// example, two unblocked horses at level 5 with ids 12 and 7 put id 7 first.
    /// </summary>
    static int SortAssignHorseObjectByDefault(CAssignHorseObject a, CAssignHorseObject b)
    {
        int aIsBlocked = a.blockObj.activeInHierarchy ? 1 : 0;
        int bIsBlocked = b.blockObj.activeInHierarchy ? 1 : 0;
        int tmp = aIsBlocked - bIsBlocked;
        if (tmp != 0)
        {
            return tmp;
        }

        // Level
        tmp = b.horse.Level - a.horse.Level;
        if (tmp != 0)
        {
            return tmp;
        }

        // ID
        return a.horse.EntityId - b.horse.EntityId;
    }

    /// <summary>
    /// Re-entering the current state does nothing. Entering STATE_OPEN puts the GUI handler back in
    /// assignment mode, and STATE_ASSIGN_HORSE has no setup of its own.
    /// </summary>
    void ChangeState(eASSIGN_STATE _state)
    {
        if (m_eState == _state) return;

        switch (_state)
        {
            case eASSIGN_STATE.STATE_OPEN:
                {
                    CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.ASSIGN_EVENT_HORSES);
                    break;
                }
            case eASSIGN_STATE.STATE_ASSIGN_HORSE:
                {
                    break;
                }
        }

        m_eState = _state;
    }

    private void OnHorseWishChanged(CCharacterWish _wish)
    {
        // Wish updates are ignored while the component is inactive.
        if (Active == false)
            return;

        foreach (CAssignHorseObject entry in m_EntryObjects)
        {
            if (entry.horse != null && entry.horse == _wish.Char)
            {
                entry.Update();
            }
        }
    }

    /// <summary>
    /// In the assign state, the drag copy follows the pointer while input is held. The first frame
    /// without input drops it at the pointer.
    /// </summary>
    public override void OnUpdate()
    {
        base.OnUpdate();

        switch (m_eState)
        {
            case eASSIGN_STATE.STATE_OPEN:
                {
                    break;
                }
            case eASSIGN_STATE.STATE_ASSIGN_HORSE:
                {
                    if (m_HorseDragObj != null)
                    {
                        if (CInputManager.Instance.InputClick)
                        {
                            Vector3 mouseDownPos = Input.mousePosition;
                            Vector2 pos;

                            RectTransformUtility.ScreenPointToLocalPointInRectangle(m_Canvas.transform as RectTransform, Input.mousePosition, m_Canvas.worldCamera, out pos);
                            m_HorseDragObj.transform.position = m_Canvas.transform.TransformPoint(pos);
                        }
                        else
                        {
                            // This is called every frame once input stops. The m_bOverjumpPending
                            // guard in OnDropHorse turns the repeat calls into no-ops while a
                            // request is outstanding.
                            OnDropHorse(false);
                        }

                    }

                    break;
                }
        }
    }

    /// <summary>
    /// Reports whether the horse's row shows the running mode. It always resets the refresh flag
    /// first and then copies the horse's virtual-birthday-wish flag, so a stale value never carries
    /// over from an earlier drop.
    /// </summary>
    private bool CheckHorseRunningMode(CEntityHorse _horse)
    {
        m_bRefreshListAfterOverjumpFailed = false;

        if (_horse == null)
        {
            return false;
        }

        foreach (CAssignHorseObject obj in m_EntryObjects)
        {
            if (obj.horse == _horse)
            {
                m_bRefreshListAfterOverjumpFailed = obj.horse.IsVirtualBirthdayWish;
                return obj.IsRunningModeShown();
            }
        }
        return false;
    }

    public override void OnUGuiButtonReleased(Selectable _Button, string _EventIdentifier)
    {
        base.OnUGuiButtonReleased(_Button, _EventIdentifier);

        // A release on a horse button counts as a click only if the pointer moved 10 screen units
        // or less since it was pressed. Longer moves are left to drag and scroll handling.
        if (_EventIdentifier.StartsWith(prefix))
        {
            if ((Input.mousePosition - m_vPointerDownPos).magnitude > 10)
            {
                return;
            }
        }

        HandleButtonInput(_Button, _EventIdentifier);
    }

    public override void OnUGuiButtonPressed(Selectable _Button, string _EventIdentifier)
    {
        base.OnUGuiButtonPressed(_Button, _EventIdentifier);

        if (_EventIdentifier.StartsWith(prefix))
        {
            m_vPointerDownPos = Input.mousePosition;
        }
    }

    /// <summary>
    /// A click builds the same drag copy as a drag start but keeps it hidden, then drops it at once
    /// through OnDropHorse(true), so a click assigns the horse without any pointer movement.
    /// </summary>
    private void HandleButtonInput(Selectable _Button, string _EventIdentifier)
    {
        if (_EventIdentifier.StartsWith(prefix))
        {
            if (m_eState == eASSIGN_STATE.STATE_OPEN)
            {
                if (m_HorseDragObj != null)
                {
                    // Any earlier drag copy is discarded first, so only one copy exists at a time.
                    DestroyImmediate(m_HorseDragObj.gameObject);
                    m_HorseDragObj = null;
                    m_draggedHorse = null;
                }

                // Convert.ToInt32 throws if the text after the first underscore is not a number.
                int dragButtonIndex = Convert.ToInt32((_Button).name.Split('_')[1]);
                CEntityHorse entity = CEntityManager.Instance.GetEntityByUID(dragButtonIndex) as CEntityHorse;
                if (entity != null)
                {
                    ChangeState(eASSIGN_STATE.STATE_ASSIGN_HORSE);
                    CGuiHandler.Instance.Mode = CGuiHandler.MODE.DRAG_EVENT_HORSE;
                    m_draggedHorse = entity;
                    m_HorseDragObj = entity.VisualCharacter.InstantiateDisabled();
                    if (m_HorseDragObj)
                        m_HorseDragObj.ApplyDragShader(true);
                    m_HorseDragObj.ApplyGuiEventBreedingDragSettings();
                    m_HorseDragObj.transform.SetParent(m_HorseDest.transform, false);
                    m_HorseDragObj.transform.localPosition = Vector3.zero;
                    m_HorseDragObj.transform.localScale = new Vector3(15, 15, 15);
                    m_HorseDragObj.transform.rotation = Quaternion.identity;
                    m_HorseDragObj.transform.localRotation = Quaternion.EulerAngles(new Vector3(0, 2.355f, 0));
                    // Hidden because a click never shows the dragged copy.
                    m_HorseDragObj.gameObject.SetActive(false);

                    OnDropHorse(true);
                }
            }
        }
    }

    public override void OnUGuiButtonEvent(EventTriggerType _EventType, Selectable _Button, string _Identifier)
    {
        base.OnUGuiButtonEvent(_EventType, _Button, _Identifier);

        switch (_EventType)
        {
            // Starting a drag on an interactable horse button in the open state spawns a visible
            // drag copy. OnUpdate then moves it each frame until release.
            case EventTriggerType.BeginDrag:
                {
                    if (_Button.interactable && _Identifier.StartsWith(prefix))
                    {
                        if (m_eState == eASSIGN_STATE.STATE_OPEN)
                        {
                            if (m_HorseDragObj != null)
                            {
                                DestroyImmediate(m_HorseDragObj.gameObject);
                                m_HorseDragObj = null;
                                m_draggedHorse = null;
                            }

                            // Unlike the click path, the uid is read from the event identifier
                            // here rather than from the button's name.
                            int dragButtonIndex = Convert.ToInt32(_Identifier.Split('_')[1]);
                            CEntityHorse entity = CEntityManager.Instance.GetEntityByUID(dragButtonIndex) as CEntityHorse;
                            if (entity != null)
                            {
                                ChangeState(eASSIGN_STATE.STATE_ASSIGN_HORSE);
                                CGuiHandler.Instance.Mode = CGuiHandler.MODE.DRAG_EVENT_HORSE;
                                m_draggedHorse = entity;
                                m_HorseDragObj = entity.VisualCharacter.InstantiateDisabled();
                                if (m_HorseDragObj)
                                    m_HorseDragObj.ApplyDragShader(true);
                                m_HorseDragObj.ApplyGuiEventBreedingDragSettings();
                                m_HorseDragObj.transform.SetParent(m_HorseDest.transform, false);
                                m_HorseDragObj.transform.localPosition = Vector3.zero;
                                m_HorseDragObj.transform.localScale = new Vector3(15, 15, 15);
                                m_HorseDragObj.transform.rotation = Quaternion.identity;
                                m_HorseDragObj.transform.localRotation = Quaternion.EulerAngles(new Vector3(0, 2.355f, 0));
                            }
                        }
                    }

                    break;
                }
        }
    }

    /// <summary>
    /// Does nothing without a drag copy or while an overjump request is still pending. Otherwise it
    /// records the drop point and either waits for the horse to resolve its current action or
    /// accepts the drop directly.
    /// </summary>
    public void OnDropHorse(bool _OnListClick)
    {
        if (m_HorseDragObj != null && !m_bOverjumpPending)
        {
            if (_OnListClick)
            {
                // A point far outside any canvas area, so receivers of delegateHorseDropped get a
                // position that no real pointer drop produces.
                m_droppedPos = new Vector2(-999999, -999999);
            }
            else
            {
                Vector3 mouseDownPos = Input.mousePosition;

                RectTransformUtility.ScreenPointToLocalPointInRectangle(m_Canvas.transform as RectTransform, Input.mousePosition, m_Canvas.worldCamera, out m_droppedPos);
            }

            if (CheckHorseRunningMode(m_draggedHorse))
            {
                m_bOverjumpPending = true;
                // OnHandleOverjumpResult runs when the horse reports back. Until then,
                // m_bOverjumpPending blocks further drops.
                m_draggedHorse.HandleOverjumpWishOrFinishCurrentAction(OnHandleOverjumpResult);
            }
            else
            {
                OnHandleOverjumpResult(true);
            }
        }
    }

    /// <summary>
    /// Runs for every drop, whether accepted directly or after an overjump. On success it refreshes
    /// the horse's row and notifies the listener. On failure it rebuilds the list only if the
    /// birthday-wish flag was recorded. Either way it then updates the selection, plays the drop
    /// sound, removes the drag copy and returns to the open state.
    /// </summary>
    private void OnHandleOverjumpResult(bool _result)
    {
        m_bOverjumpPending = false;
        if (_result)
        {
            foreach (CAssignHorseObject entry in m_EntryObjects)
            {
                if (entry.horse == m_draggedHorse)
                {
                    entry.Update();
                }
            }
            if (delegateHorseDropped != null && delegateHorseDropped.Valid)
            {
                delegateHorseDropped.Invoke(m_draggedHorse, m_droppedPos);
            }
        }
        else if (m_bRefreshListAfterOverjumpFailed)
        {
            m_bRefreshListAfterOverjumpFailed = false;
            InitHorses();
        }

        UpdateSelected();
        // This runs before the drag copy is destroyed, because m_draggedHorse is cleared in that
        // cleanup step.
        m_draggedHorse.PlayDropSound(_result);

        if (m_HorseDragObj != null)
        {
            DestroyImmediate(m_HorseDragObj.gameObject);
            m_HorseDragObj = null;
            m_draggedHorse = null;
        }

        ChangeState(eASSIGN_STATE.STATE_OPEN);
    }
}
