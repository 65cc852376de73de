/*
 * Shows one premium package as a popup that the manager opens when a sidebar package button is
 * pressed, carrying the package in CPremiumPackageMenuParams. OnParams stores that data, and
 * OnStart reads it to fill the title, description, price, discount and optional countdown, then
 * lays the package items out as a grid of CPremiumPackageMenuItem tiles. Each tile's info button
 * calls back into SetItemData, which fills the shared info popup. The buy button runs a
 * confirmation dialog; on confirmation the price is consumed, the manager redeems the package and
 * the menu removes itself.
 */
using UnityEngine;
using UnityEngine.UI;
using HarborMaster;
using HarborMaster.KPI;
using System.Collections.Generic;

public class CPremiumPackageMenu : CGuiLogicBase
{
    private CPremiumPackageMenuParams m_Params;
    private RectTransform m_ItemTemplate;
    private RectTransform m_ListContent;
    private List<CPremiumPackageMenuItem> m_Items = new List<CPremiumPackageMenuItem>();
    private Text m_txtTitle;
    private Text m_txtDesc;
    private RectTransform m_timeLimitRoot;
    private Text m_txtPrice;
    private Text m_txtDiscount;
    private Text m_txtTimeLimit;
    private Text m_txtInfo;
    private Image m_imageInfo;
    private Image m_imageInfoOverlay;
    private GameObject m_infoPopup;

    public CPremiumPackageMenu()
        : base()
    {
        // The GUI comes from the scene named StarterpackMenu, whose element names OnStart looks
        // up.
        Scene = "StarterpackMenu";
    }

    public override void OnParams(CLogicParams _Params)
    {
        base.OnParams(_Params);
        // The cast expects the menu to be added with CPremiumPackageMenuParams, as the manager's
        // button handler does; any other params type throws here.
        m_Params = (CPremiumPackageMenuParams)_Params;
    }

    public override void OnStart()
    {
        base.OnStart();

        m_infoPopup = FindTransform("InfoPopUp").gameObject;

        m_txtInfo = FindElement<Text>("Txt_Info");
        m_imageInfo = FindElement<Image>("InfoImage");
        m_imageInfoOverlay = FindElement<Image>("InfoImageOverlay");

        m_ListContent = FindTransform("Content");
        m_ItemTemplate = FindTransform("GuiButton_TemplatePayment");
        // The template is hidden so that only the clones made by CreateItem show; each clone is
        // activated on its own.
        m_ItemTemplate.gameObject.SetActive(false);

        m_txtTitle = FindElement<Text>("TbTitle");
        m_txtTitle.text = m_Params.packageData.Title;
        m_txtDesc = FindElement<Text>("TbInfo");
        m_txtDesc.text = m_Params.packageData.Desc;

        m_timeLimitRoot = FindTransform("BGTime");
        // The countdown panel shows only for time-limited packages, and OnUpdate refreshes its
        // text under the same check.
        m_timeLimitRoot.gameObject.SetActive(m_Params.packageData.IsTimeLimited());

        m_txtTimeLimit = FindElement<Text>("TextTime");

        m_txtPrice = FindElement<Text>("Txt_Price");
        m_txtPrice.text = m_Params.packageData.Price.ToString();
        m_txtDiscount = FindElement<Text>("TxtPercent");
        // The discount label is localization entry 130, given the discount value as its argument.
        m_txtDiscount.text = CDralaviaLocaManager.GetInstance().Get(130, m_Params.packageData.Discount.ToString());

        CreateItemList();
    }

    public override void OnEnd()
    {
        base.OnEnd();
    }

    private void CreateItemList()
    {
        // Items fill rows of four, left to right, then continue on the next row downward.
        int maxPerRow = 4;
        float itemWidth = m_ItemTemplate.sizeDelta.x;
        float itemHeight = m_ItemTemplate.sizeDelta.y;

        int i = 0;
        foreach (CGarageEntity item in m_Params.packageData.Items)
        {
            CGarageEntryButtonData itemData = new CGarageEntryButtonData(item);
            CPremiumPackageMenuItem menuItem = CreateItem(itemData);

            AddGuiComponent(menuItem);
            m_Items.Add(menuItem);

            menuItem.RootElement.SetParent(m_ListContent, false);
            // Column is i % 4 and row is i / 4; with a 100 by 120 template, item 5 lands at column
            // 1, row 1, so at (100, -120).
            menuItem.RootElement.localPosition = new Vector3(
                (i % maxPerRow) * itemWidth,
                (i / maxPerRow) * -itemHeight);
            menuItem.RootElement.localScale = new Vector3(1, 1, 1);
            i++;
        }
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        if (m_Params.packageData.IsTimeLimited())
        {
            // Remaining time is the package end minus now, recomputed every frame.
            STimeSpan timeLeft = m_Params.packageData.End - SDateTime.Now();
            m_txtTimeLimit.text = timeLeft.GetTimeStringLong();
        }
    }

    public override void OnUGuiButtonReleased(Selectable _Button, string _EventIdentifier)
    {
        base.OnUGuiButtonReleased(_Button, _EventIdentifier);

        if (_EventIdentifier == "BtnClose")
        {
            CloseSelf();
        }
        else if (_EventIdentifier == "BtnBuy")
        {
            // Nothing happens when the package has already reached its purchase limit.
            if (!CPremiumPackageManager.Instance.CanBuyPackage(m_Params.packageData.Id))
            {
                return;
            }

            // add cost entry
            CResourceTable costTable = new CResourceTable();
            // The price becomes a single RC resource row for the buy dialog.
            costTable.AddRow(new CResourceTable.CTableRow(CRTypes.EResourceType.RC, m_Params.packageData.Price));

            // get buy confirmed
            CDialogHelper.HandleBuyChain(CDialogHelper.eBUYCHAIN_PREASK_METHOD.ALLWAYS_ASK, 132, -1, costTable, null, OnPackageBuyChainResult);
        }
        else if (_EventIdentifier == "BtnClosePopUp")
        {
            CloseInfoPopUp();
        }
    }

    private void OnPackageBuyChainResult(CDialogResult _result)
    {
        if (_result.m_bOk)
        {
            // The limit is checked again after confirmation, so a package that reached its limit
            // while the dialog was open is neither charged nor redeemed.
            if (!CPremiumPackageManager.Instance.CanBuyPackage(m_Params.packageData.Id))
            {
                return;
            }

            // The charge uses the cost table from the dialog's params, not the local table built
            // when the buy button was pressed.
            CBuyDialogParams buyParams = (CBuyDialogParams)_result.m_DialogParams;
            CResourceKPI buyKpi = new CResourceKPI(EKPIReason.REASON_PREMIUM_PACKAGE_BOUGHT);
            buyKpi.entityId = m_Params.packageData.Id;
            // Resources are consumed first; RedeemPackage then adds clones of the items, raises
            // the purchase statistic and rebuilds the sidebar buttons.
            CPlayerManager.Instance.ConsumeResources(buyParams.m_CostTable, buyKpi);

            CPremiumPackageManager.Instance.RedeemPackage(m_Params.packageData.Id);
            CloseSelf();
        }
    }

    private CPremiumPackageMenuItem CreateItem(CGarageEntryButtonData _data)
    {
        // The clone is created off screen and only moved into place once CreateItemList reparents
        // it under the list content.
        var wallGo = (GameObject)UnityEngine.Object.Instantiate(m_ItemTemplate.gameObject, new Vector3(-3000, 0, 0), new Quaternion());
        CDralaviaDebug.Assert(wallGo != null, "CPremiumPackagesMenuItem template could not be instantiated.");
        var wallContainerRoot = wallGo.GetComponent<RectTransform>();
        CDralaviaDebug.Assert(wallContainerRoot != null, "CPremiumPackagesMenuItem Template missing a RectTransform component.");
        // The clone starts inactive because the template was deactivated in OnStart.
        wallGo.SetActive(true);

        CPremiumPackageMenuItem menuItem = new CPremiumPackageMenuItem(_data);
        // The parent is set before Init; the tile wires its info button only when this parent is
        // known.
        menuItem.SetStarterPackageMenuParent(this);
        menuItem.Init(this, wallContainerRoot);
        return menuItem;
    }

    /// <summary>
    /// Opens the info popup for one item, choosing its text by entry type and, for building parts
    /// and stationary items, by sprite name.
    /// </summary>
    public void SetItemData(CGarageEntryButtonData _data)
    {
        m_infoPopup.SetActive(true);

        EGarageEntryType entryType = _data.EntryType;
        switch (entryType)
        {
            case EGarageEntryType.BUILDING_PART:
                string partPictureSpriteName = _data.SpriteOverlay.name;
                // Building parts are matched on the overlay sprite's name; a name outside these
                // cases leaves the info text as it was.
                switch (partPictureSpriteName)
                {
                    case "wall_03_color":
                        m_txtInfo.text = CDralaviaLocaManager.GetInstance().Get(80342);
                        break;
                    case "door_00_color":
                        m_txtInfo.text = CDralaviaLocaManager.GetInstance().Get(80343);
                        break;
                    case "roof_03_00":
                        m_txtInfo.text = CDralaviaLocaManager.GetInstance().Get(80341);
                        break;
                }

                break;
            case EGarageEntryType.HORSE:
                m_txtInfo.text = CDralaviaLocaManager.GetInstance().Get(80344);
                break;
            case EGarageEntryType.STATIONARY:
                // Stationary items are matched on the main sprite's name instead.
                string pictureSpriteName = _data.Sprite.name;

                switch (pictureSpriteName)
                {
                    case "Vis_Stall":
                        m_txtInfo.text = CDralaviaLocaManager.GetInstance().Get(80339);
                        break;
                    case "Vis_Pay_Einhornstatue":
                        m_txtInfo.text = CDralaviaLocaManager.GetInstance().Get(80338);
                        break;
                    case "Vis_Teich":
                        m_txtInfo.text = CDralaviaLocaManager.GetInstance().Get(80340);
                        break;
                }
                break;
            default:
                m_txtInfo.text = _data.Text;
                break;
        }

        m_imageInfo.sprite = _data.Sprite;

        // The overlay is reset on every call because the one popup is reused for different items.
        m_imageInfoOverlay.gameObject.SetActive(false);
        if (_data.SpriteOverlay != null)
        {
            m_imageInfoOverlay.gameObject.SetActive(true);
            m_imageInfoOverlay.sprite = _data.SpriteOverlay;
            // color is linked to the overlay object but should only be applied to the overlay
            m_imageInfoOverlay.color = _data.SpriteColor;
        }
    }

    private void CloseInfoPopUp()
    {
        m_infoPopup.SetActive(false);
    }

    public void CloseSelf()
    {
        // Called both by the close button and after a successful purchase.
        CLogicManager.Instance.RemoveLogic(this);
    }
}
