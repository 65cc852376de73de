/*
 * Opens and runs the real-money purchase menu. OpenDialog snapshots the payment handler's product
 * list into CPaymentDialogParams, which also records the largest discount, and adds the dialog
 * exclusively. OnStart builds one button per product from a template, lays the buttons out by
 * column cycles of three, and fills in text, discount badges, bonus items and a per-index present
 * graphic. It also shows the first-purchase banner when that applies. A button release starts a
 * purchase by the index stored on the button, closes the menu, or opens the terms or imprint link.
 * The static m_bTryToOpen flag blocks reopening until OnEnd clears it.
 */
using System.Collections.Generic;
using System.Linq;
using Dralavia.Plugins.Alvario;
using UnityEngine;
using UnityEngine.UI;
using HarborMaster;

/// <summary>
/// Payment info dialog (individual payment packages etc. for real cash purchases)
/// </summary>
public class CPaymentDialog : CGuiLogicBase
{
    /// <summary>
    /// Set when OpenDialog adds the dialog and cleared only in OnEnd, so repeated OpenDialog calls
    /// while the menu exists do nothing.
    /// </summary>
    static bool m_bTryToOpen = false;
    /// <summary>
    /// Every product button is given this name. A release whose identifier starts with it is
    /// treated as a purchase.
    /// </summary>
    const string m_sBtnIdentifier = "BtnPackage";

    CPaymentDialogParams m_Params = null;

    public CPaymentDialog()
        : base()
    {
        Scene = "PaymentMenu_02";
    }

    public static void OpenDialog()
    {
        if (m_bTryToOpen)
        {
            return;
        }

        // Without a payment handler nothing opens and the flag stays clear, so a later call can
        // try again.
        if (CHMPaymentHandler.Instance != null)
        {
            CPaymentDialogParams Params = new CPaymentDialogParams(CHMPaymentHandler.Instance.products.ToArray());
            CLogicManager.Instance.AddLogicExclusive<CPaymentDialog>(Params);
            m_bTryToOpen = true;
        }
    }
    public override void OnParams(CLogicParams _Params)
    {
        base.OnParams(_Params);
        m_Params = (CPaymentDialogParams)_Params;
    }
    public override void OnStart()
    {
        // Quest list buttons stay disabled while the menu is open; OnEnd re-enables them.
        CGuiQuestList.CurrentInstance.EnableQuestListButtons(false);
        CPaymentManager.Instance.CheckConsumableProducts(null, true);
        base.OnStart();

        RectTransform content = FindTransform("Content");
        
        // A template placed in the scene is preferred; otherwise the prefab is loaded from
        // Resources.
        GameObject buttonTemplate = null;
        RectTransform templatePresent = FindTransform("GuiButton_TemplatePayment");
        if (templatePresent != null)
        {
            buttonTemplate = templatePresent.gameObject;
        }
        if (buttonTemplate == null)
        {
            buttonTemplate = Resources.Load("Button/GuiButton_TemplatePayment") as GameObject;
        }

        if (content != null && buttonTemplate != null)
        {
            // Spacing adds 50 to the template width and 75 to its height. The scene template's y
            // position, or -25 without one, becomes the top row's y.
            float fButtonWidth = buttonTemplate.GetComponent<RectTransform>().sizeDelta.x + 50;
            float fButtonHeight = buttonTemplate.GetComponent<RectTransform>().sizeDelta.y + 75;
            float fContentY = -25f;
            if (templatePresent != null)
            {
                fContentY = templatePresent.transform.localPosition.y;
            }

            Vector3 vBoardScale = new Vector3(1f, 1f, 1f);
            Vector3 pos = new Vector3(-fButtonWidth, 0f, 0f);

            bool bFirstPurchase = false;

            for (int i = 0; i < m_Params.Products.Length; i++)
            {
                if (m_Params != null && m_Params.Products != null && m_Params.Products.Length > i)
                {
                    GameObject button = Object.Instantiate(buttonTemplate);
                    button.name += i;

                    // Every third product restarts the column cycle. With a spacing of 300,
                    // indices 0, 1 and 2 get x -300, 0 and 300, and index 3 returns to -300.
                    if (i % 3 == 0)
                    { pos.x = -fButtonWidth; }
                    else
                    { pos.x += fButtonWidth; }

                    // The first three buttons sit at the top row's y. Every later button gets the
                    // same y, -(height - contentY); with a height of 200 and contentY -25, that is
                    // -225.
                    if (i < 3)
                    { pos.y = fContentY; }
                    else
                    { pos.y = -(fButtonHeight - fContentY); }

                    // Passing false makes the parent-relative position and scale set next apply
                    // directly.
                    button.transform.SetParent(content.transform, false);
                    button.transform.localPosition = pos;
                    button.transform.localScale = vBoardScale;

                    CUnityUtils.SetLayerRecursive(button.gameObject, content.gameObject.layer);

                    {
                        Button buttonScript = button.GetComponent<Button>();
                        if (buttonScript != null)
                        {
                            buttonScript.name = m_sBtnIdentifier;
                            CButtonDataHelper buttonDataScript = buttonScript.gameObject.AddComponent<CButtonDataHelper>();
                            // The product index is stored on the button so that a release can tell
                            // which product to buy.
                            buttonDataScript.Data = i;

                            foreach (CUGuiScreen screen in GuiScreens)
                            {
                                if (screen != null)
                                {
                                    screen.SetupCallbackReceiver(buttonScript);
                                }
                            }
                        }
                    }

                    {
                        Text txt = CUnityUtils.FindScript<Text>(button.gameObject, "Txt_Description");
                        if (txt != null)
                        {
                            txt.text = CDralaviaLocaManager.GetInstance().Get(m_Params.Products[i].LocaId);
                        }

                        txt = CUnityUtils.FindScript<Text>(button.gameObject, "Txt_Price");
                        if (txt != null)
                        {
                            txt.text = m_Params.Products[i].FormattedPrice;
                        }

                        txt = CUnityUtils.FindScript<Text>(button.gameObject, "Txt_Quantity");
                        if (txt != null)
                        {
                            txt.text = m_Params.Products[i].Diamonds.ToString() + " " + CDralaviaLocaManager.GetInstance().Get(8042);
                        }

                        // Every product whose discount equals the largest gets the best-price
                        // badge. Ties show it several times, and if all discounts are zero every
                        // product shows it.
                        bool BestRatio = (m_Params.Products[i].Discount == m_Params.bestDiscount);
                        bool showRabatt = (m_Params.Products[i].Discount != 0);

                        // The result is dereferenced directly, so every button needs a
                        // Rabatt_BestPrice element.
                        RectTransform bestPrice = CUnityUtils.FindScript<RectTransform>(button.gameObject, "Rabatt_BestPrice", true);
                        bestPrice.gameObject.SetActive(BestRatio);

                        RectTransform rabatt = CUnityUtils.FindScript<RectTransform>(button.gameObject, "Rabatt_Rahmen");
                        if (rabatt != null)
                        {
                            rabatt.gameObject.SetActive(showRabatt);
                            if (showRabatt)
                            {
                                txt = CUnityUtils.FindScript<Text>(rabatt.gameObject, "Tb_Rabatt");
                                if (txt != null)
                                {
                                    txt.text = CDralaviaLocaManager.GetInstance().Get(99, m_Params.Products[i].Discount.ToString());
                                }
                            }
                        }

                        RectTransform bonusItemPresent = CUnityUtils.FindScript<RectTransform>(button.gameObject, "BG_Special", true);
                        // Bonus items are looked up by the product's diamond amount, and only the
                        // first match is shown.
                        List<CGarageEntity> bonusItems = CUserInfoManager.Instance.PaymentItems.FetchAllBonusItemsForRC("bonus_item", m_Params.Products[i].Diamonds);
                        if (bonusItems.Count > 0)
                        {
                            CGarageEntryButtonData data = new CGarageEntryButtonData(bonusItems[0]);
                            CPremiumPackageMenuItem presentPackage = new CPremiumPackageMenuItem(data);
                            presentPackage.Init(this, bonusItemPresent);
                        }
                        else
                        {
                            bonusItemPresent.gameObject.SetActive(false);
                        }

                        if (bFirstPurchase == false)
                        {
                            // The banner is shown if any product has a first-purchase bonus and
                            // the character manager reports zero special characters. Once set, the
                            // check is skipped for later products.
                            if (CUserInfoManager.Instance.PaymentItems.FetchAllBonusItemsForRC("first_purchase", m_Params.Products[i].Diamonds).Count > 0 && CCharacterManager.Instance.GetNumCharactersSpecial() == 0)
                            {
                                bFirstPurchase = true;
                            }
                        }


                        RectTransform[] presents = new RectTransform[6];
                        presents[0] = CUnityUtils.FindScript<RectTransform>(button.gameObject, "RC_01");
                        presents[1] = CUnityUtils.FindScript<RectTransform>(button.gameObject, "RC_02");
                        presents[2] = CUnityUtils.FindScript<RectTransform>(button.gameObject, "RC_03");
                        presents[3] = CUnityUtils.FindScript<RectTransform>(button.gameObject, "RC_04");
                        presents[4] = CUnityUtils.FindScript<RectTransform>(button.gameObject, "RC_05");
                        presents[5] = CUnityUtils.FindScript<RectTransform>(button.gameObject, "RC_06");

                        // Only the graphic matching the product's index stays active, so button 2
                        // shows RC_03. Buttons from index 6 on hide all six.
                        for (int j = 0; j < presents.Length; j++)
                        {
                            if (presents[j] != null)
                            {
                                if (j == i)
                                { presents[j].gameObject.SetActive(true); }
                                else
                                { presents[j].gameObject.SetActive(false); }
                            }
                        }
                    }
                }
            }

            RectTransform first = FindTransform("FirstPayment", true);
            first.gameObject.SetActive(bFirstPurchase);

            // Horizontal scrolling stays enabled only when there are more than six products.
            if (m_Params.Products.Length <= 6)
            {
                ScrollRect scrollRect = FindElement<ScrollRect>("ScrollElements");
                if (scrollRect != null)
                {
                    scrollRect.horizontal = false;
                }
            }

            // The scene template is removed once all clones are made. A template loaded from
            // Resources is not destroyed.
            if (templatePresent != null)
            {
                buttonTemplate = null;
                Object.Destroy(templatePresent.gameObject);
            }
        }
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
    }
    public override void OnUGuiButtonReleased(Selectable _Button, string _EventIdentifier)
    {
        if (_EventIdentifier == "BtnClose")
        {
            CLogicManager.Instance.RemoveLogic(this);
        }
        else if (_EventIdentifier.StartsWith(m_sBtnIdentifier))
        {
            try
            {
                // A missing data helper or a failing purchase call throws inside this try block,
                // and the exception is only logged.
                int Index = (int)_Button.GetComponent<CButtonDataHelper>().Data;
                CHMPaymentHandler.Instance.PurchaseProduct(Index);
            }
            catch (System.Exception e)
            {
                CDralaviaDebug.LogError("PaymentDialog: " + e.Message);
            }


        }
        else if (_EventIdentifier == "BtnTbAGB")
        {
            // The terms and imprint links come from the configuration returned by
            // CSollafenManager.
            var u = CSollafenManager.Instance.GetSollafenConfig();
            HarborMaster.CExternalInterfaceManager.Instance.OpenUrl(u.urlTos);
        }
        else if (_EventIdentifier == "BtnTbImpressum")
        {
            var u = CSollafenManager.Instance.GetSollafenConfig();
            HarborMaster.CExternalInterfaceManager.Instance.OpenUrl(u.urlImprint);
        }
    }
    public override void OnEnd()
    {
        base.OnEnd();
        CGuiQuestList.CurrentInstance.EnableQuestListButtons(true);
        // Clearing the flag here lets OpenDialog open the menu again.
        m_bTryToOpen = false;
    }
}

public class CPaymentDialogParams : CLogicParams
{
    public CPaymentProductLocalClient[] Products;
    /// <summary>
    /// Starts at 0 and only rises, so it holds the largest discount but never drops below 0. If all
    /// discounts are zero or negative, it stays 0.
    /// </summary>
    public int bestDiscount = 0;

    public CPaymentDialogParams(CPaymentProductLocalClient[] _Products)
    {
        // The array is used as given, so a null array throws in the loop below.
        Products = _Products;

        foreach (CPaymentProductLocalClient index in Products)
        {
            if (index.Discount > bestDiscount)
            {
                bestDiscount = index.Discount;
            }
        }
    }
}

/// <summary>
/// One purchasable package as shown in the menu: its identifier, diamond amount, discount,
/// description loca id, underlying product and display price.
/// </summary>
public class CPaymentProductLocalClient
{
    public string Identifier;
    public int Diamonds;
    public int Discount;

    public int LocaId;

    public CPaymentProduct Product;

    public string FormattedPrice = string.Empty;

    public override string ToString()
    {
        return Identifier + ": Diamonds: " + Diamonds + " FormattedPrice: " + FormattedPrice;
    }
}
