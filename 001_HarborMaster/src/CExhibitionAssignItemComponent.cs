/*
 * Shows the items of one exhibition equipment category as a scrolling list and lets the player
 * pick one by dragging its icon or tapping its entry. InitCategory rebuilds the list from the shop
 * data cache, sorts it and fills each entry through AssignObjectGuiElements. When the exhibition
 * inventory reports a change, AssignObjectGuiElements runs again for that one entry. Button
 * callbacks start a drag in BeginDragItem, which switches to STATE_ASSIGN_ITEM. OnUpdate then
 * moves the drag image with the pointer and calls OnDropItem on release, which reports the item
 * and canvas position through delegateItemDropped and returns to STATE_OPEN. m_Objects maps item
 * ids to spawned entries, and m_ObjectList keeps them in display order.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using HorseFarm;
using HorseFarm.Exhibitions;
using static UnityEngine.Object;


public class CExhibitionAssignItemComponent : CGuiLogicComponent
{
    /// <summary>
    /// Category ids are this prefix followed by the enum's integer value, so a category with value
    /// 2 becomes "ExhibEquip2"; see GetCategoryStringId.
    /// </summary>
    public static string CategoriesPrefix = "ExhibEquip";

    /// <summary>
    /// Invoked by OnDropItem with the dropped item and the pointer position in the canvas's local
    /// space.
    /// </summary>
    public CDralaviaGenericDelegate<Action<CExhibitionItemDescription, Vector2>> delegateItemDropped;

    public enum eASSIGN_STATE
    {
        STATE_UNINITIALIZED = -1,
        STATE_OPEN = 0,
        STATE_ASSIGN_ITEM,
    }
    /// <summary>
    /// Starts uninitialized, so OnUpdate and the input handlers ignore everything until
    /// OnInitGuiElements switches to STATE_OPEN.
    /// </summary>
    eASSIGN_STATE m_eState = eASSIGN_STATE.STATE_UNINITIALIZED;

    Canvas m_Canvas;

    GameObject m_ItemDest;
    Image m_DragObject;
    Dictionary<int, GameObject> m_Objects = new Dictionary<int, GameObject>();
    List<GameObject> m_ObjectList = new List<GameObject>();
    CExhibitionItemDescription m_DraggedItem;
    GameObject m_ItemSelectRoot;
    GameObject m_EntryTemplate;
    GameObject m_SelectedObject;
    /// <summary>
    /// Ids flagged new for the current category. InitCategory fills this set and
    /// AssignObjectGuiElements reads it, so no entry can be filled before InitCategory has run.
    /// </summary>
    HashSet<int> m_CategoryNewUnlocks;
    float m_fElementSize = 1.0f;
    /// <summary>
    /// Button identifiers are this prefix plus the item id, such as "item_42"; the input handlers
    /// split on '_' and parse the second part back to 42.
    /// </summary>
    string prefix = "item_";
    /// <summary>
    /// Screen position recorded on press, so that a release can be told apart from a scroll
    /// gesture.
    /// </summary>
    Vector3 m_vPointerDownPos = Vector3.zero;

    RectTransform m_content;

    public CExhibitionEquipmentMenu EquipmentMenu { get { return GuiLogic as CExhibitionEquipmentMenu; } }
    
    protected override void OnInitGuiElements()
    {
        base.OnInitGuiElements();
        // The canvas of the first screen is used for all pointer-to-canvas conversions.
        m_Canvas = GuiLogic.GuiScreens[0].gameObject.GetComponent<Canvas>();

        m_ItemSelectRoot = FindTransform("ItemShop", true).gameObject;
        m_EntryTemplate = CUnityUtils.FindTransform(m_ItemSelectRoot.transform, "ScrollEntry").gameObject;
        // The template stays hidden; InitCategory clones it and activates only the clones.
        m_EntryTemplate.gameObject.SetActive(false);
        m_content = CUnityUtils.FindTransform(m_ItemSelectRoot.transform, "Content").GetComponent<RectTransform>();

        m_ItemDest = FindTransform("ItemDest_WICHTIG", true).gameObject;

        m_DragObject = FindElement<Image>("DragObject", true);
        m_DragObject.gameObject.SetActive(false);

        // Subscribed here and removed in OnDeinitGuiElements, so these two calls must stay paired
        // or the inventory keeps calling into a torn-down component.
        CExhibitionInventoryManager.Instance.Inventory.delegateInventoryChanged += OnExhibitionInventoryChanged;

        ChangeState(eASSIGN_STATE.STATE_OPEN);
    }

    protected override void OnDeinitGuiElements()
    {
        base.OnDeinitGuiElements();
        CExhibitionInventoryManager.Instance.Inventory.delegateInventoryChanged -= OnExhibitionInventoryChanged;
    }

    void ChangeState(eASSIGN_STATE _state)
    {
        // Setting the current state again does nothing.
        if (m_eState == _state)
        {
            return;
        }

        m_eState = _state;
    }

    public void InitCategory(EExhibitionAssignCategory _categ)
    {
        float fOldPos = -1.0f;
        // The scroll position is kept only when the previous list had a selected entry; otherwise
        // the list scrolls to the selection after rebuilding.
        if (m_SelectedObject != null && m_ObjectList.Contains(m_SelectedObject))
        {
            ScrollRect scroller = CUnityUtils.FindScript<ScrollRect>(m_ItemSelectRoot, "ScrollElements", true);
            if (scroller != null)
            {
                fOldPos = scroller.verticalNormalizedPosition;
            }
        }

        m_SelectedObject = null;

        // DestroyImmediate removes the old entries within this call, before the new clones are
        // parented under the same content root.
        foreach (var obj in m_Objects.Values)
        {
            DestroyImmediate(obj);
        }
        m_Objects.Clear();
        m_ObjectList.Clear();
        string categName = GetCategoryStringId(_categ);
        List <IShopItemDescription> entriesInCategory = CSingleton<CShopDataCache>.GetInstance().GetAllEntitiesInCategoryOrNull(categName);
        // A missing category yields an empty list, so the content shrinks to zero height and no
        // entries are created.
        if (entriesInCategory == null)
        {
            entriesInCategory = new List<IShopItemDescription>();
        }
        int size = entriesInCategory.Count;
        // The cache's new-unlock flags for this category are read and then cleared on every
        // rebuild.
        m_CategoryNewUnlocks = CSingleton<CShopDataCache>.GetInstance().GetNewUnlocksOfCategory(categName);
        CSingleton<CShopDataCache>.GetInstance().ClearNewUnlocksOfCategory(categName);

        float fSingleSize = m_EntryTemplate.GetComponent<RectTransform>().sizeDelta.y;
        // Entries are stacked without gaps, so the content height is entry height times count; 4
        // entries of height 100 give 400.
        float fHeight = fSingleSize * size;
        m_fElementSize = fSingleSize;

        // Sorting happens before cloning, so list order is display order; see SortCategoryItems.
        entriesInCategory.Sort(SortCategoryItems);

        float totalHeight = fHeight;

        float fInitialHeight = (totalHeight - m_content.rect.height) * 0.5f + m_EntryTemplate.GetComponent<RectTransform>().sizeDelta.y * 0.5f;
        m_content.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, fHeight);
        // The template's center sits half an entry below the top, and clone i is placed i entries
        // further down. With height 100 the centers land at -50, -150, -250 and -350.
        m_EntryTemplate.transform.localPosition = new Vector3(m_EntryTemplate.transform.localPosition.x, -fSingleSize / 2, m_EntryTemplate.transform.localPosition.z);
        
        int iObj = 0;
        // Each shop entry is cast to CExhibitionItemDescription by this loop, so every entry in an
        // exhibition category must be of that type or the cast throws.
        foreach (CExhibitionItemDescription elem in entriesInCategory)
        {
            
            GameObject newObj = GameObject.Instantiate(m_EntryTemplate);
            newObj.name = "ScrollEntry_" + elem.m_Id;
            newObj.transform.SetParent(m_EntryTemplate.transform.parent);
            newObj.transform.localScale = m_EntryTemplate.transform.localScale;
            newObj.transform.localRotation = m_EntryTemplate.transform.localRotation;
            newObj.transform.localPosition = m_EntryTemplate.transform.localPosition - new Vector3(0, ((float)iObj) * fSingleSize, 0);
            newObj.SetActive(true);
            iObj++;

            AssignObjectGuiElements(elem, newObj);

            Button btn = CUnityUtils.FindScript<Button>(newObj.gameObject, "btn_building", true);
            // Each screen is registered as a receiver so that the entry's presses, releases and
            // pointer-down events reach the handlers below.
            foreach (CUGuiScreen scr in GuiLogic.GuiScreens)
            {
                if (scr != null)
                {
                    scr.SetupCallbackReceiver(btn);
                    scr.AddTriggerEvents(btn, EUGuiEvents.POINTER_DOWN);
                }
            }
            // Encodes the item id so that HandleButtonInput and OnUGuiButtonEvent can parse it
            // back.
            btn.GetComponent<CUGuiButtonData>().m_ButtonIdentifier = prefix + elem.m_Id;
            m_Objects.Add(elem.m_Id, newObj);
            m_ObjectList.Add(newObj);
        }

        // A non-negative saved position means the old list had a selection, so its scroll offset
        // is restored instead of jumping to the selection.
        if (fOldPos >= 0.0f)
        {
            ScrollRect scroller = CUnityUtils.FindScript<ScrollRect>(m_ItemSelectRoot, "ScrollElements", true);
            if (scroller != null)
            {
                scroller.verticalNormalizedPosition = fOldPos;
            }
        }
        else
        {
            ScrollToSelected();
        }
    }

    /// <summary>
    /// Refreshes one entry from the current inventory, equipment and player level. It can be called
    /// again on an existing entry because each part is set to both its on and off state.
    /// </summary>
    void AssignObjectGuiElements(CExhibitionItemDescription _desc, GameObject _obj)
    {
        Sprite icon = CSingleton<CExhibitionItemSpriteInfo>.GetInstance().GetExhibitionItemSprite(_desc.Spritename);
        if (icon != null)
        {
            CUnityUtils.FindScript<Image>(_obj.gameObject, "img_building", true).sprite = icon;
        }

        int itemAmount = CExhibitionInventoryManager.Instance.GetItemAmount(_desc.m_Id);

        bool bIsInInventory = itemAmount > 0;
        // The entry counts as equipped when its id occupies its slot on the exhibition linked to
        // the equipment menu.
        bool bIsEquipped = EquipmentMenu.ExhibitionLink.GetItemInSlot(_desc.EquipSlot) == _desc.m_Id;

        Text nameText = CUnityUtils.FindScript<Text>(_obj, "txt_BLDNAME", true);
        nameText.text = CDralaviaLocaManager.GetInstance().Get(_desc.m_LocaId);

        Image iconNew = CUnityUtils.FindScript<Image>(_obj, "Icon_NEW", true);
        bool bIsNew = m_CategoryNewUnlocks.Contains(_desc.m_Id);
        iconNew.gameObject.SetActive(bIsNew);

        Text bonus = CUnityUtils.FindScript<Text>(_obj, "txt_Bonus", true);
        // Bonus is a fraction shown as a rounded percent, so 0.25 is shown as "25%".
        bonus.text = Mathf.RoundToInt(_desc.Bonus * 100).ToString() + "%";

        RectTransform rectLim = CUnityUtils.FindScript<RectTransform>(_obj, "Limit", true);
        Text amountTxt = CUnityUtils.FindScript<Text>(_obj, "txt_Limit", true);
        // The owned count, such as "x3", is shown only when at least one is owned.
        if (bIsInInventory)
        {
            amountTxt.text = "x" + itemAmount.ToString();
            rectLim.gameObject.SetActive(true);
        }
        else
        {
            rectLim.gameObject.SetActive(false);
        }

        RectTransform rectSelected = CUnityUtils.FindScript<RectTransform>(_obj, "Selected", true);
        rectSelected.gameObject.SetActive(bIsEquipped);
        // The equipped entry becomes the selection that ScrollToSelected and InitCategory's scroll
        // restore look for.
        if (bIsEquipped)
        {
            m_SelectedObject = _obj;
        }

        RectTransform rectCost = CUnityUtils.FindScript<RectTransform>(_obj.gameObject, "BG_Cost", true);
        CCMonoBehaviour.CGuiResourceList guiCosts = CUnityUtils.FindScript<CCMonoBehaviour.CGuiResourceList>(_obj.gameObject, "CostList", true);
        guiCosts.ClearResourceList();
        // Owned items hide their cost, and unowned ones list each row of their construction cost.
        if (bIsInInventory)
        {
            rectCost.gameObject.SetActive(false);
        }
        else
        {
            rectCost.gameObject.SetActive(true);
            CResourceTable resources = _desc.m_ConstructionDesc.resourceCosts;
            if (resources != null)
            {
                for (int i = 0; i < resources.GetNumRows(); i++)
                {
                    guiCosts.AddResourceIcon(resources.GetRow(i));
                }
            }
        }
        GameObject rectBlock = CUnityUtils.FindScript<RectTransform>(_obj, "Block", true).gameObject;
        int iLevelReq = _desc.m_ConstructionDesc.m_RequiredLevel;
        // Entries above the player's level hide their data and show the required level on the
        // block overlay. The button stays interactable, and the drag arrow is hidden.
        if (CPlayerManager.Instance.Level < iLevelReq)
        {
            CUnityUtils.FindScript<RectTransform>(_obj, "Data", true).gameObject.SetActive(false);
            Text rectLabel = CUnityUtils.FindScript<Text>(rectBlock, "Text", true);
            rectLabel.text = iLevelReq.ToString();
            Button btn = CUnityUtils.FindScript<Button>(_obj.gameObject, "btn_building", true);
            btn.interactable = true;
            Image dragImg = CUnityUtils.FindScript<Image>(_obj.gameObject, "Arrow_Drag", true);
            if (dragImg != null)
            {
                dragImg.enabled = false;
            }
            rectBlock.SetActive(true);
        }
        else
        {
            rectBlock.SetActive(false);
        }
    }

    /// <summary>
    /// Looks for the current selection among the displayed entries and passes it to ScrollTo, or
    /// passes null when none is found.
    /// </summary>
    public void ScrollToSelected()
    {
        if (m_ObjectList == null)
        {
            return;
        }

        if (m_ObjectList.Count > 0)
        {
            foreach (var obj in m_ObjectList)
            {
                if (obj == m_SelectedObject)
                {
                    ScrollTo(obj);
                    return;
                }
            }
        }

        ScrollTo(null);
    }

    void ScrollTo(GameObject _object)
    {
        
    }

    /// <summary>
    /// Changes for items not in the current list are ignored, because TryGetValue leaves obj null.
    /// </summary>
    void OnExhibitionInventoryChanged(CItemInventory.CEntry _entry)
    {
        GameObject obj;
        m_Objects.TryGetValue(_entry.ItemId, out obj);
        if (obj != null)
        {
            CExhibitionItemDescription desc = CDescriptionRegistry.Instance.GetExhibitionItemDescription(_entry.ItemId);
            AssignObjectGuiElements(desc, obj);
        }
    }

    string GetCategoryStringId(EExhibitionAssignCategory _categ)
    {
        return CategoriesPrefix + (int)_categ;
    }

    /// <summary>
    /// Puts unlocked items before locked ones. Unlocked items go by descending required level,
    /// locked ones by ascending level, and ties go by ascending id. With player level 5 and
    /// requirements 3, 5, 7 and 9, the order is 5, 3, 7, 9.
    /// </summary>
    static int SortCategoryItems(IShopItemDescription a, IShopItemDescription b)
    {
        CExhibitionItemDescription descA = (CExhibitionItemDescription)a;
        CExhibitionItemDescription descB = (CExhibitionItemDescription)b;

        // The level is read on each comparison, so it must stay unchanged for the whole sort.
        int playerLevel = CPlayerManager.Instance.Level;

        int levelA = descA.m_ConstructionDesc.m_RequiredLevel;
        int levelB = descB.m_ConstructionDesc.m_RequiredLevel;

        if (levelA <= playerLevel && levelB <= playerLevel)
        {
            // Both items have a level req <= player level.
            // Items with higher level requirement first.
            if (levelA > levelB)
                return -1;

            if (levelA < levelB)
                return 1;

            return descA.m_Id - descB.m_Id;
        }
        else if (levelA > playerLevel && levelB > playerLevel)
        {
            // Both items are locked.
            // Items with lower level requirement first.
            if (levelA < levelB)
                return -1;

            if (levelA > levelB)
                return 1;

            return descA.m_Id - descB.m_Id;
        }
        else if (levelA <= playerLevel)
        {
            // This item is the only unlocked.
            // Put it first.
            return -1;
        }

        // The other item is the only unlocked.
        // Put it first.
        return 1;
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        switch( m_eState)
        {
            case eASSIGN_STATE.STATE_OPEN:
                {
                    break;
                }
            case eASSIGN_STATE.STATE_ASSIGN_ITEM:
                {
                    // While the pointer is held, the drag image follows it. The pointer is
                    // converted to canvas-local coordinates and back to world space, which takes
                    // the canvas camera into account.
                    if (m_DragObject != null)
                    {
                        if (CInputManager.Instance.InputClick)
                        {
                            Vector3 vInputPos = Input.mousePosition;

                            Vector2 pos;
                            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                                    m_Canvas.transform as RectTransform,
                                    Input.mousePosition, m_Canvas.worldCamera,
                                    out pos
                            );

                            m_DragObject.transform.position = m_Canvas.transform.TransformPoint(pos);
                        }
                        else
                        {
                            // Releasing the pointer ends the drag wherever the pointer is.
                            OnDropItem();
                        }
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// A tap acts as an instant drag and drop at the current pointer position, and only while no
    /// drag is active.
    /// </summary>
    void HandleButtonInput(Selectable _Button, string _EventIdentifier)
    {
        if (_EventIdentifier.StartsWith(prefix) && m_eState == eASSIGN_STATE.STATE_OPEN)
        {
            int id = Convert.ToInt32(_EventIdentifier.Split('_')[1]);
            BeginDragItem(id);

            OnDropItem();
        }
    }
    public override void OnUGuiButtonReleased(Selectable _Button, string _EventIdentifier)
    {
        base.OnUGuiButtonReleased(_Button, _EventIdentifier);

        // Only treat the release as a tap when the pointer barely moved since it was pressed.
        if (_EventIdentifier.StartsWith(prefix))
        {
            // A press at (100, 100) released at (106, 108) moves exactly 10 pixels and still
            // counts as a tap; any farther move is treated as a scroll and ignored.
            if ((Input.mousePosition - m_vPointerDownPos).magnitude > 10.0f)
                return;
        }
        
        HandleButtonInput(_Button, _EventIdentifier);
    }

    public override void OnUGuiButtonPressed(Selectable _Button, string _EventIdentifier)
    {
        base.OnUGuiButtonPressed(_Button, _EventIdentifier);

        if (_EventIdentifier.StartsWith(prefix))
            m_vPointerDownPos = Input.mousePosition;
    }

    public override void OnUGuiButtonEvent(EventTriggerType _EventType, Selectable _Button, string _Identifier)
    {
        base.OnUGuiButtonEvent(_EventType, _Button, _Identifier);

        switch (_EventType)
        {
            case EventTriggerType.BeginDrag:
                {
                    // Only interactable entries start a drag, and only from STATE_OPEN.
                    if (_Button.interactable)
                    {
                        if (_Identifier.StartsWith(prefix) && m_eState == eASSIGN_STATE.STATE_OPEN)
                        {
                            int id = Convert.ToInt32(_Identifier.Split('_')[1]);

                            BeginDragItem(id);
                        }
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// Shows the item's sprite at native size on the drag image and records the item for
    /// OnDropItem.
    /// </summary>
    void BeginDragItem(int _itemId)
    {
        ChangeState(eASSIGN_STATE.STATE_ASSIGN_ITEM);
        CExhibitionItemDescription item = CDescriptionRegistry.Instance.GetExhibitionItemDescription(_itemId);
        m_DragObject.sprite =  CSingleton<CExhibitionItemSpriteInfo>.GetInstance().GetExhibitionItemSprite(item.Spritename);
        m_DragObject.SetNativeSize();
        m_DragObject.preserveAspect = true;
        
        m_DragObject.gameObject.SetActive(true);

        m_DraggedItem = item;
    }

    void OnDropItem()
    {
        if (m_DragObject != null)
        {
            // The dropped item's entry becomes the selection if it is in the current list.
            if (m_Objects.ContainsKey(m_DraggedItem.m_Id))
            {
                m_SelectedObject = m_Objects[m_DraggedItem.m_Id];
            }

            Vector3 vInputPos = Input.mousePosition;

            Vector2 pos;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                    m_Canvas.transform as RectTransform,
                    Input.mousePosition, m_Canvas.worldCamera,
                    out pos
            );
            
            // Listeners receive the item and the canvas-local drop point; afterward the drag image
            // is hidden and the dragged item cleared.
            if (delegateItemDropped != null && delegateItemDropped.Valid)
                delegateItemDropped.Invoke(m_DraggedItem, pos);
            
            m_DragObject.gameObject.SetActive(false);
            m_DraggedItem = null;

            CAudioManager.Instance.Play("sfx_drop_positive");
        }

        // Returns to STATE_OPEN even when no drag image exists.
        ChangeState(eASSIGN_STATE.STATE_OPEN);
    }
}
