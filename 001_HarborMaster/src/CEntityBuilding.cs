using UnityEngine;

#if !PRODUCTION
using Debug = CDralaviaDebug;
#endif

[System.Reflection.Obfuscation(Exclude = true)]
public class CEntityBuilding : CEntityStationaryWithSlots
{
    private int m_NextStage = -1;
    public int NextStage
    {
        get { return m_NextStage; }
        set { m_NextStage = value; }
    }

    protected override int CalcLevelFromXP()
    {
        return CStaticDataManager.Instance.GetBuildingLevelTable().GetLevelByXP(XP);
    }

    protected override void OnInit()
    {
        base.OnInit();
    }

    public override void PostInit()
    {
        base.PostInit();
        CheckAutoUpgrade();
    }

    public override void OnClick()
    {
        base.OnClick();
        HandleBuildingClicked();
    }

    protected virtual void HandleBuildingClicked()
    {
        if (!CEntityManager.Instance.isForeignGameLoaded)
        {
            ShowBuildingRadialMenu();
        }
    }

    public void ShowBuildingRadialMenu()
    {
        CBuildingHUDMain hud = CLogicManager.Instance.GetLogic<CBuildingHUDMain>();
        if (hud != null)
        {
            bool destroyResult = hud.Destroy();
            if (!destroyResult)
            {
                Debug.LogWarning("Ignoring request to show radial menu, because removing the old one failed!");
                return;
            }
        }

        if (VisualStationary != null)
        {
            CCamera2DSmooth.Instance.MovePositionTo(VisualStationary.GetClaimPosition2D());
        }

        if (this is CEntityPersonalBuilding && CQuestTriggers.Instance.CheckTriggered("ShowGUI\\DisablePersonalBuilding"))
        {
            CDialogHelper.ShowInfoDialog(11015, 40501, null);
            return;
        }

        CBuildingHUDMainParam param = new CBuildingHUDMainParam(this);
        OnBuildingRadialMenu(param);

        if (IsInConstructionOrUpgrading())
            param.FilterOutNonValidConstructionButtons();

        if (param.HasButtonSet())
            CLogicManager.Instance.AddLogic<CBuildingHUDMain>(param);
    }

    public void ShowBuildingPartShop(int _iRequiredQuickLinkBuildingLevel)
    {
        CCombinedGuiParams combGuiParam = new CCombinedGuiParams();
        combGuiParam.InitOpenBuildingUpgradeShop(this, _iRequiredQuickLinkBuildingLevel);
        CCombinedGui.OpenCombinedGui(combGuiParam);
        CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.SHOW_BUILDINGPART_SHOP);
        if (VisualStationary != null)
        {
            CCamera2DSmooth.Instance.MovePositionTo(VisualStationary.GetClaimPosition2D());
        }
    }

    protected virtual void OnBuildingRadialMenu(CBuildingHUDMainParam _params)
    {
        if (!(this is CEntityDecoration))
        {
            _params.AddButton(EBuildingRadialButton.INFO);

            if (!(this is CEntityMissionBuilding))
                _params.AddButton(EBuildingRadialButton.SHOP);
        }

        if (!(this is CEntityUnmoveable) || CEntityManager.Instance.LevelDesignModeEnabled)
            _params.AddButton(EBuildingRadialButton.MOVE);
    }

    public void ShowBuildingInfoMenu()
    {
        CQuickLinkHandler.Instance.ClearTarget();
        CBuildingInfoMenuParams param = new CBuildingInfoMenuParams(this);
        CLogicManager.Instance.AddLogic<CBuildingInfoMenu>(param);
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        if (m_NextStage != -1 && m_CurrentStage != m_NextStage)
        {
            Debug.Log(uid + ": New stage ready: " + m_NextStage);

            m_CurrentStage = m_NextStage;
            m_NextStage = -1;

            CEntityDescriptionStationary stationaryDescr = m_DescriptionContainer.StationaryDescription;

            if (m_CurrentStage < stationaryDescr.m_Stages.Length)
            {
                CVisualStationary oldVisual = (CVisualStationary)m_Visual;

                CVisualStationary newVisual = CEntityFactory.Instance.CreateBuildingVisual(stationaryDescr.m_Stages[m_CurrentStage].m_PrefabName);

                newVisual.EntityGridObject = this;

                m_Visual = newVisual;

                if (oldVisual != null)
                {
                    newVisual.transform.SetParent(oldVisual.transform.parent, false);
                    newVisual.transform.localPosition = oldVisual.transform.localPosition;
                    newVisual.transform.localRotation = oldVisual.transform.localRotation;
                    newVisual.transform.localScale = oldVisual.transform.localScale;
                    newVisual.GridPosition = oldVisual.GridPosition;
                    newVisual.Flipped = oldVisual.Flipped;
                    if (CSelectionManager.Instance.SelectedScope.transform.parent == oldVisual.transform)
                    {
                        CSelectionManager.Instance.SelectedScope.transform.SetParent(newVisual.transform, false);
                    }
                    GameObject.Destroy(oldVisual.gameObject);
                }
                else
                {
                    newVisual.transform.SetParent(EntityRootObject.transform, false);
                }

                OnVisualsChanged();
                OnNewStage(m_CurrentStage);
                CheckAutoUpgrade();
            }
        }
    }

    public override void FromDescription(CEntityDescriptionContainer _Description)
    {
        base.FromDescription(_Description);

        CRBuildingUpdgrader upgrader = (CRBuildingUpdgrader)CEntityFactory.Instance.CreateFactoryItem(CEntityFactory.GetTypeId(typeof(CRBuildingUpdgrader)));
        AddProducer(upgrader);
    }

    public virtual void OnUpgradeReady(CRBuildingUpdgrader _Upgrader)
    {
        m_NextStage = _Upgrader.TargetStage;
    }

    public bool TryBeginUpgrade()
    {
        int iTargetStage = m_CurrentStage + 1;
        if (!m_DescriptionContainer.StationaryDescription.IsUpgradable(iTargetStage))
        {
            Debug.LogWarning("Not upgradable");
            return false;
        }

        CanConstructResultInfo result = m_DescriptionContainer.StationaryDescription.BuyStage(iTargetStage);
        if (result.result != CanConstructResultInfo.CANT_CONSTRUCT_RESULT.SUCCESS)
        {
            CDialogHelper.ShowCannotConstructDialog(result, OnLackResourceDialogResultUpgrade);
            return false;
        }
        else
            BeginUpgrade();

        return true;
    }

    private void OnLackResourceDialogResultUpgrade(CDialogResult result)
    {
        if (result.m_bOk)
        {
            CCostDialogResult resourceDialogResult = result as CCostDialogResult;
            if (resourceDialogResult == null)
            {
                CCostDialog.TryCloseCostDialog();
                return;
            }

            if (resourceDialogResult.res == CCostDialogResult.eRESULT.BUY_WITH_RC)
            {
                int iTargetStage = m_CurrentStage + 1;
                SetPremiumBuyOption(resourceDialogResult.iNewCostRC, iTargetStage);
                CanConstructResultInfo result2 = m_DescriptionContainer.StationaryDescription.BuyStage(iTargetStage);
                if (result2.result != CanConstructResultInfo.CANT_CONSTRUCT_RESULT.SUCCESS)
                {
                    CCostDialog.TryCloseCostDialog();
                    HarborMaster.CExternalInterfaceManager.Instance.OpenPayment();
                }
                else
                {
                    BeginUpgrade();
                    CCostDialog.TryCloseCostDialog();
                }

                ResetPremiumBuyOption(iTargetStage);
            }
        }
        else
        {
            CCostDialog.TryCloseCostDialog();
        }
    }

    public void BeginUpgrade()
    {
        // Take the building's upgrader, set target stage and start it
        CRBuildingUpdgrader upgrader = GetProducer<CRBuildingUpdgrader>();
        int iTargetStage = m_CurrentStage + 1;
        upgrader.TargetStage = iTargetStage;
        STimeSpan stageTime = m_DescriptionContainer.StationaryDescription.GetStageTime(iTargetStage);
        if (CDralaviaAppInfo.IsInEditor() && CEntityManager.Instance.LevelDesignModeEnabled && stageTime.SecondsTotal > 2)
        {
            stageTime.SecondsTotal = 2;
        }

        upgrader.Start(stageTime);
    }

    public STimeSpan GetBuildTime(int _Stage)
    {
        return m_DescriptionContainer.StationaryDescription.GetStageTime(_Stage);
    }

    private void CheckAutoUpgrade()
    {
        if (m_DescriptionContainer != null)
        {
            bool bAutoUpgrade = false;

            if (m_CurrentStage + 1 < m_DescriptionContainer.StationaryDescription.m_Stages.Length)
            {
                bAutoUpgrade = m_DescriptionContainer.StationaryDescription.m_Stages[m_CurrentStage].m_AutoUpgrade;
            }

            if (bAutoUpgrade)
            {
                // Take the building's upgrader, set target stage and start it
                CRBuildingUpdgrader upgrader = GetProducer<CRBuildingUpdgrader>();
                if (upgrader.IsReadyForProduction)
                {
                    BeginUpgrade();
                }
            }
        }
    }

    public bool IsDuringConstruction()
    {
        CRBuildingUpdgrader upgrader = GetProducerOrNull<CRBuildingUpdgrader>();
        if (upgrader != null)
            return upgrader.IsRunning ? upgrader.TargetStage == 1 : upgrader.IsClaimable();
        return false;
    }

    public override bool IsUpgrading()
    {
        CRBuildingUpdgrader upgrader = GetProducerOrNull<CRBuildingUpdgrader>();
        if (upgrader != null)
            return (upgrader.IsRunning) || upgrader.IsClaimable(); // stage 1 construction included

        return false;
    }

    public bool IsInConstructionOrUpgrading()
    {
        return IsDuringConstruction() || IsUpgrading();
    }

    public STimeSpan GetUpgradingTimeRemain()
    {
        CRBuildingUpdgrader upgrader = GetProducerOrNull<CRBuildingUpdgrader>();
        if (upgrader != null && upgrader.IsRunning)
            return upgrader.GetTimeRemain();

        return STimeSpan.Zero;
    }

    public int GetSkipUpgradingCostsRC()
    {
        STimeSpan upgradingTimeRemain = GetUpgradingTimeRemain();
        if (upgradingTimeRemain.SecondsTotal > 0)
        {
            float fMinutesRemain = upgradingTimeRemain.SecondsTotal / 60f; // Mathf::CeilToInt(Seconds / 60) = 1min normalization for minimum price

            return Mathf.CeilToInt(fMinutesRemain);
        }
        else
        {
            STimeSpan upgradeTime = m_DescriptionContainer.StationaryDescription.GetStageTime(this.CurrentStage + 1);

            float fBuildingUpgradeMinutes = upgradeTime.SecondsTotal / 60f; // Mathf::CeilToInt(Seconds / 60) = 1min normalization for minimum price

            return Mathf.CeilToInt(fBuildingUpgradeMinutes);
        }
    }

    public void SkipUpgrade()
    {
        CRBuildingUpdgrader upgrader = GetProducerOrNull<CRBuildingUpdgrader>();
        if (upgrader != null && upgrader.IsRunning)
        {
            int rcCost = GetSkipUpgradingCostsRC();

            CPlayerManager.Instance.RC -= rcCost;

            upgrader.SetDone();
        }
    }

    public bool TrySkipUpgrade()
    {
        int iTargetStage = m_CurrentStage + 1;
        if (!m_DescriptionContainer.StationaryDescription.IsUpgradable(iTargetStage))
        {
            Debug.LogWarning("Not upgradable");
            return false;
        }

        SetPremiumBuyOption(GetSkipUpgradingCostsRC(), iTargetStage);
        CanConstructResultInfo result = m_DescriptionContainer.StationaryDescription.CanConstructStage(iTargetStage);

        if (result.result != CanConstructResultInfo.CANT_CONSTRUCT_RESULT.SUCCESS)
        {
            CDialogHelper.ShowCannotConstructDialog(result);
            ResetPremiumBuyOption(iTargetStage);
            return false;
        }

        BeginUpgrade();
        SkipUpgrade();
        ResetPremiumBuyOption(iTargetStage);
        return true;
    }

    protected override void OnNewStage(int _CurrentStage)
    {
        base.OnNewStage(_CurrentStage);
        CEntityManager.Instance.OnNewStage(this);
    }

    public static bool CheckUpgradeOption(CEntityStationary _entity)
    {
        if (_entity == null)
            return false;

        CEntityBuilding building = _entity as CEntityBuilding;
        return CheckUpgradeOption(building);
    }

    public static bool CheckUpgradeOption(CEntityBuilding _building)
    {
        if (_building == null)
            return false;
        CanConstructResultInfo result = _building.DescriptionContainer.StationaryDescription.CanConstructStage(_building.CurrentStage + 1);
        if (result.result == CanConstructResultInfo.CANT_CONSTRUCT_RESULT.SUCCESS)
            return true;
        return false;
    }

    public virtual string GetBuildingBonusTextForLevel(int _Level)
    {
        return string.Empty;
    }

	protected string GetPercentageStringFromFactor(float _fFactor)
	{
		// For alle Gebäude, die ihre Zeiten STEIGERN!
		if (_fFactor >= 1)
		{
			int iArg = Mathf.Abs(Mathf.RoundToInt( (1f - _fFactor) * 100 ));
			return iArg.ToString();
		}

		return Mathf.RoundToInt( (1f - _fFactor) * 100 ).ToString();
	}
}
