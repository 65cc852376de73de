/*
 * Drives the menu bar shown while a newly spawned building is being placed. Each update follows
 * the spawned entity while it is selected, pinning the bar to its visual and re-checking
 * placeability only when UpdateStationary reports a change; otherwise the bar is hidden.
 * Construct, abort and flip presses act on the selected entity. When the two delegates are valid,
 * they replace the default return to normal GUI mode. The static Instance refers to the most
 * recently constructed HUD.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class CBuildingHUDConstruction : CBuildingHUDBase
{
    public static CBuildingHUDConstruction Instance;
    
    public CDralaviaGenericDelegate<System.Action<bool>> onHudCunstructionFinished;
    public CDralaviaGenericDelegate<System.Action> onHudCunstructionFailed;

    private RectTransform m_menuBar;
    private CIsoPositionSyncer m_posSyncer;
    private Button m_btnPlace;
    private Button m_btnAbort;

    private bool m_bPlaceButtonEnabled = false;


    public CBuildingHUDConstruction() : base()
    {
        Instance = this;
        base.Scene = "BuildingHUDConstruction";
        IsPopup = false;
    }
    
    public override void OnStart()
    {
        base.OnStart();
        m_menuBar = base.FindTransform("MenuBar");
        m_posSyncer = m_menuBar.GetComponent<CIsoPositionSyncer>();


        m_btnPlace = base.FindElement<Button>("ButtonConstruct", true);
        m_btnAbort = base.FindElement<Button>("ButtonAbort", true);

        SetPlaceButtonEnabled(false);
        // The abort button is hidden while the quest trigger for hiding abort is set; OnUpdate
        // re-applies this on every update in which the entity is selected.
        m_btnAbort.gameObject.SetActive(CQuestTriggers.Instance.CheckTriggered(@"ShowGUI\HideAbortBuild") ? false : true);
    }


    private void SetPlaceButtonEnabled(bool _enabled)
    {
        m_bPlaceButtonEnabled = _enabled;

        // Writes interactable only when it differs, while the cached flag is always updated.
        if (m_btnPlace.interactable != m_bPlaceButtonEnabled)
        {
            m_btnPlace.interactable = m_bPlaceButtonEnabled;
        }
    }



    public override void OnUpdate()
    {
        base.OnUpdate();
        
        CEntityManager entityMgr = CEntityManager.Instance;
        CEntityStationary entity = entityMgr.SpawnedEntity as CEntityStationary;

        if (entity != null && CSelectionManager.Instance.SelectedEntity == entity)
        {
            m_posSyncer.SyncToVisual = entity.Visual;
            m_posSyncer.SyncEnabled = true;
            m_btnAbort.gameObject.SetActive(CQuestTriggers.Instance.CheckTriggered(@"ShowGUI\HideAbortBuild") ? false : true);


            m_menuBar.gameObject.SetActive(true);

            // When visual, flip and position are unchanged, the button keeps its previous state,
            // so placeability is re-evaluated only after a move, a flip or a new entity.
            if (!UpdateStationary(entity.VisualStationary))
                return;

            bool bPlaceable = CSelectionManager.Instance.IsSelectedEntityPlaceable();
            SetPlaceButtonEnabled(bPlaceable);
        }
        else
        {
            // With no selected spawned entity, the button is left enabled and the tracked visual
            // is cleared, so the next selection forces a placeability check.
            SetPlaceButtonEnabled(true);
            UpdateStationary(null);
            m_posSyncer.SyncToVisual = null;
            m_posSyncer.SyncEnabled = false;

            m_menuBar.gameObject.SetActive(false);
        }
    }

    public void NotifyCallbackEmptyClickAbort()
    {
        UpdateStationary(null);
        m_posSyncer.SyncToVisual = null;
        m_posSyncer.SyncEnabled = false;

        m_menuBar.gameObject.SetActive(false);
    }


    public override void OnUGuiButtonReleased(Selectable _Button, string _EventIdentifier)
    {
        base.OnUGuiButtonReleased(_Button, _EventIdentifier);
        
        if (_EventIdentifier == "ButtonConstruct")
        {
            // Both the cached flag and a fresh placeability check must pass; a failed check plays
            // the error sound instead.
            if (!m_bPlaceButtonEnabled) return;

            if (CSelectionManager.Instance.IsSelectedEntityPlaceable()) 
            {
                if (!CEntityManager.Instance.PlaceSelectedEntity())
                {
                    if ((onHudCunstructionFailed != null) && (onHudCunstructionFailed.Valid))
                    {
                        onHudCunstructionFailed.Invoke();
                    }
                    return;
                }

                // The finished delegate gets false after placing and true after aborting. When it
                // is valid it takes over, and the GUI mode stays unchanged.
                if ((onHudCunstructionFinished != null) && (onHudCunstructionFinished.Valid))
                {
                    onHudCunstructionFinished.Invoke(false);
                    return;
                }

                CGuiHandler.Instance.ChangeMode( CGuiHandler.MODE.DEFAULT );
            }
            else
            {
                CAudioManager.Instance.Play("sfx_hud_error");
            }
        }
        else if (_EventIdentifier == "ButtonAbort")
        {
            // The entity is removed before the delegate or the mode change runs.
            CEntityManager.Instance.RemoveSelectedEntity();
            if ((onHudCunstructionFinished != null) && (onHudCunstructionFinished.Valid))
            {
                onHudCunstructionFinished.Invoke(true);
                return;
            }

            CGuiHandler.Instance.ChangeMode( CGuiHandler.MODE.DEFAULT );
        }
        else if (_EventIdentifier == "ButtonFlip")
        {
            CSelectionManager.Instance.FlipSelectedEntity();
        }
    }  
}
