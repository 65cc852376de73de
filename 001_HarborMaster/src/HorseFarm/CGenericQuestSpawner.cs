/*
 * Keeps a pool of generic quest descriptions read from XML and keeps the number of active generic
 * quests topped up. Init must run first: it reads respawn limits from static data, loads the
 * descriptions and subscribes to quest removal, which DeInit undoes. When a generic quest is
 * removed, a replacement may spawn by chance and an auto respawn pass follows; a pass spawns a
 * random number of quests while fewer than a threshold are active. A spawn tries the
 * level-matching, allowed descriptions in shuffled order until one quest is created.
 */
using System;
using System.Collections.Generic;
using Dralavia.Utils;
using Dralavia.Xml;
using HarborMaster;
using HarborMaster.KPI;


namespace HorseFarm
{
	public class CGenericQuestSpawner
	{
		/// <summary>
		/// When false, SpawnRandomGenericQuest returns without spawning.
		/// </summary>
		public bool m_Enabled = true;
		private List<CGenericQuestDescription> m_GenericQuests = new List<CGenericQuestDescription>();
		/// <summary>
		/// Limits read from the "Respawn" child of the "GenericQuests" static value in
		/// FetchStaticConfigValues.
		/// </summary>
		private int m_maxAmountGenericQuests;
		private int m_autoRespawnWhenLessThan;
		private float m_respawnChance;
		private IRandomProvider<int> m_AutoRespawnAmount;


		public CGenericQuestSpawner()
		{
		}

		public void Init()
		{
			FetchStaticConfigValues();
			LoadGenericQuests();
			
			CQuestManager.Instance.OnQuestRemoved += OnQuestRemoved;
		}
		
		public void DeInit()
		{
			CQuestManager.Instance.OnQuestRemoved -= OnQuestRemoved;
		}

		private void FetchStaticConfigValues()
		{
			CGlobalValue root = CStaticDataManager.Instance.GetValue("GenericQuests");
			CGlobalValue node = root.GetChild("Respawn");
			m_maxAmountGenericQuests = node.GetInt("MaxAmount");
			m_autoRespawnWhenLessThan = node.GetInt("AutoRespawnWhenLessThan");
			m_respawnChance = node.GetFloat("RespawnChance");
			m_AutoRespawnAmount = node.GetChildValue<IRandomProvider<int>>("AutoRespawnAmount");
		}
		
		private void LoadGenericQuests()
		{
			XmlDocument doc = XmlHelper.LoadXml("Assets/Data/Resources/Data/GenericQuests.xml");
			XmlElement root = doc.DocumentElement;
			XmlAttributeCollection attributes = root.Attributes;
			XmlNodeList list = root.GetChildElements("genericQuest");

			CDralaviaDebug.Assert(list != null);

			foreach (XmlNode node in list)
			{
				CGenericQuestDescription desc = new CGenericQuestDescription(node);
				m_GenericQuests.Add(desc);
			}
		}

		/// <summary>
		/// Offline catch-up is one auto respawn pass, run only when the quest manager allows
		/// generic spawns.
		/// </summary>
		internal void CalculateOfflineProgress(int _lastUpdateTime)
		{
			if(CQuestManager.Instance.IsGenericQuestSpawnAllowed())
				TriggerAutoRespawn(null);
		}
		
		/// <summary>
		/// Example: threshold 3, one active quest and a provider yielding 2 give two spawn
		/// attempts; the exclude list is rebuilt per attempt, so the group spawned by the first
		/// attempt is excluded from the second.
		/// </summary>
		public void TriggerAutoRespawn(List<string> _additionalExcludeGroups)
		{
			int numActiveQuests = CQuestManager.Instance.CountActiveGenericQuests();
			if(numActiveQuests < m_autoRespawnWhenLessThan)
			{
				CDralaviaDebug.Log("CGenericQuestSpawner: Triggering auto respawn.");
				
				int numRespawns = m_AutoRespawnAmount.GetRandomValue();
				
				for(int i=0; i<numRespawns; ++i)
					{
					List<string> excludeGroups = GetAllActiveGenericQuestGroups();
					if(_additionalExcludeGroups != null)
						excludeGroups.AddRange(_additionalExcludeGroups);
						
					SpawnRandomGenericQuest(excludeGroups);
					}
			}
		}
		
		/// <summary>
		/// One entry per active quest, so duplicates are possible.
		/// </summary>
		private List<string> GetAllActiveGenericQuestGroups()
		{
			List<string> result = new List<string>();
					
			foreach(CQuest quest in CQuestManager.Instance.ActiveQuestsList)
			{
				string group = CQuestManager.Instance.GetGenericQuestGroup(quest.uid);
				result.Add(group);
			}
			
			return result;
		}
		
		/// <summary>
		/// The removed quest's group is excluded so the replacement comes from another group.
		/// Removing a non-generic quest after the tutorial, with no generic quest left, also starts
		/// a pass.
		/// </summary>
		private void OnQuestRemoved(CQuest _quest)
		{
			if(CQuestManager.Instance.IsGenericQuest(_quest.uid))
			{
				List<string> excludeGroups = new List<string>();
				excludeGroups.Add(CQuestManager.Instance.GetGenericQuestGroup(_quest.uid));
				
				// try to immediately spawn another generic quest
				if( CQuestManager.Instance.CountActiveGenericQuests() < m_maxAmountGenericQuests )
				{
					// Random.value lies in [0,1], so a chance of 0 never spawns here and 1 always
					// does.
					if(UnityEngine.Random.value < m_respawnChance)
					{
						List<string> ex = GetAllActiveGenericQuestGroups();
						ex.AddRange(excludeGroups);
						SpawnRandomGenericQuest(ex);
					}
					
					// Runs after the chance spawn, so both can add quests in one removal.
					TriggerAutoRespawn(excludeGroups);
				}
			}
			else if( CQuestManager.Instance.IsTutorialCompleted() && CQuestManager.Instance.CountActiveGenericQuests() == 0 )
			{
				TriggerAutoRespawn(null);
			}
		}
		
		internal void Update()
		{
			if (m_Enabled == false)
			{
				return;
			}
		}
		
		private void SpawnRandomGenericQuest(List<string> _excludeGroups)
		{
			if (m_Enabled == false)
			{
				return;
			}
			
			List<CGenericQuestDescription> quests = FindQuestsForLevel(CPlayerManager.Instance.Level, _excludeGroups);
			if (quests.Count == 0)
			{
				CDralaviaDebug.LogError("There is no generic quest for level " + CPlayerManager.Instance.Level);
				return;
			}

			CQuest newQuest = null;
			
			// mix groups
			CMiscUtils.Shuffle(quests);
			
			// A creation that throws is logged and the next description is tried; an already
			// active quest id is skipped.
			foreach(CGenericQuestDescription desc in quests)
			{
				// prevent creating the same quest
				int newQuestID = CQuestManager.Instance.GetQuestId(desc.questPrefabName);
				if (CQuestManager.Instance.GetActiveQuestOrNull(newQuestID) == null)
				{
					try
					{
						newQuest = CQuestManager.Instance.CreateAndAddQuest(desc.questPrefabName, true);
					}
					catch (Exception e)
					{
						CDralaviaDebug.LogError("Failed to create generic quest [" + desc.questPrefabName + "]: " + e.ToString());
					}
				}
				
				// if a quest was instanced out of any desc, break out of the loop
				if(newQuest != null)
					break;
				}

			if (newQuest == null)
			{
				CDralaviaDebug.LogError("Failed to create any generic quest for player level " + CPlayerManager.Instance.Level);
			}
		}

		private List<CGenericQuestDescription> FindQuestsForLevel(int _level, List<string> _excludeGroups)
		{
			List<CGenericQuestDescription> result = new List<CGenericQuestDescription>();
			for (int i = 0; i < m_GenericQuests.Count; ++i)
			{
				CGenericQuestDescription desc = m_GenericQuests[i];
				// Level bounds are inclusive at both ends.
				if (_level < desc.levelRange.min || _level > desc.levelRange.maxInclusive)
				{
					continue;
				}
				
				if(IsGenericGenericQuestCurrentlyAllowed(desc, _excludeGroups) == false)
				{
					continue;
				}
				
				result.Add(desc);
			}

			return result;
		}
		
		/// <summary>
		/// Rejects a description whose group is excluded, or whose prefab name matches an active
		/// generic quest.
		/// </summary>
		private bool IsGenericGenericQuestCurrentlyAllowed(CGenericQuestDescription _desc, List<string> _excludeGroups)
		{
			string newQuestPrefabName = _desc.questPrefabName;
			string newGroup = CQuestManager.Instance.GetGenericQuestGroup(newQuestPrefabName);
			if(_excludeGroups != null && _excludeGroups.Contains(newGroup))
				return false;
			
			foreach(CQuest quest in CQuestManager.Instance.ActiveQuestsList)
			{
				if(CQuestManager.Instance.IsGenericQuest(quest.uid) == false)
					continue;
				
				// no duplicates of single spawned quests allowed
				string prefabName = CQuestManager.Instance.GetQuestName(quest.uid);
				if(prefabName == newQuestPrefabName)
					return false;
				
				if(_excludeGroups == null || _excludeGroups.Contains(newGroup))
					return false;
			}
			
			return true;
		}
	}
}
