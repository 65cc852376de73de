/*
 * Drives the move-mode HUD for a selected stationary entity. Each frame, while edit mode is on, it
 * shows a menu bar pinned to the entity's visual and sets the place button from placeability.
 * Button releases route to the remove, cancel, place and flip handlers. Removal passes guard
 * dialogs and, when destruction is allowed, opens a sell confirmation whose callback pays stage-1
 * rewards, spawns claim icons and removes the entity. OnStart must run before OnUpdate or any
 * button event, because it resolves the menu bar, syncer and place button those rely on.
 */
using HarborMaster.KPI;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CBuildingHUDMove : CBuildingHUDBase
{
    RectTransform m_menuBar = null;
    CIsoPositionSyncer m_posSyncer = null;
    Button m_btnPlace = null;
    /// <summary>
    /// Mirrors the state last pushed to the place button, so the OK handler can ignore presses
    /// while the button shows as disabled.
    /// </summary>
    bool m_bPlaceButtonEnabled = false;

    /// <summary>
    /// Selection as last seen by OnUpdate; the remove handler acts on it and the cancel handler
    /// checks the live selection against it.
    /// </summary>
    CEntityStationary m_CurEditingStationary = null;

    public CBuildingHUDMove()
    {
        Scene = "BuildingHUDMove";
        IsPopup = false;
    }

    // Use this for initialization
    public override void OnStart()
    {
        base.OnStart();

        m_menuBar = FindTransform("MenuBar");
        // The syncer keeps the menu bar placed over whichever visual OnUpdate assigns it as a
        // target.
        m_posSyncer = m_menuBar.GetComponent<CIsoPositionSyncer>();

        m_btnPlace = FindElement<Button>("ButtonOK");

        // The button starts disabled until OnUpdate finds the selection placeable.
        SetPlaceButtonEnabled(false);
    }

    void SetPlaceButtonEnabled(bool _enabled)
    {
        m_bPlaceButtonEnabled = _enabled;

        // Enabled maps to state PARAM_1 and disabled to PARAM_0 of the button's state object.
        m_btnPlace.NextState(_enabled ? CStateObjects.EState.PARAM_1 : CStateObjects.EState.PARAM_0);
    }

    // Update is called once per frame
    public override void OnUpdate()
    {
        base.OnUpdate();

        CEntityManager manager = CEntityManager.Instance;
        CEntityStationary curEditingObj = CSelectionManager.Instance.SelectedStationary;

        // Both inner branches assign curEditingObj, so the cache simply follows the live
        // selection, including back to null.
        if (m_CurEditingStationary != curEditingObj)
        {
            if (curEditingObj == null)
            {
                m_CurEditingStationary = null;
            }
            else
            {
                m_CurEditingStationary = curEditingObj;
            }
        }

        // The spawned entity is excluded, so an entity that is being spawned never gets the move
        // menu.
        if (manager.EditModeEnabled && curEditingObj != null && curEditingObj != manager.SpawnedEntity)
        {
            m_posSyncer.SyncToVisual = curEditingObj.Visual;
            m_posSyncer.SyncEnabled = true;
            m_menuBar.gameObject.SetActive(true);

            CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.SHOW_MOVEMENU);

            // The place button is re-evaluated only when UpdateStationary returns true for this
            // visual; otherwise it keeps its previous state.
            if (UpdateStationary(curEditingObj.VisualStationary))
            {
                bool isEntityPlaceable = CSelectionManager.Instance.IsSelectedEntityPlaceable();

                SetPlaceButtonEnabled(isEntityPlaceable);
            }
        }
        else
        {
            // Passing null and detaching the syncer stops the hidden bar from tracking a stale
            // visual.
            UpdateStationary(null);
            m_menuBar.gameObject.SetActive(false);

            m_posSyncer.SyncToVisual = null;
            m_posSyncer.SyncEnabled = false;
        }
    }

    public override void OnUGuiButtonReleased(Selectable _Button, String _EventIdentifier)
    {
        base.OnUGuiButtonReleased(_Button, _EventIdentifier);
        if (_EventIdentifier == "ButtonRemove")
        {
            // A stationary that is not a building yields null here, which fails the main-building
            // test and falls through to the sell path.
            CEntityBuilding bld = m_CurEditingStationary as CEntityBuilding;

            if (bld is CEntityMainBuilding)
            {
                CDialogParams dialogParams = new CDialogParams("cannotRemoveOffice", 10000, 10112);
                CLogicManager.Instance.AddLogic<CDialog>(dialogParams); 
            }
            else
            {
                CEntityManager manager = CEntityManager.Instance;
                CEntityStationary curEditingObj = m_CurEditingStationary;
                if (curEditingObj != null && curEditingObj != manager.SpawnedEntity)
                {
                    //does it has any resources left
                    bool hasResources = curEditingObj.IsStationaryEmpty() == false;

                    // A stationary that still holds resources cannot be sold; the player gets a
                    // dialog instead.
                    if (hasResources)
                    {
                        CDialogParams dialogParams = new CDialogParams("cannotSellNotEmpty", 10000, 10113);
                        CLogicManager.Instance.AddLogic<CDialog>(dialogParams);
                    }
                    else
                    {
                        if (curEditingObj.IsPremium)
                        {
                            CDialogParams dialogParams = new CDialogParams("cannotSellBuilding", 10000, 10116);
                            CLogicManager.Instance.AddLogic<CDialog>(dialogParams);
                        }
                        else
                        {
                            // The destruction check reads stage 1 from the live selection, not the
                            // cache. Ok opens the sell dialog with the original resources, NotSet
                            // shows the refusal dialog, and any other result does nothing.
                            CanDestructResultInfo canDestructResultInfo = CSelectionManager.Instance.SelectedStationary.DescriptionContainer.StationaryDescription.CanDestructStage(1);
                            if (canDestructResultInfo.result == CanDestructResult.Ok)
                            {
                                CDialogHelper.ShowSellDialog(canDestructResultInfo.origResources, this.OnSellRequestDialogResult);
                            }
                            else if (canDestructResultInfo.result == CanDestructResult.NotSet)
                            {
                                CDialogParams dialogParams = new CDialogParams("cannotSellBuilding", 10000, 10116);
                                CLogicManager.Instance.AddLogic<CDialog>(dialogParams);
                            }
                        }
                    }
                }
            }
        }
        if (_EventIdentifier == "ButtonCancel")
        {
            // this restores previous position
            if (CSelectionManager.Instance.SelectedStationary == null || CSelectionManager.Instance.SelectedStationary != m_CurEditingStationary)
            {
                // Cancel needs the live selection to still be the cached one; a null or different
                // selection throws instead of deselecting.
                throw new GameConfigException("HudMove SelectedStationary - Selection Mismatch ...");
            }

            CSelectionManager.Instance.Deselect();

            CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.DEFAULT);
        }
        else if (_EventIdentifier == "ButtonOK")
        {
            // Presses are ignored while the button is disabled, and placeability is checked again
            // below because it may have changed since the last frame.
            if (!m_bPlaceButtonEnabled)
            {
                return;
            }

            if (CSelectionManager.Instance.IsSelectedEntityPlaceable())
            {
                CEntityManager manager = CEntityManager.Instance;

                CEntityStationaryWithSlots chairable = CSelectionManager.Instance.SelectedStationary as CEntityStationaryWithSlots;

                if (CSelectionManager.Instance.SelectedStationary != null)
                {
                    // If the selection is being dragged, ending the drag finishes the move.
                    // Otherwise the entity is placed on the grid only if it moved, and a true
                    // result aborts the tasks tied to it.
                    if (CSelectionManager.Instance.LastDragEntity == CSelectionManager.Instance.SelectedStationary)
                        CSelectionManager.Instance.EndDrag();
                    else if (CSelectionManager.Instance.SelectedStationary.HasMovedPosChanged())
                    {
                        bool aborted = CEntityManager.Instance.TryPlaceEntityOnGrid(CSelectionManager.Instance.SelectedStationary, false);

                        if (aborted)
                            CEntityPersonal.AbortTaskForEntity(CSelectionManager.Instance.SelectedStationary);
                    }
                }
                else
                    CSelectionManager.Instance.EndDrag();

                // Once the placement is handled, the selection is cleared and the GUI returns to
                // default mode.
                CSelectionManager.Instance.Deselect();

                CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.DEFAULT);
            }
            else
            {
                // An unplaceable selection only plays an error sound and keeps the menu open.
                CAudioManager.Instance.Play("sfx_hud_error");
            }
        }
        else if (_EventIdentifier == "ButtonFlip")
        {
            CSelectionManager.Instance.FlipSelectedEntity();
        }
    }

    /// <summary>
    /// Runs only after an OK in the sell dialog and needs a live selection with a stage-1
    /// description. It grants the destruction resources, then adds each reward to the player with a
    /// claim icon. After that it processes the sale, records the KPI, removes the entity and resets
    /// the GUI.
    /// </summary>
    private void OnSellRequestDialogResult(CDialogResult _result)
    {
        if (_result.m_bOk)
        {
            CEntityStationary station = CSelectionManager.Instance.SelectedStationary;
            if (station != null)
            {
                CEntityStageDescription stageDesc = station.DescriptionContainer.StationaryDescription.GetStageDescription(1);
                if (stageDesc != null)
                {
                    // add sell resource stuff
                    stageDesc.m_DestructionDesc.GainResources(new CResourceKPI(EKPIReason.REASON_SELL_BUILDING, station.uid, station.EntityId));
                    CResourceTable destructionRewards = stageDesc.m_DestructionDesc.resourceReward;
                    if (destructionRewards != null)
                    {
                        // Each generated reward item is credited once and gets its own claim icon.
                        List<CResourceItemData> resList = destructionRewards.GenerateResourceItems();
                        for (int i = 0; i < resList.Count; ++i)
                        {
                            CResourceItemData resItem = resList[i];
                            CPlayerManager.Instance.AdjustResourceAmount(resItem.type, resItem.amount, false, new CResourceKPI(EKPIReason.REASON_SELL_BUILDING, station.uid, station.EntityId));
                            Vector3 claimPos = Vector3.zero;
							// Without a visual, the claim icon falls back to the world origin and
							// an error is logged.
							if(station.Visual != null)
							{
                            	claimPos = station.Visual.GetClaimPosition();
							}
							else
							{
								CDralaviaDebug.LogError("station.Visual is null !!!!!!!!!!!!!!!!!!!!");
							}
                            CClaimIcon2 icon = CMainGUI.Instance.CreateClaimIcon(resItem, claimPos, station);
                        }
                    }

                    station.ProcessSellStationary();

                    // Send out KPI
                    CKPI kpi = new CEntityKPI(EKPIType.BUILDING_DESTROYED, station.uid, station.EntityId);
                    CKPIManager.Instance.AddKPI(kpi);

                    CEntityManager.Instance.RemoveSelectedEntity();
                    CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.DEFAULT);
                }
            }
        }
    }
}
