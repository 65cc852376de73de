/*
 * Shows one exhibition's title, description, category icon, three requirement widgets and its fee,
 * reward and optional reward lists. OnInitGuiElements caches the elements and hides the
 * requirement template. ChangeDisplayedExhibition then rebuilds the view for each exhibition it is
 * given, creating fresh requirement components through CreateRequirementElement and replacing any
 * earlier ones. Passing null hides the whole view.
 */
using UnityEngine;
using UnityEngine.UI;
using CCMonoBehaviour;
using HorseFarm.Exhibitions;

public class CExhibitionDetailsComponent : CGuiLogicComponent
{
    private CExhibition m_Exhibition;

    private Text m_questTitleTextBox;

    private Text m_questDescriptionTextBox;

    private Image m_categoryIcon;

    private RectTransform m_reqTemplate;

    private CGuiResourceList m_feeList;

    private CGuiResourceList m_rewardList;

    private CGuiResourceList m_optionalRewardList;

    /// <summary>
    /// One requirement widget per slot; the three slots match the indices cast to
    /// CExhibition.ERequirements in ChangeDisplayedExhibition.
    /// </summary>
    private CGuiExhibitionRequirement[] m_guiRequirements = new CGuiExhibitionRequirement[3];

    /// <summary>
    /// Parents for the widgets, found as ReqRoot_0 to ReqRoot_2.
    /// </summary>
    private RectTransform[] m_guiRequirementRoots = new RectTransform[3];

    protected override void OnInitGuiElements()
    {
        base.OnInitGuiElements();

        m_questTitleTextBox = this.FindElement<Text>("tb_QuestNAME", true);
        m_questDescriptionTextBox = this.FindElement<Text>("tb_Description", true);
        m_categoryIcon = this.FindElement<Image>("CategoryIcon", true);

        m_feeList = this.FindElement<CGuiResourceList>("OverallCostList", true);
        m_rewardList = this.FindElement<CGuiResourceList>("RewardResList", true);
        m_optionalRewardList = this.FindElement<CGuiResourceList>("OptRewardResList", true);

        m_reqTemplate = this.FindTransform("ReqCloneElement", true);
        
        m_reqTemplate.gameObject.SetActive(false);

        for (int index = 0; index < 3; ++index)
        {
            m_guiRequirementRoots[index] = this.FindTransform("ReqRoot_" + index, true);
        }

        Button btn = this.FindElement<Button>("btn_Finish", true);
        // The finish button is enabled only when the menu's loading point has a free exhibition
        // slot. This is checked once at init, not again for each displayed exhibition.
        btn.interactable = ((CExhibitionMenu)GuiLogic).m_Params.loadingPoint.HasFreeSlot(CRTypes.ESlotType.EXHIBITION);
    }

    public CExhibition DisplayedExhibition
    {
        get
        {
            return m_Exhibition;
        }
    }

    public void ChangeDisplayedExhibition(CExhibition _exhib)
    {
        // The field is updated before the null check, so DisplayedExhibition returns null once the
        // view is hidden.
        m_Exhibition = _exhib;

        if (_exhib == null)
        {
            RootElement.gameObject.SetActive(false);
            return;
        }

        // Viewing an exhibition clears its new flag.
        m_Exhibition.IsNew = false;

        RootElement.gameObject.SetActive(true);

        m_questTitleTextBox.text = _exhib.GetTitle();
        m_questDescriptionTextBox.text = _exhib.GetDescription();

        m_categoryIcon.sprite = CExhibitionCategorySpriteInfo.GetInstance().GetCategoryIconSprite(_exhib.Category);

        for (int index = 0; index < 3; ++index)
        {
            // An old widget is detached, hidden, removed from the GUI logic and destroyed before
            // its replacement is made, so each slot holds one registered widget.
            CGuiExhibitionRequirement guiReq = m_guiRequirements[index];
            if (guiReq != null)
            {
                guiReq.RootElement.SetParent(null, false);
                guiReq.RootElement.gameObject.SetActive(false);
                GuiLogic.RemoveGuiComponent(guiReq);
                GameObject.Destroy(guiReq.RootElement.gameObject);
            }

            guiReq = CreateRequirementElement(_exhib.GetRequirement((CExhibition.ERequirements)index));
            guiReq.RootElement.SetParent(m_guiRequirementRoots[index], false);
            // The local transform is reset because CreateRequirementElement spawns the clone at an
            // offset world position.
            guiReq.RootElement.localPosition = new Vector3(0f, 0f, 0f);
            guiReq.RootElement.localScale = new Vector3(1f, 1f, 1f);
            guiReq.RootElement.localEulerAngles = new Vector3(0f, 0f, 0f);
            guiReq.RootElement.gameObject.SetActive(true);
            GuiLogic.AddGuiComponent(guiReq);

            m_guiRequirements[index] = guiReq;
            // Percent and checkmark stay hidden in this view.
            m_guiRequirements[index].SetPercentVisible(false);
            m_guiRequirements[index].SetCheckmarkVisible(false);
        }

        // Exhibition Fee

        m_feeList.ClearResourceList();
        // Each resource table may be null; a null table leaves its list empty after clearing.
        if (_exhib.Fee != null)
        {
            for (int i = 0; i < _exhib.Fee.GetNumRows(); i++)
            {
                m_feeList.AddResourceIcon(_exhib.Fee.GetRow(i));
            }
        }

        // Reward

        m_rewardList.ClearResourceList();
        if (_exhib.Reward != null)
        {
            for (int i = 0; i < _exhib.Reward.GetNumRows(); i++)
            {
                m_rewardList.AddResourceIcon(_exhib.Reward.GetRow(i));
            }
        }

        // Optional Reward

        m_optionalRewardList.ClearResourceList();
        if (_exhib.OptionalReward != null)
        {
            for (int i = 0; i < _exhib.OptionalReward.GetNumRows(); i++)
            {
                m_optionalRewardList.AddResourceIcon(_exhib.OptionalReward.GetRow(i));
            }
        }
    }

    // Instantiates the requirement template and wraps it in a GUI requirement component.
    public CGuiExhibitionRequirement CreateRequirementElement(CExhibitionRequirement _req)
    {
        // The clone is spawned at world x = -3000 until the caller reparents it and resets its
        // local transform.
        GameObject newObj = (GameObject)GameObject.Instantiate(m_reqTemplate.gameObject, new Vector3(-3000, 0, 0), new Quaternion());

        CDralaviaDebug.Assert(newObj != null, "GuiExhibitionRequirement template could not be instantiated.");

        RectTransform rootElement = newObj.GetComponent<RectTransform>();
        CDralaviaDebug.Assert(rootElement != null, "GuiExhibitionRequirement Template missing a RectTransform component.");

        // The component gets this object as its parent and is initialized against the clone's
        // RectTransform; the caller registers it with GuiLogic.
        CGuiExhibitionRequirement guiRequirement = new CGuiExhibitionRequirement(_req);
        guiRequirement.Parent = this;

        guiRequirement.Init(GuiLogic, rootElement);

        return guiRequirement;
    }
}
