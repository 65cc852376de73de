/*
 * Context popup for a selected stationary entity. On fade-in it shows the entity's name, shows a
 * stage for buildings, and decides which action buttons are visible. The fade value scales the
 * popup and slides the button row out from the popup centre. Visible buttons are then centred in a
 * horizontal row 96 units apart. A static instance lets UpdateMenu refresh the name from elsewhere
 * until CleanUp clears it.
 */
using UnityEngine;
using HarborMaster;
using UnityEngine.UI;
using Dralavia;

public class CRContextPopup : CRPopupObjectBase
{
    //Building specific buttons
    private CGuiTextBox m_UpgradePriceRC;
    private CGuiTextBox m_UpgradePriceVC;
    private CGuiTextBox m_RepairPriceRC;
    private CGuiTextBox m_RepairPriceVC;

    private CGuiImage m_ImgUpgradePriceRC;
    private CGuiImage m_ImgUpgradePriceVC;
    private CGuiImage m_ImgRepairPriceRC;
    private CGuiImage m_ImgRepairPriceVC;

    private CGuiButton m_BtnUpgrade;
    private CGuiButton m_BtnBoost;
    private CGuiButton m_BtnFlip;
    private CGuiButton m_BtnInfo;
    private CGuiButton m_BtnPlace;
    private CGuiButton m_BtnRemove;

    private CGuiElement m_ElemBtnsRoot;
    private CGuiElement m_ElemTextRoot;
    private CGuiTextBox m_TBName;
    private CGuiTextBox m_TBLevel;

    /// <summary>
    /// This holds the world position of the button root, captured at construction, and is the end
    /// point of the slide-out animation.
    /// </summary>
    private Vector3 m_PosElemBtnsRoot;
    private float m_fColorAnimState;

    private static readonly Vector3 s_RepairPosOffset = new Vector3(20, -30, 0);
    private static readonly Vector3 s_UpgradePosOffset = new Vector3(20, -30, 0);
    private static readonly Vector3 s_RefSize = new Vector3(84, 76, 0);

    public CRContextPopup(CGuiElement _PopupRoot) : base(_PopupRoot)
    {
        m_ElemBtnsRoot = CUnityUtils.FindScript<CGuiElement>(m_PopupRoot.gameObject, "ElemBtnsRoot");
        m_PosElemBtnsRoot = m_ElemBtnsRoot.transform.position;
        m_ElemTextRoot = CUnityUtils.FindScript<CGuiElement>(m_PopupRoot.gameObject, "ElemTextRoot");

        m_BtnBoost = CUnityUtils.FindScript<CGuiButton>(m_PopupRoot.gameObject, "GuiButton_Boost");
        m_BtnFlip = CUnityUtils.FindScript<CGuiButton>(m_PopupRoot.gameObject, "GuiButton_Flip");
        m_BtnUpgrade = CUnityUtils.FindScript<CGuiButton>(m_PopupRoot.gameObject, "GuiButton_Upgrade");
        m_BtnInfo = CUnityUtils.FindScript<CGuiButton>(m_PopupRoot.gameObject, "GuiButton_Info");
        m_BtnPlace = CUnityUtils.FindScript<CGuiButton>(m_PopupRoot.gameObject, "GuiButton_Place");
        m_BtnRemove = CUnityUtils.FindScript<CGuiButton>(m_PopupRoot.gameObject, "GuiButton_Remove");

        m_TBName = CUnityUtils.FindScript<CGuiTextBox>(m_PopupRoot.gameObject, "GuiTextBox_SelectedName");
        m_TBLevel = CUnityUtils.FindScript<CGuiTextBox>(m_PopupRoot.gameObject, "GuiTextBox_SelectedLevel");

        // The most recently constructed popup becomes the target of the static UpdateMenu.
        m_Instance = this;
    }

    public CEntityStationary GetTargetObject()
    {
        return m_TargetObject as CEntityStationary;
    }

    public override void SetTargetObject(object _Object)
    {
        base.SetTargetObject(_Object);
    }

    protected override void OnUpdateAnim(float _fFadeValue)
    {
        base.OnUpdateAnim(_fFadeValue);
        if (m_PopupRoot != null)
        {
            // The fade value scales x and y: 0 collapses the popup and 1 shows it at full size.
            m_PopupRoot.transform.localScale = new Vector3(_fFadeValue, _fFadeValue, 1);
        }

        if (m_ElemBtnsRoot != null)
        {
            // The buttons move from the popup centre toward their stored position. At fade 0.5
            // they sit halfway between the two.
            var buttonPos = Vector3.Lerp(m_PopupRoot.transform.position, m_PosElemBtnsRoot, _fFadeValue);
            m_ElemBtnsRoot.transform.position = buttonPos;
        }
    }

    protected override void OnFadeInStart()
    {
        SetupButtons();
        UpdateEntityName();
        UpdateButtonStates();
    }

    protected override void OnFadeInEnd()
    {
        base.OnFadeInEnd();
    }

    protected override void OnFadeOutDone()
    {
        base.OnFadeOutDone();
    }

    private void UpdateEntityName()
    {
        CEntityStationary entity = GetTargetObject();
        if (entity != null)
        {
            // The level box appears only for buildings, where it shows CurrentStage, and is hidden
            // for other stationary entities.
            m_TBName.LocaId = entity.DescriptionContainer.StationaryDescription.m_LocaId;
            
            if (entity is CEntityBuilding)
            {
                m_TBLevel.Text = (entity as CEntityBuilding).CurrentStage.ToString();
                m_TBLevel.RenderActive = true;
            }
            else
            {
                m_TBLevel.RenderActive = false;
            }
        }
    }

    private static CRContextPopup m_Instance;

    /// <summary>
    /// This does nothing when no popup exists. It does not call UpdateButtonStates.
    /// </summary>
    public static void UpdateMenu()
    {
        if (m_Instance != null)
        {
            m_Instance.SetupButtons();
            m_Instance.UpdateEntityName();
        }
    }

    public void SetupButtons()
    {
    }

    public override void CleanUp()
    {
        base.CleanUp();
        // Clearing the static reference stops UpdateMenu from reaching a popup that has been
        // cleaned up.
        m_Instance = null;
    }

    private void AlignButtons()
    {
        // The order of this array sets the left-to-right order of the buttons.
        CGuiButton[] btns = new CGuiButton[] {m_BtnInfo, m_BtnBoost, m_BtnUpgrade,  m_BtnFlip, m_BtnRemove, m_BtnPlace};

        System.Collections.Generic.List<CGuiButton> activeButtonsList = new System.Collections.Generic.List<CGuiButton>(8);
        for (int i = 0; i < btns.Length; ++i)
        {
            // A button takes a slot only if it renders, and either it is heading to DISABLED while
            // not currently DEACTIVATED, or its next state is neither DISABLED nor DEACTIVATED.
            if (btns[i].OwnRenderActive)
            {
                if ( (btns[i].NextState == CStateObjects.EState.STATE_DISABLED && btns[i].State != CStateObjects.EState.STATE_DEACTIVATED)  || 
                    (btns[i].NextState != CStateObjects.EState.STATE_DISABLED && btns[i].NextState != CStateObjects.EState.STATE_DEACTIVATED))
                {
                    activeButtonsList.Add(btns[i]);
                }
            }
        }

        // The row is centred at a spacing of 96. With 3 buttons the start is -96, giving -96, 0
        // and 96. With 4 the start is 48 - 192 = -144, giving -144, -48, 48 and 144. z is set to
        // 10.
        Vector3 maximumOffset = new Vector3(((activeButtonsList.Count % 2 != 0) ? 0 : 48.0f) + ((activeButtonsList.Count / 2) * (-96.0f)), 0, 10);
        for (int idx = 0; idx < activeButtonsList.Count; ++idx)
        {
            Vector3 localButtonOffset = new Vector3(96.0f * idx, 0, 0);

            activeButtonsList[idx].transform.localPosition = maximumOffset + localButtonOffset;
        }


        
    }

    /// <summary>
    /// Visibility and interactivity are always switched together.
    /// </summary>
    private void EnableButton(CGuiButton _Button, bool _Enable)
    {
        _Button.RenderActive = _Enable;
        _Button.Enabled = _Enable;
    }

    public void UpdateButtonStates()
    {
        CEntityStationary entity = GetTargetObject();
        if (entity != null)
        {
            // Remove is always shown when an entity is targeted.
            EnableButton(m_BtnRemove, true);

            // During an upgrade, Boost replaces Upgrade. When the next stage is not upgradable or
            // the entity is off the grid, both are hidden. Otherwise only Upgrade shows.
            if (entity.IsUpgrading())
            {
                EnableButton(m_BtnUpgrade, false);
                EnableButton(m_BtnBoost, true);
            }
            else if (!entity.DescriptionContainer.StationaryDescription.IsUpgradable(entity.CurrentStage + 1) || !entity.IsPlacedOnGrid)
            {
                EnableButton(m_BtnUpgrade, false);
                EnableButton(m_BtnBoost, false);
            }
            else
            {
                EnableButton(m_BtnUpgrade, true);
                EnableButton(m_BtnBoost, false);
            }
            EnableButton(m_BtnPlace, !entity.IsPlacedOnGrid);
        }
        else
        {
            // With no entity, only Upgrade and Boost are hidden, and the other buttons keep their
            // previous state.
            EnableButton(m_BtnUpgrade, false);
            EnableButton(m_BtnBoost, false);
        }

        // Alignment runs last so the layout uses the button states just set.
        AlignButtons();
    }
}
