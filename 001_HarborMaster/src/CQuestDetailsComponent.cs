/*
 * Drives a quest details panel that shows one quest's title, description, giver portrait, reward
 * icons and up to four task rows, and handles the Finish and task hint buttons. OnInitGuiElements
 * must run first, because it looks up every widget the other methods use. ChangeDisplayedQuest
 * shows the task container that matches the quest's state count, builds one CQuestLogicTask per
 * state, fills the reward list and accepts new quests. OnUpdate then refreshes task progress about
 * once a second. Finish plays the reward icons' animation and collects the reward when it ends.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Dralavia;

public class CQuestDetailsComponent : CGuiLogicComponent
{
	/// <summary>
	/// One container per possible task count, looked up as "1_Tasks" to "4_Tasks".
	/// </summary>
	const int NUM_TASKS = 4;

	CQuest m_Quest;
    private CCMonoBehaviour.CGuiResourceList m_guiRewardList;
	
    List<CQuestLogicTask> m_Tasks = new List<CQuestLogicTask> (NUM_TASKS);
    RectTransform[] m_taskContainers = new RectTransform[NUM_TASKS];
	
	Text m_questTitleTextBox;
	Text m_questDescriptionTextBox;
	
	Image m_questGiverImage;
	Button m_btnFinish;

	/// <summary>
	/// Pairs each reward row's resource type and amount with the icon that shows it.
	/// </summary>
	List<KeyValuePair<CResourceItemData, CGuiResourceIcon>> m_RewardResourceTypes = new List<KeyValuePair<CResourceItemData, CGuiResourceIcon>>();

    protected override void OnInitGuiElements()
    {
        base.OnInitGuiElements();

		m_btnFinish = FindElement<Button> ("btn_Finish", true);
		m_btnFinish.gameObject.SetActive(false);
		
		m_questTitleTextBox = FindElement<Text> ("tb_QuestNAME", true);
		m_questDescriptionTextBox = FindElement<Text> ("tb_ressourceINFO", true);
		for(var i=0; i < NUM_TASKS; i++)
		{
			// Container i holds a layout with i+1 task rows; i=2 gives "3_Tasks".
			var containerName = string.Format("{0}_Tasks", i+1);
			m_taskContainers[i] = FindTransform(containerName, true) as RectTransform;
			m_taskContainers[i].gameObject.SetActive(false);
		}
		
		m_questGiverImage = FindElement<Image> ("Character", true);
        m_guiRewardList = FindElement<CCMonoBehaviour.CGuiResourceList>("RewardResList", true);
    }

    protected override void OnDeinitGuiElements()
    {
        base.OnDeinitGuiElements();
    }

    public CQuest DisplayedQuest
    {
		get { return m_Quest; }
	}
	
	public void ChangeDisplayedQuest(CQuest _quest)
    {
		m_Quest = _quest;
		CDralaviaDebug.Log("Set quest to " + (_quest == null? "null": _quest.uid.ToString()));
		if(_quest == null)
		{
			RootElement.gameObject.SetActive(false);
			return;
		}else
		{
			RootElement.gameObject.SetActive(true);
		}
		
		
		m_questTitleTextBox.text = _quest.GetTitle();
        var stateCount = _quest.GetStates().Length;
        RectTransform activeContainer = null;
        for(var i=0; i < NUM_TASKS; i++)
		{
			// Only the container at index stateCount-1 is shown: with 2 states, "2_Tasks" is
			// active. A state count of 0 shows none and builds no task rows.
			m_taskContainers[i].gameObject.SetActive(i == (stateCount-1));
			if(i == (stateCount-1))
			{
				activeContainer = m_taskContainers[i];
			}
		}
		
		m_Tasks.Clear();
        for (var i = 0; i < stateCount; i++)
        {
			// Task rows are found by the enum names, so state 0 binds the child "Task_01" of the
			// active container.
			var taskName = ((CQuestDetailsComponent.Tasks) i).ToString();
			var taskRect = CUnityUtils.FindScript<RectTransform>(activeContainer.gameObject, taskName, true);
			
			var logicItem = new CQuestLogicTask();
			logicItem.Init(taskRect);
			m_Tasks.Add(logicItem);
		}

        var questGiver = _quest.GetQuestGiver();
        if (questGiver != CRTypes.EQuestGiver.NONE)
        {
            m_questGiverImage.sprite = CPortraitSpriteInfo.Instance.GetPortraitSprite(questGiver);
            m_questGiverImage.gameObject.SetActive(true);
        }
        else
        {
            m_questGiverImage.gameObject.SetActive(false);
        }

		m_guiRewardList.ClearResourceList();
		var resources = _quest.GetRewardsOrNull();
		if(resources != null)
		{
			for(var i=0; i < resources.GetNumRows(); i++)
			{
				var row = resources.GetRow(i);
				var iconScript = m_guiRewardList.AddResourceIcon(row);

				var anim = iconScript.GetComponentInChildren<Animation>();
				// Rewind, Play, Sample and Stop pose the icon at the first frame of its default
				// clip without leaving it playing.
				anim.Rewind();
				anim.Play();
				anim.Sample();
				anim.Stop();
				
				var item = new CResourceItemData(
					new CRTypes.SResourceInfo(row.type, row.subResourceType),
					row.amount);

				m_RewardResourceTypes.Add(new KeyValuePair<CResourceItemData, CGuiResourceIcon>(item, iconScript));
			}
		}

		if(_quest.IsNew == true)
		{
			// A new quest is accepted as soon as it is displayed, and the new-quest sound plays
			// instead of the pending one.
			_quest.AcceptQuest();
			CAudioManager.Instance.Play("sfx_hud_quest_new", PlayType.SFX);
		}
		else
		{
			CAudioManager.Instance.Play("sfx_hud_quest_pending", PlayType.SFX);
		}
		UpdateQuestState();
	}
    /// <summary>
    /// Starts at the one-second threshold, so the first OnUpdate with a positive deltaTime
    /// refreshes at once.
    /// </summary>
    private float m_UpdateTimeElapsed = 1.0f;
    public override void OnUpdate()
    {
        base.OnUpdate();

        m_UpdateTimeElapsed += Time.deltaTime;
        if(m_UpdateTimeElapsed > 1.0f)
        {
            m_UpdateTimeElapsed = 0;
            if(m_Quest)
			{
                UpdateQuestState();
            }
        }
    }
	
	void UpdateQuestState()
	{
		var taskTexts = m_Quest.GetStateTexts();
		
		var progressTexts = m_Quest.GetStateProgressTexts();
		var taskCompleted = m_Quest.GetStates();
        var progressPercentages = m_Quest.GetStateProgressPercentages();
        var images = m_Quest.GetImages();

        var taskCount = taskCompleted.Length;
        // An auto-completed quest shows one finished task with a localized text and full progress.
        // This overwrites the first entries of the arrays the quest returned.
        if (m_Quest.IsAutoCompleted())
        {
            taskCount = 1;
            taskTexts[0] = CDralaviaLocaManager.GetInstance().Get(5000);
            taskCompleted[0] = true;
            progressPercentages[0] = 1.0f;
            progressTexts[0] = string.Empty;
        }

		if(taskCompleted != null && taskTexts != null)
		{
			for(var i=0; i < m_Tasks.Count; i++)
			{
                // Rows past taskCount are disabled. A row whose index has no image keeps the image
                // it already had.
                if (i < taskCount)
                {
                    m_Tasks[i].EnableTask(true);
                    m_Tasks[i].SetText(taskTexts[i]);
                    m_Tasks[i].SetProgressText(progressTexts[i]);
                    m_Tasks[i].SetProgressPercentage(progressPercentages[i]);
                    if (images.Length > i)
                    {
                        m_Tasks[i].SetImage(images[i]);
                    }
                    m_Tasks[i].SetCompleted(taskCompleted[i]);
                }
                else
                {
                    m_Tasks[i].EnableTask(false);
                }
			}
		}
		
		// Finish is visible only for a quest that is not new and whose reward is collectable.
		if(m_Quest.IsNew == true)
		{
			m_btnFinish.gameObject.SetActive(false);
		}
		else
		{
			if(m_Quest.IsRewardCollectable)
			{
				m_btnFinish.gameObject.SetActive(true);
			}else{
				m_btnFinish.gameObject.SetActive(false);
			}
		}

		// The finished description is used only when the reward is collectable and the quest has
		// one.
		if(m_Quest.IsRewardCollectable)
		{
			if(m_Quest.HasFinishedDescription == true)
			{
				m_questDescriptionTextBox.text = m_Quest.GetDescriptionFinished();
			}else
			{
				m_questDescriptionTextBox.text = m_Quest.GetDescription();
			}
		}else
		{
			m_questDescriptionTextBox.text = m_Quest.GetDescription();
		}
	}
	
	public override void OnUGuiButtonReleased(Selectable _Button, string _EventIdentifier)
	{
		base.OnUGuiButtonReleased(_Button, _EventIdentifier);
		
		// Button identifiers Task_01 to Task_04 map to task indices 0 to 3.
		if(_EventIdentifier == "btn_Finish")
		{
			PlayRewardClaimAnimation();
			CAudioManager.Instance.Play("sfx_hud_quest_solved", PlayType.SFX);
		} else if(_EventIdentifier == "Task_01")
        {
            DisplayQuestTaskHint(0);
        } else if (_EventIdentifier == "Task_02")
        {
            DisplayQuestTaskHint(1);
        }else if (_EventIdentifier == "Task_03")
        {
            DisplayQuestTaskHint(2);
        }else if (_EventIdentifier == "Task_04")
        {
            DisplayQuestTaskHint(3);
        }
	}

    void DisplayQuestTaskHint(int _taskIdx)
    {
        var images = m_Quest.GetImages();
        var taskTips = m_Quest.GetTipImages();
        var tipTexts = m_Quest.GetStateTipTexts();
        // A hint shows only when a non-empty tip text exists for the index. The icon and extra
        // image are added only if their arrays reach that index.
        if (tipTexts.Length > _taskIdx && tipTexts[_taskIdx] != string.Empty)
        {
            CMessageHUDObject o = new CMessageHUDObject();

            o.Style = MessageHUDStyle.MessageBoxQuestHint; 
            o.Type = MessageHUDType.INSTANT; 
            o.DisplayTime = 5f;

            if (images.Length > _taskIdx)
            {
                o.Icon = images[_taskIdx];
            }
            if (taskTips.Length > _taskIdx)
            {
                o.AdditionalImage = taskTips[_taskIdx];
            }
            o.Message = tipTexts[_taskIdx]; 


            CMessageHUD.Instance.DisplayMessage(o);
        }
        else
        {
            CDralaviaDebug.LogWarning("No tip texts for task " + _taskIdx + " available.");
        }
    }

	void PlayRewardClaimAnimation()
	{
		bool first=false;
		foreach(var icon in m_guiRewardList.ResourceListIcons)
		{
			var anim = icon.GetComponentInChildren<Animation>();

			// Only the first icon's "QuestMenu_Disappear" clip length sets the delay before
			// collection, while every icon plays its default animation together.
			if(first == false)
			{
				var clip = anim.GetClip("QuestMenu_Disappear");

				CTweenUtils.CallDelayed(OnRewardClaimAnimFinished, clip.length);
				first = true;
			}
			anim.Play();
		}
		
		// With no reward icons, the reward is collected at once.
		if(first == false)
		{
			OnRewardClaimAnimFinished();
		}
	}

	void OnRewardClaimAnimFinished()
	{
		m_Quest.CollectReward();
		
	}
	
	/// <summary>
	/// The names must match the task row objects in the containers. NUM_TASKS equals 4, the number
	/// of task entries.
	/// </summary>
	public enum Tasks
    {
		Task_01,
		Task_02,
		Task_03,
		Task_04,
		
		NUM_TASKS,
	}
}
