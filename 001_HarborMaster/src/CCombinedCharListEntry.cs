/*
 * Drives one pooled row of a combined character list. The row shows either a personal character
 * description with its cost, stay time and sticker, or a customer reception slot in one of several
 * states. OnInitGuiElements looks up every child element once and hides them all, and
 * NotifyPoolGet resets the row on each reuse. Configure then picks the personal or customer path
 * from a CCombinedCharListEntryParam. Customer rows are refreshed later through
 * UpdateCustomerBaseState and the next-arrival methods, which all start from
 * InternalHideAllElements so only the chosen state's elements end up visible. m_Param is the
 * shared state: Configure sets it, only HideAllElements clears it, and the height and getter
 * methods read it.
 */
using HarborMaster;
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

public class CCombinedCharListEntry : CCombinedBaseListEntry
{
    /// <summary>
    /// Set by Configure and cleared to null only by HideAllElements; the customer update methods,
    /// GetElementHeight and the getters read it, so the internal hide calls must leave it in place.
    /// </summary>
    private CCombinedCharListEntryParam m_Param;

    private Button m_BtnBase;
    private Image m_Background;
    private Image m_ImageChar;
    private Image m_ImageCharOff;

    private GameObject m_GrpData;
    private GameObject m_GrpReceptionSpecial;
    private GameObject m_GrpDataReception;
    private GameObject m_GrpDataPersonal;

    private GameObject m_Selected;
    private Button m_BtnDismiss;

    private Text m_TxtBudgetVal;
    private Text m_TxtLevel;

    private GameObject m_ReceptionEmpty;
    private GameObject m_ReceptionBlock;
    private Text m_ReceptionBlockTxt;
    private GameObject m_ReceptionBuy;
    private Button m_ReceptionBtnBuy;
    private GameObject m_ReceptionArrive;
    private Button m_ReceptionBtnArrive;
    private Text m_ReceptionTxtArrive;

    private Text m_PersonalTxtTypeName;
    private Text m_PersonalTxtTypeDesc;
    private Text m_PersonalTxtStayTime;
    private Text m_PersonalTxtDiscount;
    private GameObject m_PersonalGrpDiscount;
    private GameObject m_PersonalGrpCost;
    private CCMonoBehaviour.CGuiResourceList m_PersonalCost;

    /// <summary>
    /// Prefixes placed before PrefixId to name the main button, e.g. PrefixId 3 gives "personal_3"
    /// or "btn_visitor_3"; the static properties below expose them.
    /// </summary>
    private static string m_PersonalButtonPrefix = "personal_";
    private static string m_CustomerButtonPrefix = "btn_visitor_";

    public static string PersonalPrefix
    {
        get { return m_PersonalButtonPrefix; }
    }

    public static string CustomerPrefix
    {
        get { return m_CustomerButtonPrefix; }
    }

    public Button MainButton
    {
        get { return m_BtnBase; }
    }

    /// <summary>
    /// Reads the personal description's id; m_Param and its Description must both be non-null, so
    /// only a configured personal entry can use it, never a customer one.
    /// </summary>
    public int DescriptionId
    {
        get { return m_Param.Description.m_Id; }
    }

    /// <summary>
    /// Ends by hiding everything, so a newly created row shows nothing until it is configured.
    /// </summary>
    protected override void OnInitGuiElements()
    {
        base.OnInitGuiElements();
        this.m_BtnBase = base.FindElement<Button>("btn_Visitor", true);
        this.m_Background = base.FindElement<Image>("Background", true);
        this.m_ImageChar = base.FindElement<Image>("img_Visitor", true);
        this.m_ImageCharOff = base.FindElement<Image>("img_Visitor_empty", true);
        this.m_GrpData = base.FindTransform("Data", true).gameObject;
        this.m_GrpReceptionSpecial = base.FindTransform("ReceptionSpecial", true).gameObject;
        this.m_GrpDataReception = base.FindTransform("DataReceptionSpecial", true).gameObject;
        this.m_GrpDataPersonal = base.FindTransform("DataPersonalSpecial", true).gameObject;
        this.m_Selected = base.FindTransform("Selected", true).gameObject;
        this.m_BtnDismiss = base.FindElement<Button>("btn_dismiss", true);
        this.m_TxtBudgetVal = base.FindElement<Text>("txt_Budget", true);
        this.m_TxtLevel = base.FindElement<Text>("txt_LEVEL", true);
        this.m_ReceptionEmpty = base.FindTransform("Empty", true).gameObject;
        this.m_ReceptionBlock = base.FindTransform("Block", true).gameObject;
        this.m_ReceptionBlockTxt = base.FindElement<Text>("txt_BlockLvl", true);
        this.m_ReceptionBuy = base.FindTransform("Buy", true).gameObject;
        this.m_ReceptionBtnBuy = base.FindElement<Button>("btn_Slot", true);
        this.m_ReceptionArrive = base.FindTransform("ArriveTime", true).gameObject;
        this.m_ReceptionBtnArrive = base.FindElement<Button>("btn_ArriveTime", true);
        this.m_ReceptionTxtArrive = base.FindElement<Text>("txt_ArriveTime", true);
        this.m_PersonalTxtTypeName = base.FindElement<Text>("txt_PERSONAL", true);
        this.m_PersonalTxtTypeDesc = base.FindElement<Text>("txt_Desc_PERSONAL", true);
        this.m_PersonalTxtStayTime = base.FindElement<Text>("txt_StayDuration", true);
        this.m_PersonalTxtDiscount = base.FindElement<Text>("TextPercent", true);
        this.m_PersonalGrpCost = base.FindTransform("GrpCost", true).gameObject;
        this.m_PersonalGrpDiscount = base.FindTransform("Sticker", true).gameObject;
        this.m_PersonalCost = base.FindElement<CCMonoBehaviour.CGuiResourceList>("CostList", true);
        this.HideAllElements();
    }

    /// <summary>
    /// A null screen registers nothing. All four buttons fire on release; a button hidden by a
    /// state stays registered, and only its interactable flag and active state change.
    /// </summary>
    public override void RegisterButtons(CUGuiScreen _screen)
    {
        if (_screen == null)
        {
            return;
        }
        _screen.SetupCallbackReceiver(this.m_BtnBase);
        _screen.AddTriggerEvents(this.m_BtnBase, EUGuiEvents.EB_RELEASED);
        _screen.SetupCallbackReceiver(this.m_ReceptionBtnBuy);
        _screen.AddTriggerEvents(this.m_ReceptionBtnBuy, EUGuiEvents.EB_RELEASED);
        _screen.SetupCallbackReceiver(this.m_BtnDismiss);
        _screen.AddTriggerEvents(this.m_BtnDismiss, EUGuiEvents.EB_RELEASED);
        _screen.SetupCallbackReceiver(this.m_ReceptionBtnArrive);
        _screen.AddTriggerEvents(this.m_ReceptionBtnArrive, EUGuiEvents.EB_RELEASED);
    }

    /// <summary>
    /// Full reset used at creation and on pool reuse. Dropping m_Param is what sets it apart from
    /// InternalHideAllElements, which the state updates call while keeping the param.
    /// </summary>
    private void HideAllElements()
    {
        this.m_Param = null;
        this.InternalHideAllElements();
    }

    /// <summary>
    /// The main button stays active but non-interactable, while every other element is deactivated
    /// and its text cleared; the cost list is re-initialised and emptied, so no icons carry over
    /// from the previous use.
    /// </summary>
    private void InternalHideAllElements()
    {
        this.m_BtnBase.interactable = false;
        this.m_BtnBase.gameObject.SetActive(true);
        this.m_Background.gameObject.SetActive(false);
        this.m_ImageChar.gameObject.SetActive(false);
        this.m_ImageCharOff.gameObject.SetActive(false);

        this.m_GrpData.SetActive(false);
        this.m_GrpReceptionSpecial.SetActive(false);
        this.m_GrpDataReception.SetActive(false);
        this.m_GrpDataPersonal.SetActive(false);

        this.m_Selected.SetActive(false);
        this.m_BtnDismiss.interactable = false;
        this.m_BtnDismiss.gameObject.SetActive(false);
        this.m_TxtBudgetVal.text = string.Empty;
        this.m_TxtBudgetVal.gameObject.SetActive(false);
        this.m_TxtLevel.text = string.Empty;
        this.m_TxtLevel.gameObject.SetActive(false);

        this.m_ReceptionEmpty.gameObject.SetActive(false);
        this.m_ReceptionBlock.gameObject.SetActive(false);
        this.m_ReceptionBlockTxt.text = null;
        this.m_ReceptionBlockTxt.gameObject.SetActive(false);
        this.m_ReceptionBuy.gameObject.SetActive(false);
        this.m_ReceptionBtnBuy.interactable = false;
        this.m_ReceptionBtnBuy.gameObject.SetActive(false);
        this.m_ReceptionArrive.gameObject.SetActive(false);
        this.m_ReceptionBtnArrive.interactable = false;
        this.m_ReceptionBtnArrive.gameObject.SetActive(false);
        this.m_ReceptionTxtArrive.text = null;
        this.m_ReceptionTxtArrive.gameObject.SetActive(false);

        this.m_PersonalTxtTypeName.text = null;
        this.m_PersonalTxtTypeName.gameObject.SetActive(false);
        this.m_PersonalTxtTypeDesc.text = null;
        this.m_PersonalTxtTypeDesc.gameObject.SetActive(false);
        this.m_PersonalTxtStayTime.text = null;
        this.m_PersonalTxtStayTime.gameObject.SetActive(false);
        this.m_PersonalTxtDiscount.text = null;
        this.m_PersonalTxtDiscount.gameObject.SetActive(false);
        this.m_PersonalGrpDiscount.gameObject.SetActive(false);
        this.m_PersonalGrpCost.gameObject.SetActive(false);

        this.m_PersonalCost.Init();
        this.m_PersonalCost.ClearResourceList();
        this.m_PersonalCost.gameObject.SetActive(false);
    }

    public override void SetSelected(bool _bSelected)
    {
        this.m_Selected.SetActive(_bSelected);
    }

    protected override void OnDeinitGuiElements()
    {
        base.OnDeinitGuiElements();
    }

    /// <summary>
    /// Resets the row and drops the previous param before the base handler receives the new one;
    /// renaming the root lets used and pooled rows be told apart in the hierarchy.
    /// </summary>
    public override void NotifyPoolGet(object _Param)
    {
        this.HideAllElements();
        base.RootElement.gameObject.name = "Used_CharListEntry";
        base.NotifyPoolGet(_Param);
    }

    /// <summary>
    /// Restores the default main button name that the personal or customer init replaced.
    /// </summary>
    public override void NotifyRepool()
    {
        base.RootElement.gameObject.name = "Unused_CharListEntry";
        this.MainButton.gameObject.name = "btn_CL_default";
        base.NotifyRepool();
    }

    /// <summary>
    /// Personal is tested first, then customer. A param that is neither is accepted only when
    /// flagged for precache, and the row then stays fully hidden. A wrong param type, or an empty
    /// param without the flag, throws GameConfigException.
    /// </summary>
    protected override void Configure(object _Param)
    {
        this.m_Param = (_Param as CCombinedCharListEntryParam);
        if (this.m_Param == null)
        {
            throw new GameConfigException("Char List Entry Creation Failed while unexpected given Param Type (Expect CCombinedCharListEntryParam)!");
        }
        if (this.m_Param.IsPersonal)
        {
            this.InitPersonalData();
        }
        else if (this.m_Param.IsCustomer)
        {
            this.InitReceptionData();
        }
        else if (!this.m_Param.IsPrecacheInit)
        {
            throw new GameConfigException("Char List Entry Creation Failed while Expect Customer or Personal Data!");
        }
    }

    private void InitPersonalData()
    {
        // e.g. PrefixId 7 gives the main button the name "personal_7".
        this.m_BtnBase.name = CCombinedCharListEntry.PersonalPrefix + this.m_Param.PrefixId.ToString();
        this.m_BtnBase.interactable = true;
        this.m_BtnBase.gameObject.SetActive(true);
        // The portrait is looked up by the description's prefab name, and a null result falls back
        // to the "NOT_DEFINED" sprite.
        this.m_ImageChar.sprite = CPortraitSpriteInfo.Instance.GetSpriteByNameUnsafe(this.m_Param.Description.m_PrefabName);
        if (this.m_ImageChar.sprite == null)
        {
            this.m_ImageChar.sprite = CPortraitSpriteInfo.Instance.GetSpriteByName("NOT_DEFINED");
        }
        this.m_ImageChar.gameObject.SetActive(true);
        this.m_PersonalTxtTypeName.text = CDralaviaLocaManager.GetInstance().Get(this.m_Param.Description.m_LocaId);
        this.m_PersonalTxtTypeName.gameObject.SetActive(true);
        // The description text uses the localisation id directly after the name's id.
        this.m_PersonalTxtTypeDesc.text = CDralaviaLocaManager.GetInstance().Get(this.m_Param.Description.m_LocaId + 1);
        this.m_PersonalTxtTypeDesc.gameObject.SetActive(true);
        // Garage entries skip the cost group, which is why GetElementHeight subtracts its height
        // for them.
        if (!this.m_Param.IsForGarage)
        {
            // Only the RC value of the construction costs is shown. It is copied into a fresh
            // one-row table, so the loop below adds exactly one icon.
            CResourceTable resourceCosts = this.m_Param.Description.m_ConstructionDesc.resourceCosts;
            int rowValueByTypeOrNull = resourceCosts.GetRowValueByTypeOrNull(CRTypes.EResourceType.RC);
            CResourceTable resourceTable = new CResourceTable();
            resourceTable.AddRow(new CResourceTable.CTableRow(CRTypes.EResourceType.RC, rowValueByTypeOrNull));
            this.m_PersonalCost.ClearResourceList();
            for (int i = 0; i < resourceTable.GetNumRows(); i++)
            {
                this.m_PersonalCost.AddResourceIcon(resourceTable.GetRow(i));
            }
            this.m_PersonalCost.gameObject.SetActive(true);
            this.m_PersonalGrpCost.gameObject.SetActive(true);
        }
        // The stay time comes from the lifetime producer attached to the description. If that
        // producer is missing, this throws after the name and cost have already been filled in.
        CProducerDescription producerDescription = this.m_Param.Description.GetProducerDescription<CPersonalLifetimeProducer>();
        if (producerDescription == null)
        {
            throw new GameConfigException("No CPersonalLifetimeProducer attached on Personal Description!!!");
        }
        this.m_PersonalTxtStayTime.text = new STimeSpan((int)producerDescription.m_Time).GetTimeString();
        this.m_PersonalTxtStayTime.gameObject.SetActive(true);
        // A sticker of zero leaves the badge hidden. The sign is written out explicitly: 15 gives
        // "+15%", and -20 becomes -1 * -20 = 20, giving "-20%".
        if (this.m_Param.StickerValue != 0)
        {
            this.m_PersonalGrpDiscount.gameObject.SetActive(true);
            if (this.m_Param.StickerValue > 0)
            {
                this.m_PersonalTxtDiscount.text = "+" + this.m_Param.StickerValue.ToString() + "%";
            }
            else
            {
                this.m_PersonalTxtDiscount.text = "-" + (-1 * this.m_Param.StickerValue).ToString() + "%";
            }
            this.m_PersonalTxtDiscount.gameObject.SetActive(true);
        }
        this.m_Background.gameObject.SetActive(true);
        this.m_GrpData.gameObject.SetActive(true);
        this.m_GrpDataPersonal.gameObject.SetActive(true);
    }

    /// <summary>
    /// PrefixId is appended to each of the four button names, e.g. PrefixId 2 gives
    /// "btn_visitor_2", "btn_dismiss_2", "btn_buyslot_2" and "btn_time_2". UpdateCustomerBaseState
    /// then chooses the visible state.
    /// </summary>
    private void InitReceptionData()
    {
        this.m_BtnBase.name = CCombinedCharListEntry.CustomerPrefix + this.m_Param.PrefixId.ToString();
        this.m_BtnDismiss.name = "btn_dismiss_" + this.m_Param.PrefixId.ToString();
        this.m_ReceptionBtnBuy.name = "btn_buyslot_" + this.m_Param.PrefixId.ToString();
        this.m_ReceptionBtnArrive.name = "btn_time_" + this.m_Param.PrefixId.ToString();
        this.UpdateCustomerBaseState();
    }

    /// <summary>
    /// For an unbought slot, a buyable one shows the enabled buy button and returns. Otherwise the
    /// row shows the empty marker plus the block overlay, with the slot's Level as its text.
    /// </summary>
    private void UpdateCustomerBuySlot()
    {
        this.InternalHideAllElements();
        this.m_GrpReceptionSpecial.gameObject.SetActive(true);
        this.m_ImageCharOff.gameObject.SetActive(true);
        if (this.m_Param.SlotHuman.IsBuyable)
        {
            this.m_ReceptionBtnBuy.interactable = true;
            this.m_ReceptionBtnBuy.gameObject.SetActive(true);
            this.m_ReceptionBuy.gameObject.SetActive(true);
            return;
        }
        this.m_ReceptionEmpty.gameObject.SetActive(true);
        this.m_ReceptionBlockTxt.text = this.m_Param.SlotHuman.Level.ToString();
        this.m_ReceptionBlockTxt.gameObject.SetActive(true);
        this.m_ReceptionBlock.gameObject.SetActive(true);
    }

    /// <summary>
    /// Handles a bought, occupied slot. The entity is cast before the reset. If it is not a
    /// CEntityHuman, a warning is logged and the row keeps only the background and data groups,
    /// with the main button disabled.
    /// </summary>
    private void UpdateCustomerUsedSlot()
    {
        CEntityHuman cEntityHuman = this.m_Param.SlotHuman.Entity as CEntityHuman;
        this.InternalHideAllElements();
        this.m_Background.gameObject.SetActive(true);
        this.m_GrpData.gameObject.SetActive(true);
        this.m_GrpDataReception.gameObject.SetActive(true);
        if (cEntityHuman == null)
        {
            CDralaviaDebug.LogWarning("Slot " + this.m_Param.SlotHuman.UID.ToString() + " is Used but does not link to a Human Entity !!!");
            this.m_BtnBase.interactable = false;
            return;
        }
        this.m_BtnBase.interactable = true;
        this.m_BtnBase.gameObject.SetActive(true);
        this.m_BtnDismiss.interactable = true;
        this.m_BtnDismiss.gameObject.SetActive(true);
        this.m_ImageChar.sprite = CPortraitSpriteInfo.Instance.GetSpriteByNameUnsafe(cEntityHuman.GetLoadedPrefabName());
        if (this.m_ImageChar.sprite == null)
        {
            this.m_ImageChar.sprite = CPortraitSpriteInfo.Instance.GetSpriteByName("NOT_DEFINED");
        }
        this.m_ImageChar.gameObject.SetActive(true);
        // Level and budget are read from the entity at the time of this call; they change on
        // screen only when UpdateCustomerBaseState runs again.
        this.m_TxtLevel.text = cEntityHuman.Level.ToString();
        this.m_TxtLevel.gameObject.SetActive(true);
        this.m_TxtBudgetVal.text = cEntityHuman.WishBudget.ToString();
        this.m_TxtBudgetVal.gameObject.SetActive(true);
    }

    public void UpdateCustomerEmptySlot()
    {
        this.InternalHideAllElements();
        this.m_ImageCharOff.gameObject.SetActive(true);
        this.m_GrpReceptionSpecial.gameObject.SetActive(true);
        this.m_ReceptionEmpty.gameObject.SetActive(true);
    }

    /// <summary>
    /// Picks one of three views: not bought leads to the buy-slot view, bought and used to the
    /// occupied view, and bought but free to the empty view. A null param, or a param with no slot
    /// such as a personal entry, leaves everything hidden.
    /// </summary>
    public void UpdateCustomerBaseState()
    {
        this.InternalHideAllElements();
        if (this.m_Param == null)
        {
            return;
        }
        if (this.m_Param.SlotHuman == null)
        {
            return;
        }
        if (!this.m_Param.SlotHuman.Bought)
        {
            this.UpdateCustomerBuySlot();
            return;
        }
        if (this.m_Param.SlotHuman.IsUsed)
        {
            this.UpdateCustomerUsedSlot();
            return;
        }
        this.UpdateCustomerEmptySlot();
    }

    /// <summary>
    /// Replaces whatever customer state is shown with the empty marker plus an enabled arrival-time
    /// button showing _timeString. A customer param is required; otherwise everything stays hidden.
    /// </summary>
    public void UpdateCustomerSpecialNextArrive(string _timeString)
    {
        this.InternalHideAllElements();
        if (this.m_Param == null)
        {
            return;
        }
        if (this.m_Param.SlotHuman == null)
        {
            return;
        }
        this.m_ImageCharOff.gameObject.SetActive(true);
        this.m_GrpReceptionSpecial.gameObject.SetActive(true);
        this.m_ReceptionEmpty.gameObject.SetActive(true);
        this.m_ReceptionArrive.gameObject.SetActive(true);
        this.m_ReceptionTxtArrive.text = _timeString;
        this.m_ReceptionTxtArrive.gameObject.SetActive(true);
        this.m_ReceptionBtnArrive.interactable = true;
        this.m_ReceptionBtnArrive.gameObject.SetActive(true);
    }

    /// <summary>
    /// Only swaps the text and leaves visibility alone, so UpdateCustomerSpecialNextArrive must
    /// have shown the arrival view first for the value to appear.
    /// </summary>
    public void UpdateCustomerSpecialNextArriveTimeValueOnly(string _timeString)
    {
        this.m_ReceptionTxtArrive.text = _timeString;
    }

    /// <summary>
    /// Starts from the root's height and removes the cost group's height for rows that never show
    /// it: customers and garage personal entries. E.g. a root of 180 with a cost group 40 high
    /// gives 140, while a row with no param keeps 180.
    /// </summary>
    public override float GetElementHeight()
    {
        float num = base.RootElement.sizeDelta.y;
        if (this.m_Param != null && (this.m_Param.IsCustomer || (this.m_Param.IsPersonal && this.m_Param.IsForGarage)))
        {
            num -= this.m_PersonalGrpCost.GetComponent<RectTransform>().sizeDelta.y;
        }
        return num;
    }

    /// <summary>
    /// Returns the label text, which is null after a reset and is never set for customers, so only
    /// a configured personal entry yields a name.
    /// </summary>
    public string GetPersonalTypeName()
    {
        return this.m_PersonalTxtTypeName.text;
    }

    public Sprite GetPersonalSprite()
    {
        return this.m_ImageChar.sprite;
    }

    /// <summary>
    /// Null when the row is unconfigured, has no description, or is configured as a customer.
    /// </summary>
    public CEntityDescriptionCharacter GetPersonalDescription()
    {
        if (this.m_Param == null)
        {
            return null;
        }
        if (this.m_Param.Description == null || this.m_Param.IsCustomer)
        {
            return null;
        }
        return this.m_Param.Description;
    }
}
