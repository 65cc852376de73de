#region REFERENCES
//! Unity
using UnityEngine;
using UnityEngine.UI;

//! System
using System.Collections.Generic;
#endregion

/// <summary>
/// Represents the mission building as an entity 
/// </summary>
public class CEntityMissionBuilding : CEntityUnmoveable
{
    private bool m_bEnabled;

    private Animation m_mentorAnimation;

    // Indicates if building's overhead ui needs to be updated at the next opportunity
    private bool m_bOverheadAndAnimationDirty = true;

    public CEntityMissionBuilding() :
        base()
    {
    }

    protected override void OnInit()
    {
        base.OnInit();
        // When a foreign game is loaded the building never subscribes to quest events, ignores
        // clicks and shows no quest markers.
        m_bEnabled = !CEntityManager.Instance.isForeignGameLoaded;

        //Listen to mission events
        if (m_bEnabled)
        {
            CQuestManager.Instance.OnQuestAdded += OnQuestAdded;
            CQuestManager.Instance.OnQuestEnded += OnQuestEnded;
            CQuestManager.Instance.OnQuestAccepted += OnQuestAccepted;
            CQuestManager.Instance.OnQuestRewardCollectable += OnQuestRewardCollectable;
        }
    }

    public override void OnDeInit()
    {
        base.OnDeInit();

        //Stop listening to quest events
        if (m_bEnabled)
        {
            // Unsubscribing runs under the same m_bEnabled test as subscribing, so each handler
            // removed here was added in OnInit.
            CQuestManager.Instance.OnQuestAdded -= OnQuestAdded;
            CQuestManager.Instance.OnQuestEnded -= OnQuestEnded;
            CQuestManager.Instance.OnQuestAccepted -= OnQuestAccepted;
            CQuestManager.Instance.OnQuestRewardCollectable -= OnQuestRewardCollectable;
        }
    }

    protected override void HandleBuildingClicked()
    {
        if (m_bEnabled)
        {
            ShowQuestMenu();
        }
    }


    public override void OnOverheadButtonPressed(string _elementId, Selectable _button)
    {
        base.OnOverheadButtonPressed(_elementId, _button);

        if (m_bEnabled)
        {
            ShowQuestMenu();
        }
    }


    private void ShowQuestMenu()
    {
        CQuestMenuParams questMenuParams = new CQuestMenuParams();
        CLogicManager.Instance.AddLogic<CQuestMenu>(questMenuParams);
    }


    // Runs every frame
    public override void OnUpdate()
    {
        base.OnUpdate();

        // Update building's overhead ui just before we render
        if (m_bOverheadAndAnimationDirty)
        {
            UpdateOverheadAndAnimation();
        }
    }

    #region LISTENERS

    private void OnQuestAdded(CQuest _quest, bool _isNew)
    {
        // A quest added with _isNew false leaves the markers unchanged until some other event
        // marks the building dirty.
        if (_isNew)
        {
            m_bOverheadAndAnimationDirty = true;
        }
    }

    private void OnQuestEnded(CQuest _quest, bool _isSuccessful)
    {
        m_bOverheadAndAnimationDirty = true;
    }

    private void OnQuestAccepted(CQuest _quest)
    {
        m_bOverheadAndAnimationDirty = true;
    }

    private void OnQuestRewardCollectable(CQuest _quest)
    {
        m_bOverheadAndAnimationDirty = true;
    }
    #endregion

    #region INTERFACE
    public void SetOverheadAndAnimationDirty()
    {
        m_bOverheadAndAnimationDirty = true;
    }
    #endregion

    #region INTERNAL
    // Updates the building's overhead UI depending on the mission state
    private void UpdateOverheadAndAnimation()
    {
        const bool TRUE = true;
        // The flag is cleared before the work is done, so a quest event raised during this update
        // marks the building dirty again for the next frame.
        m_bOverheadAndAnimationDirty = false;

        bool bNewQuest = false;
        bool bQuestProgress = false;
        bool bQuestCompleted = false;

        if (m_bEnabled)
        {
            // Only the quests in ActiveQuestsList are scanned; if it holds none, all three flags
            // stay false, every marker is removed and an idle animation plays.
            Dictionary<int, CQuest>.ValueCollection quests = CQuestManager.Instance.ActiveQuestsList;
            //! Calculate which icon should be displayed above the building
            foreach (CQuest quest in quests)
            {
                if (!quest.HasState)
                    continue;

                // If one mission is has a complete progress => displaying "ready to pick up" on overhead has the highest priority
                if (quest.IsRewardCollectable)
                {
                    // The first collectable reward ends the scan, because the finished marker
                    // outranks the others and clears both other flags below.
                    bQuestCompleted |= TRUE;
                    break;
                }

                // Else if there is a new mission available => displaying "!" on overhead has the next higher priority
                if (quest.IsNew)
                {
                    bNewQuest |= TRUE;
                }
                else
                {
                    // Else if there is a mission in progress => displaying the progress icon on overhead has the lowest priority
                    bQuestProgress |= TRUE;
                }
            }
        }

        if (bQuestCompleted)
        {
            bNewQuest = false;
            bQuestProgress = false;

            Visual.AddOverheadElement("completedQuest", "OverheadUI/Overhead_QuestFinished");

            PlayMentorAnimation("happy");
        }
        else
        {
            Visual.RemoveOverheadElement("completedQuest");
        }

        // Only one of the three markers is ever shown: finished beats new, and new beats progress.
        // Two running quests and one new quest show just the new marker.
        if (bNewQuest)
        {
            bQuestProgress = false;

            Visual.AddOverheadElement("newQuest", "OverheadUI/Overhead_QuestNew");

            PlayMentorAnimation("attention");
        }
        else
        {
            Visual.RemoveOverheadElement("newQuest");
        }

        if (bQuestProgress)
        {
            Visual.AddOverheadElement("progressQuest", "OverheadUI/Overhead_QuestProgress");
        }
        else
        {
            Visual.RemoveOverheadElement("progressQuest");
        }

        // If no events are currently happening, play an idle animation
        if (!bQuestCompleted && !bNewQuest)
        {
            // Random.Range with int arguments excludes the upper bound, so it returns 0 or 1, and
            // each idle animation has an even chance.
            PlayMentorAnimation(Random.Range(0, 2) == 1 ? "idle_2" : "idle_1");
        }
    }

    private void PlayMentorAnimation(string _animId)
    {
        if (m_mentorAnimation == null)
        {
            // The Animation is looked up once on first use and then cached. The lookup returns
            // null when Visual has no Animation child, and the Play call below then fails.
            m_mentorAnimation = Visual.GetComponentInChildren<Animation>();
        }

        m_mentorAnimation.Play(_animId);
        m_mentorAnimation.wrapMode = WrapMode.Loop;
    }
    #endregion
}
