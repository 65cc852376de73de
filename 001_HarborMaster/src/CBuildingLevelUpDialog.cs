/*
 * Shows a popup after a building levels up, with the new level, a bonus text and, for factories, a
 * strip of the products that became available at this level. OnParams requires a station. OnStart
 * picks the factory or the normal bonus panel, builds product entries from the difference between
 * the product lists of the previous and current level, and sizes the scroll content to fit them.
 * OnUpdate keeps the product scroll area's clipping mask applied, and any of several buttons
 * closes the dialog.
 */
using System.Collections.Generic;
using UnityEngine;

#region includes used by the actual dialog script
using UnityEngine.UI;
using System;
#endregion

internal class CBuildingLevelUpDialog : CGuiLogicBase
{
    #region fields and properties

    private CBuildingLevelUpDialogParams m_Params;
    private ScrollRect m_ProductsScrollRect;

    #endregion

    public CBuildingLevelUpDialog()
    {
        Scene = "DialogLevelUpBuildings";
        IsPopup = true;
    }

    #region CEntityGUILogic Overrides

    public override void OnParams(CLogicParams _Params)
    {
        base.OnParams(_Params);
        m_Params = _Params as CBuildingLevelUpDialogParams;

        // OnStart reads the station, so opening fails here with GameConfigException when none was
        // set.
        if (m_Params.station == null)
        {
            throw new GameConfigException("Invalid CBuildingLevelUpDialogParams params (station is NULL)!");
        }
    }

    public override void OnStart()
    {
        base.OnStart();

        FindElement<Text>("TbLevel", true).text = "" + m_Params.station.Level;

        GameObject bonusPanelNormal = FindTransform("NormalBonus").gameObject;
        GameObject bonusPanelFactory = FindTransform("FactoryBonus").gameObject;

        // Exactly one of the two bonus panels is shown: the factory one for a
        // CEntityBuildingFactory station, the normal one otherwise.
        GameObject bonusPanelToUse = null;

        CEntityBuildingFactory factory = m_Params.station as CEntityBuildingFactory;
        if (factory != null)
        {
            bonusPanelToUse = bonusPanelFactory;
            GameObject productPanel = FindTransform("BG_Product").gameObject;
            m_ProductsScrollRect = productPanel.GetComponentInChildren<ScrollRect>();
            GameObject productTemplate = CUnityUtils.FindTransform(m_ProductsScrollRect.transform, "ScrollEntry").gameObject;
            // The template stays hidden and is cloned once per new product.
            productTemplate.SetActive(false);
            RectTransform content = CUnityUtils.FindTransform(m_ProductsScrollRect.transform, "Content") as RectTransform;
            float itemWidth = productTemplate.GetComponent<RectTransform>().sizeDelta.x;
            var originalLocalTemplatePosition = new Vector3(productTemplate.transform.localPosition.x, productTemplate.transform.localPosition.y, productTemplate.transform.localPosition.z);
            productTemplate.transform.localPosition = originalLocalTemplatePosition;

            // Products are listed only when preLevel is below the current level; otherwise the
            // strip stays empty.
            if (m_Params.preLevel < m_Params.station.Level)
            {
                List<int> formerProducts = factory.FetchProduceableProductForBuildingLevel(m_Params.preLevel);
                List<int> currentProducts = factory.FetchProduceableProductForBuildingLevel(m_Params.station.Level);

                // Keeps the products present at the new level but not at the old one; for example,
                // old {1, 2} and new {1, 2, 5} give {5}.
                List<int> diffedProducts = new List<int>();
                foreach (var currBuildingId in currentProducts)
                {
                    if (!formerProducts.Contains(currBuildingId))
                    {
                        diffedProducts.Add(currBuildingId);
                    }
                }

                int numArtifics = 0;
                foreach (var artificId in diffedProducts)
                {
                    CTexNameLocaInfo artificInfo = factory.GetProductInfo(artificId);
                    int requiredLvl = factory.GetProductPlayerLevelRequiredByInternalId(artificId);

                    GameObject artificGO = (GameObject)Instantiate(productTemplate);
                    artificGO.transform.SetParent(productTemplate.transform.parent);
                    artificGO.transform.localScale = productTemplate.transform.localScale;
                    artificGO.transform.localRotation = productTemplate.transform.localRotation;
                    // Each entry is placed one template width further right than the previous one;
                    // with a width of 100, the third entry sits 200 to the right of the template.
                    artificGO.transform.localPosition = originalLocalTemplatePosition + new Vector3(numArtifics * itemWidth, 0f, 0f);
                    artificGO.SetActive(true);
                    Image buildingIMG = CUnityUtils.FindScript<Image>(artificGO.gameObject, "img_product");
                    buildingIMG.sprite = CWishSpriteInfo.Instance.GetSpriteByName(artificInfo.iconName);

                    GameObject lockObj = CUnityUtils.FindTransform(artificGO.transform, "Locked_Lvl").gameObject;
                    // The lock overlay starts hidden and is shown, with the required level, only
                    // when that level is above the player's level.
                    lockObj.SetActive(false);
                    if (requiredLvl > CPlayerManager.Instance.Level)
                    {
                        lockObj.SetActive(true);
                        Text lockText = CUnityUtils.FindScript<Text>(artificGO.gameObject, "Txt");
                        lockText.text = requiredLvl.ToString();
                    }

                    numArtifics += 1;
                }

                if (numArtifics > 0)
                {
                    // Content width is item width times entry count, so 3 entries of width 100
                    // give 300 and the scroll area covers every entry.
                    float sizeUpContentBy = (itemWidth * numArtifics);
                    float moveContentsBy = ((sizeUpContentBy - content.rect.width) * 0.5f) + (productTemplate.GetComponent<RectTransform>().sizeDelta.x * 0.5f);
                    content.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, sizeUpContentBy);
                }
            }
        }
        else
        {
            bonusPanelToUse = bonusPanelNormal;
        }

        bonusPanelNormal.SetActive(bonusPanelNormal == bonusPanelToUse);
        bonusPanelFactory.SetActive(bonusPanelFactory == bonusPanelToUse);

        // The bonus text comes from the building for its current level; a station that is not a
        // CEntityBuilding gets an empty text.
        CEntityBuilding building = m_Params.station as CEntityBuilding;
        Text txtLVLBonus = CUnityUtils.FindScript<Text>(bonusPanelToUse, "txtLVLBonus");
        if(building != null)
            txtLVLBonus.text = building.GetBuildingBonusTextForLevel(building.Level);
        else
            txtLVLBonus.text = string.Empty;
    }
    #endregion

    #region gui input

    public override void OnUGuiButtonReleased(UnityEngine.UI.Selectable _Button, string _EventIdentifier)
    {
        base.OnUGuiButtonReleased(_Button, _EventIdentifier);
        HandleButtonInput(_Button, _EventIdentifier);
    }

    protected void HandleButtonInput(UnityEngine.UI.Selectable _Button, string _EventIdentifier)
    {
        // Any of these identifiers closes the dialog, including the screen darkener behind the
        // popup.
        if (_EventIdentifier == "BtnClose" || _EventIdentifier == "BtnOk" || _EventIdentifier == "BtnExit" || _EventIdentifier == "ScreenDarkener")
        {
            CLogicManager.Instance.RemoveLogic(this);
        }
    }



    public override void OnUpdate()
    {
        base.OnUpdate();
        // Runs every frame once a product strip exists: it asks the clipping mask to be reapplied
        // and sets scrollSensitivity to 0, which stops mouse wheel and trackpad scrolling.
        if (m_ProductsScrollRect != null)
        {
            var clipping = m_ProductsScrollRect.GetComponent<CUGuiClippingMask>();
            clipping.NeedsApply = true;
            m_ProductsScrollRect.scrollSensitivity = 0;
        }
    }

    #endregion
}



/// <summary>
/// The station that levelled up and the level it had before; OnParams requires the station.
/// </summary>
public class CBuildingLevelUpDialogParams : CLogicParams
{
    public CEntityStationary station = null;
    public int preLevel = -1;
}
