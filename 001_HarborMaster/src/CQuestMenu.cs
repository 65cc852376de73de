/*
 * Popup quest menu that lists the active quests and shows the details of the selected one. OnStart
 * locks camera and selection input, builds the list and detail components and subscribes to the
 * quest manager's added and removed events; OnEnd undoes each of these. The optional quest in
 * CQuestMenuParams picks the quest shown first; otherwise the first list entry is shown and
 * selected.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CQuestMenu : CGuiLogicBase
{
	public static CQuestMenu	CurrentInstance;
    
    private CQuestMenuParams m_Params;
    private CQuestListComponent m_questListComponent;
    private CQuestDetailsComponent m_questDetailsComponent;
    
    public CQuestMenu()
	{
        Scene = "QuestMenu";
        IsPopup = true;
    }
    
    public override void OnParams(CLogicParams _Params)
    {
        // Params of any other type leave m_Params null.
        m_Params = _Params as CQuestMenuParams;
        base.OnParams(_Params);
    }
    
    public override void OnStart()
    {
        CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.SHOW_QUESTMENU);

        base.OnStart();
        
        CurrentInstance = this;
        
		// Camera scrolling, zoom and selection input stay off while the menu is open; OnEnd turns
		// them back on.
		CCamera2DSmooth.Instance.ActivatedScrolling = false;
        CCamera2DSmooth.Instance.ActivatedZoom = false;
        CSelectionManager.Instance.LockInput();

        RootElementClaimIcons = FindTransform("ClaimIconsRoot");
        m_questListComponent = new CQuestListComponent();
        m_questListComponent.Init(this, FindTransform("Panel_Questbar"));
        m_questListComponent.delegateQuestButtonPressed += OnQuestButtonPressed;
        AddGuiComponent(m_questListComponent);

        m_questDetailsComponent = new CQuestDetailsComponent();
        m_questDetailsComponent.Init(this, FindTransform("Panel_QuestInfo"));
        AddGuiComponent(m_questDetailsComponent);

        // These subscriptions keep the list in step with quests added or removed while the menu is
        // open, and OnEnd removes them again.
        CQuestManager.Instance.OnQuestAdded += OnQuestAdded;
        CQuestManager.Instance.OnQuestRemoved += OnQuestRemoved;
        
        Dictionary<int, CQuest>.ValueCollection quests = CQuestManager.Instance.ActiveQuestsList;
        foreach( CQuest quest in quests )
        {
            // Only quests with a state get a list button, both here and in OnQuestAdded.
            if (quest.HasState)
                m_questListComponent.AddQuestButton(quest, quest.IsNew);
        }
        // Sorting happens once after the initial fill; buttons added later through OnQuestAdded
        // are not sorted here.
        m_questListComponent.Sort();

        if (m_Params.Quest != null)
        {
            // Only the details panel changes here; no list button is selected for the requested
            // quest.
            m_questDetailsComponent.ChangeDisplayedQuest(m_Params.Quest);
        }
        else
        {
            SetDisplayedQuest(0);
        }
	}
	
	public override void OnEnd()
	{
		base.OnEnd();
		
		CurrentInstance = null;

        CCamera2DSmooth.Instance.ActivatedScrolling = true;
        CCamera2DSmooth.Instance.ActivatedZoom = true;
        CSelectionManager.Instance.UnlockInput();
        
        CQuestManager.Instance.OnQuestAdded -= OnQuestAdded;
        CQuestManager.Instance.OnQuestRemoved -= OnQuestRemoved;
        
        if (CEntityManager.Instance != null && CEntityManager.Instance.MissionBuilding != null )
		{
			CEntityManager.Instance.MissionBuilding.SetOverheadAndAnimationDirty();
		}
       
        CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.DEFAULT);
	}

    private void OnQuestAdded(CQuest _quest, bool _isNew)
    {
        if (_quest.HasState)
            m_questListComponent.AddQuestButton(_quest, _isNew);
    }

    private void OnQuestRemoved(CQuest _quest)
    {
        // After a removal the first remaining entry is shown, and the menu closes itself once the
        // list is empty.
        m_questListComponent.RemoveAllQuestListButtons(_quest, EQuestListButtonType.ALL);
        if (m_questListComponent.NumQuestListButtons > 0)
        {
            SetDisplayedQuest(0);
        }
        else
        {
            // close menu (we have no quests!)
            
            CloseSelf();
        }
    }

    private void SetDisplayedQuest(int _idx)
    {
        // An index past the end of the list does nothing, so the details panel keeps its current
        // quest.
        if (m_questListComponent.NumQuestListButtons > _idx)
        {
            CQuest quest = m_questListComponent.GetQuestListButton(_idx).Quest;
            m_questDetailsComponent.ChangeDisplayedQuest(quest);
            m_questListComponent.SelectQuestListButton(_idx);
        }
    }

    private void OnQuestButtonPressed(CQuestListButtonBase _questButton)
    {
        // Pressing the button of the quest already shown does nothing, so the details panel is not
        // rebuilt.
        if (_questButton.Quest != m_questDetailsComponent.DisplayedQuest)
        {
            m_questListComponent.SelectQuestListButton(_questButton);
            m_questDetailsComponent.ChangeDisplayedQuest(_questButton.Quest);
        }
    }

    public override void OnUGuiButtonReleased(Selectable _Button, string _EventIdentifier)
    {
        base.OnUGuiButtonReleased(_Button, _EventIdentifier);
        
        switch(_EventIdentifier)
        {
            case "btn_close":
            {
                CloseSelf();
            }
            break;
            default:
                return;
        }
    }
    
    private void CloseSelf()
    {
        CLogicManager.Instance.RemoveLogic(this);
    }
}

public class CQuestMenuParams : CLogicParams
{
    /// <summary>
    /// Optional quest to show when the menu opens; null shows the first list entry.
    /// </summary>
    public CQuest Quest;
}
