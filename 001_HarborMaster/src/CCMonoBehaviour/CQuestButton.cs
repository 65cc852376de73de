/*
 * Drives a main-quest entry in a quest list. Init needs Quest to be set already; it locates the
 * child buttons, the done and new markers and an optional image, then subscribes to three quest
 * manager events. The handlers ignore other quests: acceptance and reward readiness recompute the
 * shown state, and a quest ending plays a sound. Deinit removes the subscriptions, and skips this
 * when the manager instance is gone.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace CCMonoBehaviour
{
	//**************************************************************************************
	//**************************************************************************************
	[dralaviaCreateWrapper]
	public class CQuestButton : CQuestListButtonBase
	{
		private RectTransform m_IconDone;
		private RectTransform m_IconNew;

		public enum EState
		{
			NONE = -1,
			NEW = 0,
			IN_PROGRESS,
			COMPLETED,
		}
		/// <summary>
		/// Stays NONE until UpdateState at the end of Init picks a real state.
		/// </summary>
		private EState m_state = EState.NONE;

		//**************************************************************************************
		public override void Init()
		{
			base.Init();

			CDralaviaDebug.Assert(Quest != null, "Quest must have been set!");
			ButtonType = EQuestListButtonType.MAIN_QUEST;

			RootTransform = gameObject.GetComponent<RectTransform>();
			CDralaviaDebug.Assert(RootTransform != null, "QuestButton needs a RectTransform component");

			List<Button> buttons = CUnityUtils.FindScripts<Button>(gameObject, "Button");
			Buttons = buttons;

			m_IconDone = CUnityUtils.FindScript<RectTransform>(gameObject, "INFO_DONE", true);
			m_IconDone.gameObject.SetActive(false);
			m_IconNew = CUnityUtils.FindScript<RectTransform>(gameObject, "INFO_NEW", true);
			m_IconNew.gameObject.SetActive(false);

			Image image = CUnityUtils.FindScript<Image>(gameObject, "Image", false);
			if (image != null)
			{
				// Generic quests show their category icon; all others show the small portrait of
				// the quest giver.
				if (CQuestManager.Instance.IsGenericQuest(Quest.uid))
				{
					image.sprite = CSingleton<CQuestCategoryIconSpriteInfo>.GetInstance().GetQuestCategoryIconSprite(Quest.GetQuestCategory());
				}
				else
				{
					image.sprite = CPortraitSpriteInfo.Instance.GetSmallPortraitSprite(Quest.GetQuestGiver());
				}
			}

			CQuestManager.Instance.OnQuestEnded += OnQuestEnded;
			CQuestManager.Instance.OnQuestRewardCollectable += OnQuestRewardCollectable;
			CQuestManager.Instance.OnQuestAccepted += OnQuestAccepted;
			
			// Runs after the markers are found, because the state setter toggles them.
			UpdateState();
		}

		//**************************************************************************************
		public override void Deinit()
		{
			if (CQuestManager.Instance != null)
			{
				CQuestManager.Instance.OnQuestEnded -= OnQuestEnded;
				CQuestManager.Instance.OnQuestRewardCollectable -= OnQuestRewardCollectable;
				CQuestManager.Instance.OnQuestAccepted -= OnQuestAccepted;
			}
		}

		//**************************************************************************************
		public void FlyIn()
		{
		}

		///**
		//Play the completion sound if this quest has ended.
		void OnQuestEnded(CQuest _quest, bool _successful)
		{
			if (Quest == _quest)
			{
				CAudioManager.Instance.Play("sfx_gui_quest_complete");
			}
		}

		///**
		//Update the UI if the quest state has changed.
		void OnQuestRewardCollectable(CQuest _quest)
		{
			if (Quest == _quest)
			{
				UpdateState();
			}
		}

		///**
		//Update the UI if the quest state has changed.
		void OnQuestAccepted(CQuest _quest)
		{
			if (Quest == _quest)
			{
				UpdateState();
			}
		}

		//**************************************************************************************
		private EState state
		{
			get
			{
				return m_state;
			}
			set
			{
				m_state = value;
				// NONE matches no case and leaves both markers as they are.
				switch (m_state)
				{
					case EState.NEW:
					{
						m_IconDone.gameObject.SetActive(false);
						m_IconNew.gameObject.SetActive(true);
						break;
					}

					case EState.IN_PROGRESS:
					{
						m_IconDone.gameObject.SetActive(false);
						m_IconNew.gameObject.SetActive(false);
						break;
					}

					case EState.COMPLETED:
					{
						m_IconDone.gameObject.SetActive(true);
						m_IconNew.gameObject.SetActive(false);
						break;
					}
				}
			}
		}

		///**
		//Update the UI to show a specified state.
		public void UpdateState()
		{
			// A collectable reward takes priority over the new flag, so a quest that is both shows
			// the done marker.
			if (Quest.IsRewardCollectable)
			{
				state = EState.COMPLETED;
			}
			else if (Quest.IsNew)
			{
				state = EState.NEW;
			}
			else
			{
				state = EState.IN_PROGRESS;
			}
		}

		//**************************************************************************************
		public void Update()
		{

		}

	}
}
