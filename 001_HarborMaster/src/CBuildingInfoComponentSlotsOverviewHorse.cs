/*
 * Shows the horses known to the character manager as a scrollable list of slots and lets the
 * player reorder them by gender, age, speed, jump, stamina or skill. OnInitGuiElements runs on
 * each activation or through RefreshGuiElements: it rebuilds one slot per horse, resets the header
 * icons to their mixed state and lays the list out in default order. Sort button releases go to
 * HandleButtonInput, which sets the icons and the shared sortMode and then calls LayoutSlotList.
 * LayoutSlotList gets the order from SortedSlotList, which also chooses between the scroll list
 * and the HorseInfo panel, and stacks the slots by template height.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CBuildingInfoComponentSlotsOverviewHorse : CBuildingInfoComponentSlotsBase
{
    /// <summary>
    /// Current ordering. 0 is the default; otherwise the tens digit picks the criterion (1 gender,
    /// 2 age, 3 speed, 4 jump, 5 stamina, 6 skill) and the units digit picks the direction.
    /// HandleButtonInput writes it and SortedSlotList reads it.
    /// </summary>
    private int sortMode;
    /// <summary>
    /// Header icons, three per criterion. After every rebuild or button press exactly one icon in
    /// each group of three is active, and the mixed icon means that criterion is not the one
    /// selected.
    /// </summary>
    GameObject m_image_female;
    GameObject m_image_Male;
    GameObject m_image_gender_mixed;
    GameObject m_image_young;
    GameObject m_image_old;
    GameObject m_image_age_mixed;
    GameObject m_image_speed_fast;
    GameObject m_image_speed_slow;
    GameObject m_image_speed_mixed;
    GameObject m_image_jump_fast;
    GameObject m_image_jump_slow;
    GameObject m_image_jump_mixed;
    GameObject m_image_stamina_fast;
    GameObject m_image_stamina_slow;
    GameObject m_image_stamina_mixed;
    GameObject m_image_skill_fast;
    GameObject m_image_skill_slow;
    GameObject m_image_skill_mixed;
    /// <summary>
    /// Panel shown in place of the scroll list when SortedSlotList finds nothing to display.
    /// </summary>
    GameObject m_horseInfo;
    GameObject m_scrollList;
    /// <summary>
    /// Uid of a horse to leave out of the next rebuild only; -1 means no horse is excluded.
    /// </summary>
    private int deleteHorseId = -1;
 
    public CBuildingInfoComponentSlotsOverviewHorse()
    {
    }

    public override string categorySpriteId
    {
        get
        {
            return "Slots_OverviewHorse";
        }
    }

    public override System.Type GuiSlotType
    {
        get
        {
            return typeof(CGuiSlotOverviewHorse);
        }
    }
    /// <summary>
    /// Rebuilds the list while leaving out the horse whose uid equals horseId; the exclusion lasts
    /// for this one rebuild.
    /// </summary>
    public void RefreshGuiElements(int horseId)
    {
        deleteHorseId = horseId;
        OnInitGuiElements();
    }
    /// <summary>
    /// Full rebuild: clears old slots, looks up the header objects, creates one slot per horse,
    /// resets icons and sortMode, and lays the list out in default order.
    /// </summary>
    protected override void OnInitGuiElements()
    {
        // Clearing first keeps slots from an earlier rebuild from piling up next to the new ones.
        ClearGuiSlotList();
        SetObjects();
        m_image_female = FindTransform("icon_female", true).gameObject;
        m_image_Male = FindTransform("icon_male", true).gameObject;
        m_image_gender_mixed = FindTransform("icon_gender_mixed", true).gameObject;
        m_image_young = FindTransform("icon_young", true).gameObject;
        m_image_old = FindTransform("icon_old", true).gameObject;
        m_image_age_mixed = FindTransform("icon_age_mixed", true).gameObject;
        m_image_speed_fast = FindTransform("icon_speed_fast", true).gameObject;
        m_image_speed_slow = FindTransform("icon_speed_slow", true).gameObject;
        m_image_speed_mixed = FindTransform("icon_speed_mixed", true).gameObject;
        m_image_jump_fast = FindTransform("icon_jump_fast", true).gameObject;
        m_image_jump_slow = FindTransform("icon_jump_slow", true).gameObject;
        m_image_jump_mixed = FindTransform("icon_jump_mixed", true).gameObject;
        m_image_stamina_fast = FindTransform("icon_stamina_fast", true).gameObject;
        m_image_stamina_slow = FindTransform("icon_stamina_slow", true).gameObject;
        m_image_stamina_mixed = FindTransform("icon_stamina_mixed", true).gameObject;
        m_image_skill_fast = FindTransform("icon_skill_fast", true).gameObject;
        m_image_skill_slow = FindTransform("icon_skill_slow", true).gameObject;
        m_image_skill_mixed = FindTransform("icon_skill_mixed", true).gameObject;
        m_horseInfo = FindTransform("HorseInfo", true).gameObject;
        // Start with the list visible; SortedSlotList switches to HorseInfo when there is nothing
        // to show.
        m_horseInfo.SetActive(false);
        m_scrollList = FindTransform("ScrollList", true).gameObject;
        m_scrollList.SetActive(true);

        // Horses are collected first, and deleteHorseId is cleared only after the walk, so the
        // exclusion applies to exactly this pass.
        List<CEntityHorse> CharList = new List<CEntityHorse>();
        CCharacterManager.Instance.ForeachCharacter<CEntityHorse>((CEntityHorse horse) =>
        {
            if (horse.uid != deleteHorseId)
            {
                CharList.Add(horse);
            }
        });
        int tmpIdx = 0;
        // Cleared here so that later rebuilds, such as the one in OnActivate, show every horse
        // again.
        deleteHorseId = -1;
        // Each horse gets a new CSlotHorse with its own CSlotManager. tmpIdx counts up from 0
        // within this rebuild and is passed to CreateGuiSlotFromTemplate for each new GUI slot.
        foreach (CEntityHorse horse in CharList)
        {
            // The description carries only the horse's level and uid, visit id 0, and empty in and
            // out resource tables.
            CEntitySlotDescriptionData data = new CEntitySlotDescriptionData();
            data.level = horse.Level;
            data.type = CRTypes.ESlotType.HORSE;
            data.uid = horse.uid;
            data.visitId = 0;
            data.inTable = new CResourceTable();
            data.outTable = new CResourceTable();
            // The factory result is cast to CSlotHorse, so for HORSE the factory must return that
            // type. Manager, bought flag and entity are all set before InitFromData runs.
            CSlotHorse slotHorse = (CSlotHorse)CSlotFactory.Instance.CreateFactoryItem(data.type);
            slotHorse.SlotManager = new CSlotManager(horse);
            slotHorse.Bought = true;
            slotHorse.Entity = horse;
            slotHorse.InitFromData(data);
			CGuiCharacterSlotBase guiSlot = (CGuiCharacterSlotBase)CreateGuiSlotFromTemplate(tmpIdx, slotHorse);
            // Every GUI slot built here holds a CEntityHorse. The comparators and SortedSlotList
            // depend on this when they cast SlotCharacter back to CEntityHorse.
            guiSlot.SlotCharacter = slotHorse.Entity as CEntityCharacter;
			AddGuiSlot(guiSlot);
            tmpIdx++;
        }

        // Every criterion returns to its mixed icon and sortMode to 0, so each rebuild opens in
        // default order whatever was chosen before.
        m_image_female.SetActive(false);
        m_image_Male.SetActive(false);
        m_image_gender_mixed.SetActive(true);
        m_image_young.SetActive(false);
        m_image_old.SetActive(false);
        m_image_age_mixed.SetActive(true);
        m_image_speed_fast.SetActive(false);
        m_image_speed_slow.SetActive(false);
        m_image_speed_mixed.SetActive(true);
        m_image_jump_fast.SetActive(false);
        m_image_jump_slow.SetActive(false);
        m_image_jump_mixed.SetActive(true);
        m_image_stamina_fast.SetActive(false);
        m_image_stamina_slow.SetActive(false);
        m_image_stamina_mixed.SetActive(true);
        m_image_skill_fast.SetActive(false);
        m_image_skill_slow.SetActive(false);
        m_image_skill_mixed.SetActive(true);
        sortMode = 0;
        LayoutSlotList(true);
    }
 
    /// <summary>
    /// Rebuilds on every activation. This picks up horses added or removed in the meantime and
    /// drops the previous sort choice.
    /// </summary>
    protected override void OnActivate()
    {
        OnInitGuiElements();
    }
    public override void OnUGuiButtonReleased(Selectable _Button, string _EventIdentifier)
    {
        // The base handler runs first; the identifier then goes on to the sort handling.
        base.OnUGuiButtonReleased(_Button, _EventIdentifier);

        HandleButtonInput(_EventIdentifier);
    }
    /// <summary>
    /// Resets every icon group to mixed, then handles the sort button that was pressed. An
    /// identifier that matches none of the six buttons leaves sortMode and the layout unchanged,
    /// but all icons still end up mixed.
    /// </summary>
    private void HandleButtonInput(string _EventIdentifier)
    {
        m_image_female.SetActive(false);
        m_image_Male.SetActive(false);
        m_image_gender_mixed.SetActive(true);
        m_image_young.SetActive(false);
        m_image_old.SetActive(false);
        m_image_age_mixed.SetActive(true);
        m_image_speed_fast.SetActive(false);
        m_image_speed_slow.SetActive(false);
        m_image_speed_mixed.SetActive(true);
        m_image_jump_fast.SetActive(false);
        m_image_jump_slow.SetActive(false);
        m_image_jump_mixed.SetActive(true);
        m_image_stamina_fast.SetActive(false);
        m_image_stamina_slow.SetActive(false);
        m_image_stamina_mixed.SetActive(true);
        m_image_skill_fast.SetActive(false);
        m_image_skill_slow.SetActive(false);
        m_image_skill_mixed.SetActive(true);
        // Gender cycles through three states. Any other mode goes to 10 (female icon), 10 goes to
        // 11 (male icon), and 11 goes back to 0 (mixed icon, default order).
        if (_EventIdentifier == "btn_SortGender")
        {
            m_image_gender_mixed.SetActive(false);
            m_image_female.SetActive(false);
            m_image_Male.SetActive(false);
            switch (this.sortMode)
            {
                case 10:
                    m_image_Male.SetActive(true);
                    this.sortMode = 11;
                    break;
                case 11:
                    m_image_gender_mixed.SetActive(true);
                    this.sortMode = 0;
                    break;
                default:
                    m_image_female.SetActive(true);
                    this.sortMode = 10;
                    break;
            }
            LayoutSlotList(true);
            return;
        }
        // The other five criteria toggle between two states. A press while in any other mode gives
        // x0, and a press while already in x0 gives x1, so speed goes 30, 31, 30. Only the gender
        // button can return the list to mode 0.
        if (_EventIdentifier == "btn_SortAge")
        {
            m_image_age_mixed.SetActive(false);
            if (this.sortMode == 20)
            {
                m_image_young.SetActive(false);
                m_image_old.SetActive(true);
                this.sortMode = 21;
            }
            else
            {
                m_image_young.SetActive(true);
                m_image_old.SetActive(false);
                this.sortMode = 20;
            }
            LayoutSlotList(true);
            return;
        }
        if (_EventIdentifier == "btn_SortSpeed")
        {
            m_image_speed_mixed.SetActive(false);
            if (this.sortMode == 30)
            {
                m_image_speed_fast.SetActive(false);
                m_image_speed_slow.SetActive(true);
                this.sortMode = 31;
            }
            else
            {
                m_image_speed_fast.SetActive(true);
                m_image_speed_slow.SetActive(false);
                this.sortMode = 30;
            }
            LayoutSlotList(true);
            return;
        }
        if (_EventIdentifier == "btn_SortJump")
        {
            m_image_jump_mixed.SetActive(false);
            if (this.sortMode == 40)
            {
                m_image_jump_fast.SetActive(false);
                m_image_jump_slow.SetActive(true);
                this.sortMode = 41;
            }
            else
            {
                m_image_jump_fast.SetActive(true);
                m_image_jump_slow.SetActive(false);
                this.sortMode = 40;
            }
            LayoutSlotList(true);
            return;
        }
        if (_EventIdentifier == "btn_SortStamina")
        {
            m_image_stamina_mixed.SetActive(false);
            if (this.sortMode == 50)
            {
                m_image_stamina_fast.SetActive(false);
                m_image_stamina_slow.SetActive(true);
                this.sortMode = 51;
            }
            else
            {
                m_image_stamina_fast.SetActive(true);
                m_image_stamina_slow.SetActive(false);
                this.sortMode = 50;
            }
            LayoutSlotList(true);
            return;
        }
        if (_EventIdentifier == "btn_SortSkill")
        {
            m_image_skill_mixed.SetActive(false);
            if (this.sortMode == 60)
            {
                m_image_skill_fast.SetActive(false);
                m_image_skill_slow.SetActive(true);
                this.sortMode = 61;
            }
            else
            {
                m_image_skill_fast.SetActive(true);
                m_image_skill_slow.SetActive(false);
                this.sortMode = 60;
            }
            LayoutSlotList(true);
        }
    }
    /// <summary>
    /// Only the immediate path does anything; with false, nothing is moved or resized. Slot i goes
    /// to y = -i * template height, so with a height of 80 the third slot (i = 2) lands at -160.
    /// </summary>
    public override void LayoutSlotList(bool _bImmediately)
    {
        if (_bImmediately)
        {
            float slotSpacing;
            slotSpacing = m_slotTemplate.sizeDelta.y;
            List<CGuiCharacterSlotBase> SortedList = SortedSlotList();
            // An empty order leaves positions and content size as they were; SortedSlotList has
            // already shown HorseInfo in that case.
            if (SortedList == null || SortedList.Count <= 0)
            {
                return;
            }
            else
            {
                for (int i = 0; i < SortedList.Count; i++)
                {
                    CGuiSlotBase slot = SortedList[i];
                    Vector3 destPosition = new Vector3(0, i * -slotSpacing, 0);
                    if (_bImmediately)
                    {
                        // Stops any tween still running on the slot root, so that it cannot move
                        // the slot away from the position set on the next line.
                        Holoville.HOTween.HOTween.Kill(slot.RootElement);
                        slot.RootElement.localPosition = destPosition;
                    }
                }
                // Adapt scroller to num of elements
                float newContentSize = SortedList.Count * slotSpacing;
                // Hidden slots are counted as well. For example, 5 slots of height 80 make the
                // content 400 tall at the template's width.
                m_scrollContent.sizeDelta = new Vector2(m_slotTemplate.sizeDelta.x, newContentSize);
            }
        }
    }

    /// <summary>
    /// Returns all GUI slots in the order for sortMode. It first reactivates every slot root so
    /// that slots hidden by an earlier gender filter come back, and it toggles HorseInfo against
    /// the scroll list.
    /// </summary>
    public List<CGuiCharacterSlotBase> SortedSlotList()
    {
        List<CGuiCharacterSlotBase> list = new List<CGuiCharacterSlotBase>();
        // With no slots at all, HorseInfo is shown and an empty list is returned.
        if (this.m_guiSlots.Count == 0)
        {
            m_horseInfo.SetActive(true);
            m_scrollList.SetActive(false);
        }
        else
        {

            m_horseInfo.SetActive(false);
            m_scrollList.SetActive(true);
            foreach (CGuiCharacterSlotBase guiCharacterSlotBase in this.m_guiSlots)
            {
                guiCharacterSlotBase.RootElement.gameObject.SetActive(true);
                list.Add(guiCharacterSlotBase);
            }
            switch (this.sortMode)
            {
                // Female filter. Females sort first; the other horses stay in the list but are
                // hidden, so they still take positions after the visible ones.
                case 10:
                    list.Sort(new System.Comparison<CGuiCharacterSlotBase>(this.FemaleSortSlot));
                    // Because females sort first, find is still false after index 0 only when no
                    // horse is female, and in that case HorseInfo replaces the list.
                    bool find = false;
                    for (int i = 0; i < list.Count; i++)
                    {
                        CEntityHorse horse = (CEntityHorse)list[i].SlotCharacter;
                        if (horse.CheckPropertyFlag(CRTypes.EHorseProperty.IS_FEMALE) == false)
                        {
                            list[i].RootElement.gameObject.SetActive(false);
                        }
                        else
                        {
                            find = true;
                        }
                        if (find == false)
                        {
                            m_horseInfo.SetActive(true);
                            m_scrollList.SetActive(false);
                        }
                    }
                    break;
                // Mirror of case 10: non-female horses come first, females are hidden, and
                // HorseInfo is shown when every horse is female.
                case 11:
                    list.Sort(new System.Comparison<CGuiCharacterSlotBase>(this.MaleSortSlot));
                    bool find2 = false;
                    for (int i = 0; i < list.Count; i++)
                    {
                        CEntityHorse horse = (CEntityHorse)list[i].SlotCharacter;
                        if (horse.CheckPropertyFlag(CRTypes.EHorseProperty.IS_FEMALE) == true)
                        {
                            list[i].RootElement.gameObject.SetActive(false);
                        }
                        else
                        {
                            find2 = true;
                        }
                        if (find2 == false)
                        {
                            m_horseInfo.SetActive(true);
                            m_scrollList.SetActive(false);
                        }
                    }
                    break;
                // Ascending by GetAgingGroup; mode 21 gives the reverse order.
                case 20:
                    list.Sort(new System.Comparison<CGuiCharacterSlotBase>(this.YoungestSortSlot));
                    break;
                case 21:
                    list.Sort(new System.Comparison<CGuiCharacterSlotBase>(this.OldestSortSlot));
                    break;
                // The attribute comparators compare rounded values. Modes 30, 40, 50 and 60 put
                // higher values first, and 31, 41, 51 and 61 put lower values first.
                case 30:
                    list.Sort(new System.Comparison<CGuiCharacterSlotBase>(this.LowestSpeedSortSlot));
                    break;
                case 31:
                    list.Sort(new System.Comparison<CGuiCharacterSlotBase>(this.HighestSpeedSortSlot));
                    break;
                case 40:
                    list.Sort(new System.Comparison<CGuiCharacterSlotBase>(this.LowestJumpSortSlot));
                    break;
                case 41:
                    list.Sort(new System.Comparison<CGuiCharacterSlotBase>(this.HighestJumpSortSlot));
                    break;
                case 50:
                    list.Sort(new System.Comparison<CGuiCharacterSlotBase>(this.LowestStaminaSortSlot));
                    break;
                case 51:
                    list.Sort(new System.Comparison<CGuiCharacterSlotBase>(this.HighestStaminaSortSlot));
                    break;
                case 60:
                    list.Sort(new System.Comparison<CGuiCharacterSlotBase>(this.LowestSkillSortSlot));
                    break;
                case 61:
                    list.Sort(new System.Comparison<CGuiCharacterSlotBase>(this.HighestSkillSortSlot));
                    break;
                // sortMode 0 uses DefaultSortSlot; any other unlisted value leaves the slots in
                // m_guiSlots order.
                default:
                    if (this.sortMode == 0)
                    {
                        list.Sort(new System.Comparison<CGuiCharacterSlotBase>(this.DefaultSortSlot));
                    }
                    break;
            }
        }
        return list;
    }
    /// <summary>
    /// Maps a female to 0 and any other horse to 1, so females come first. For example, female a
    /// and non-female b give 0 - 1 = -1, placing a before b. Equal keys fall back to SlotIdx, which
    /// fixes the order because List.Sort is not stable.
    /// </summary>
    protected virtual int FemaleSortSlot(CGuiCharacterSlotBase _a, CGuiCharacterSlotBase _b)
    {
        CEntityHorse horse = (CEntityHorse)_a.SlotCharacter;
        CEntityHorse horse2 = (CEntityHorse)_b.SlotCharacter;
        int num = ((!horse.CheckPropertyFlag(CRTypes.EHorseProperty.IS_FEMALE)) ? 1 : 0);
        int num2 = ((!horse2.CheckPropertyFlag(CRTypes.EHorseProperty.IS_FEMALE)) ? 1 : 0);
        int num3 = num - num2;
        if (num3 != 0)
        {
            return num3;
        }
        return _a.SlotIdx - _b.SlotIdx;
    }
    /// <summary>
    /// Same as FemaleSortSlot with the key flipped (female 1, other 0), so non-female horses come
    /// first; ties fall back to SlotIdx.
    /// </summary>
    protected virtual int MaleSortSlot(CGuiCharacterSlotBase _a, CGuiCharacterSlotBase _b)
    {
        CEntityHorse horse = (CEntityHorse)_a.SlotCharacter;
        CEntityHorse horse2 = (CEntityHorse)_b.SlotCharacter;
        int num = ((horse.CheckPropertyFlag(CRTypes.EHorseProperty.IS_FEMALE)) ? 1 : 0);
        int num2 = ((horse2.CheckPropertyFlag(CRTypes.EHorseProperty.IS_FEMALE)) ? 1 : 0);
        int num3 = num - num2;
        if (num3 != 0)
        {
            return num3;
        }
        return _a.SlotIdx - _b.SlotIdx;
    }
    /// <summary>
    /// Ascending by aging group: groups 1 and 3 give 1 - 3 = -2, so the lower group comes first;
    /// ties fall back to SlotIdx.
    /// </summary>
    protected virtual int YoungestSortSlot(CGuiCharacterSlotBase _a, CGuiCharacterSlotBase _b)
    {
        CEntityHorse horse = (CEntityHorse)_a.SlotCharacter;
        CEntityHorse horse2 = (CEntityHorse)_b.SlotCharacter;
        int agingGroup = horse.GetAgingGroup();
        int agingGroup2 = horse2.GetAgingGroup();
        int num = agingGroup - agingGroup2;
        if (num != 0)
        {
            return num;
        }
        return _a.SlotIdx - _b.SlotIdx;
    }
    /// <summary>
    /// Descending by aging group (b minus a); ties fall back to SlotIdx.
    /// </summary>
    protected virtual int OldestSortSlot(CGuiCharacterSlotBase _a, CGuiCharacterSlotBase _b)
    {
        CEntityHorse horse = (CEntityHorse)_a.SlotCharacter;
        CEntityHorse horse2 = (CEntityHorse)_b.SlotCharacter;
        int agingGroup = horse.GetAgingGroup();
        int agingGroup2 = horse2.GetAgingGroup();
        int num = agingGroup2 - agingGroup;
        if (num != 0)
        {
            return num;
        }
        return _a.SlotIdx - _b.SlotIdx;
    }

    /// <summary>
    /// Used by mode 30. Orders by rounded speed from high to low: speeds 7.6 and 5.2 round to 8 and
    /// 5, and 5 - 8 = -3 puts a first. Values that round alike, such as 4.6 and 5.4 (both 5), tie
    /// and fall back to SlotIdx.
    /// </summary>
    protected virtual int LowestSpeedSortSlot(CGuiCharacterSlotBase _a, CGuiCharacterSlotBase _b)
    {
        CEntityHorse horse = (CEntityHorse)_a.SlotCharacter;
        CEntityHorse horse2 = (CEntityHorse)_b.SlotCharacter;
        int attributeValue = Mathf.RoundToInt(horse.GetProperty().GetAttributeValue(CRTypes.EHorseProperty.MAIN_ATTRIB_SPEED));
        int attributeValue2 = Mathf.RoundToInt(horse2.GetProperty().GetAttributeValue(CRTypes.EHorseProperty.MAIN_ATTRIB_SPEED));
        int num = attributeValue2 - attributeValue;
        if (num != 0)
        {
            return num;
        }
        return _a.SlotIdx - _b.SlotIdx;
    }
    /// <summary>
    /// Used by mode 31: rounded speed from low to high (a minus b); ties fall back to SlotIdx.
    /// </summary>
    protected virtual int HighestSpeedSortSlot(CGuiCharacterSlotBase _a, CGuiCharacterSlotBase _b)
    {
        CEntityHorse horse = (CEntityHorse)_a.SlotCharacter;
        CEntityHorse horse2 = (CEntityHorse)_b.SlotCharacter;
        int attributeValue = Mathf.RoundToInt(horse.GetProperty().GetAttributeValue(CRTypes.EHorseProperty.MAIN_ATTRIB_SPEED));
        int attributeValue2 = Mathf.RoundToInt(horse2.GetProperty().GetAttributeValue(CRTypes.EHorseProperty.MAIN_ATTRIB_SPEED));
        int num = attributeValue - attributeValue2;
        if (num != 0)
        {
            return num;
        }
        return _a.SlotIdx - _b.SlotIdx;
    }
    /// <summary>
    /// Used by mode 40: rounded jump value from high to low (b minus a); ties fall back to SlotIdx.
    /// </summary>
    protected virtual int LowestJumpSortSlot(CGuiCharacterSlotBase _a, CGuiCharacterSlotBase _b)
    {
        CEntityHorse horse = (CEntityHorse)_a.SlotCharacter;
        CEntityHorse horse2 = (CEntityHorse)_b.SlotCharacter;
        int attributeValue = Mathf.RoundToInt(horse.GetProperty().GetAttributeValue(CRTypes.EHorseProperty.MAIN_ATTRIB_JUMP));
        int attributeValue2 = Mathf.RoundToInt(horse2.GetProperty().GetAttributeValue(CRTypes.EHorseProperty.MAIN_ATTRIB_JUMP));
        int num = attributeValue2 - attributeValue;
        if (num != 0)
        {
            return num;
        }
        return _a.SlotIdx - _b.SlotIdx;
    }
    /// <summary>
    /// Used by mode 41: rounded jump value from low to high (a minus b); ties fall back to SlotIdx.
    /// </summary>
    protected virtual int HighestJumpSortSlot(CGuiCharacterSlotBase _a, CGuiCharacterSlotBase _b)
    {
        CEntityHorse horse = (CEntityHorse)_a.SlotCharacter;
        CEntityHorse horse2 = (CEntityHorse)_b.SlotCharacter;
        int attributeValue = Mathf.RoundToInt(horse.GetProperty().GetAttributeValue(CRTypes.EHorseProperty.MAIN_ATTRIB_JUMP));
        int attributeValue2 = Mathf.RoundToInt(horse2.GetProperty().GetAttributeValue(CRTypes.EHorseProperty.MAIN_ATTRIB_JUMP));
        int num = attributeValue - attributeValue2;
        if (num != 0)
        {
            return num;
        }
        return _a.SlotIdx - _b.SlotIdx;
    }
    /// <summary>
    /// Used by mode 50: rounded endurance value from high to low (b minus a); ties fall back to
    /// SlotIdx.
    /// </summary>
    protected virtual int LowestStaminaSortSlot(CGuiCharacterSlotBase _a, CGuiCharacterSlotBase _b)
    {
        CEntityHorse horse = (CEntityHorse)_a.SlotCharacter;
        CEntityHorse horse2 = (CEntityHorse)_b.SlotCharacter;
        int attributeValue = Mathf.RoundToInt(horse.GetProperty().GetAttributeValue(CRTypes.EHorseProperty.MAIN_ATTRIB_ENDURANCE));
        int attributeValue2 = Mathf.RoundToInt(horse2.GetProperty().GetAttributeValue(CRTypes.EHorseProperty.MAIN_ATTRIB_ENDURANCE));
        int num = attributeValue2 - attributeValue;
        if (num != 0)
        {
            return num;
        }
        return _a.SlotIdx - _b.SlotIdx;
    }
    /// <summary>
    /// Used by mode 51: rounded endurance value from low to high (a minus b); ties fall back to
    /// SlotIdx.
    /// </summary>
    protected virtual int HighestStaminaSortSlot(CGuiCharacterSlotBase _a, CGuiCharacterSlotBase _b)
    {
        CEntityHorse horse = (CEntityHorse)_a.SlotCharacter;
        CEntityHorse horse2 = (CEntityHorse)_b.SlotCharacter;
        int attributeValue = Mathf.RoundToInt(horse.GetProperty().GetAttributeValue(CRTypes.EHorseProperty.MAIN_ATTRIB_ENDURANCE));
        int attributeValue2 = Mathf.RoundToInt(horse2.GetProperty().GetAttributeValue(CRTypes.EHorseProperty.MAIN_ATTRIB_ENDURANCE));
        int num = attributeValue - attributeValue2;
        if (num != 0)
        {
            return num;
        }
        return _a.SlotIdx - _b.SlotIdx;
    }
    /// <summary>
    /// Used by mode 60: rounded skills value from high to low (b minus a); ties fall back to
    /// SlotIdx.
    /// </summary>
    protected virtual int LowestSkillSortSlot(CGuiCharacterSlotBase _a, CGuiCharacterSlotBase _b)
    {
        CEntityHorse horse = (CEntityHorse)_a.SlotCharacter;
        CEntityHorse horse2 = (CEntityHorse)_b.SlotCharacter;
        int attributeValue = Mathf.RoundToInt(horse.GetProperty().GetAttributeValue(CRTypes.EHorseProperty.MAIN_ATTRIB_SKILLS));
        int attributeValue2 = Mathf.RoundToInt(horse2.GetProperty().GetAttributeValue(CRTypes.EHorseProperty.MAIN_ATTRIB_SKILLS));
        int num = attributeValue2 - attributeValue;
        if (num != 0)
        {
            return num;
        }
        return _a.SlotIdx - _b.SlotIdx;
    }
    /// <summary>
    /// Used by mode 61: rounded skills value from low to high (a minus b); ties fall back to
    /// SlotIdx.
    /// </summary>
    protected virtual int HighestSkillSortSlot(CGuiCharacterSlotBase _a, CGuiCharacterSlotBase _b)
    {
        CEntityHorse horse = (CEntityHorse)_a.SlotCharacter;
        CEntityHorse horse2 = (CEntityHorse)_b.SlotCharacter;
        int attributeValue = Mathf.RoundToInt(horse.GetProperty().GetAttributeValue(CRTypes.EHorseProperty.MAIN_ATTRIB_SKILLS));
        int attributeValue2 = Mathf.RoundToInt(horse2.GetProperty().GetAttributeValue(CRTypes.EHorseProperty.MAIN_ATTRIB_SKILLS));
        int num = attributeValue - attributeValue2;
        if (num != 0)
        {
            return num;
        }
        return _a.SlotIdx - _b.SlotIdx;
    }
}
