/*
 * Owns every active quest. It loads the quest id to prefab name table and the quest chain data,
 * creates quest objects from prefabs, tracks active and completed quest ids, and moves finished
 * quests out on each update. Init must run before most lookups, since they read the tables it
 * loads. Quests enter through CreateAndAddQuest, ValidateQuestChains or OnDeSerialize, all of
 * which end in AddQuest. OnUpdateManager syncs dirty or finished quests through the game service
 * and removes finished ones, firing the public delegates along the way.
 */
using System;
using System.Collections.Generic;
using Dralavia.VSL;
using HarborMaster.KPI;
using UnityEngine;
using SimpleJSON;

public class CQuestManager : CSerializableManagerBase
{
    #region CONSTANTS

    public const string GenericQuestPrefix = "N_";
    public const string TutorialQuestPrefix = "Tut_";
    public const string QuestPrefix = "Data/Quests/";
    /// <summary>
    /// Loaded in LoadQuestChainsData; HasActiveQuestOfChain, FindNextQuestInChain and the chain
    /// queries all read its data.
    /// </summary>
    public const string QuestChainsDataPath = "Assets/Data/Resources/Data/QuestChains_data.json";

    #endregion

    #region INSTANCE

    /// <summary>
    /// Set in OnAddManager and cleared in OnRemoveManager, so Instance is null before the manager
    /// is added and after it is removed.
    /// </summary>
    static CQuestManager s_Instance;

    public static CQuestManager Instance
    {
        get { return s_Instance; }
    }

    HarborMaster.CQuestChainsData m_QuestChainsData;
    
    #endregion

    #region DELEGATES
    public CDralaviaGenericDelegate<Action<CQuest, bool>> OnQuestAdded;
    public CDralaviaGenericDelegate<Action<CQuest>> OnQuestRemoved;
    public CDralaviaGenericDelegate<Action<CQuest, bool>> OnQuestEnded;
    public CDralaviaGenericDelegate<Action<CQuest>> OnQuestAccepted;
    public CDralaviaGenericDelegate<Action<CQuest>> OnQuestRewardCollectable;
    #endregion

    #region MANAGER IMPLEMENTATION
    static GameObject m_ParentGameObject;

    bool m_QuestsEnabled = true;

    /// <summary>
    /// Quest id to prefab name, filled only by LoadQuestsData; GetQuestName, GetQuestId and the
    /// prefix checks all depend on it.
    /// </summary>
    Dictionary<int, string> m_QuestIds = new Dictionary<int, string>();
    List<int> m_CompletedQuests = new List<int>();
    /// <summary>
    /// Holds saved data of completed quests flagged as persistent, so that a quest re-created later
    /// with the same id can resume that state in DeserializeAndAddQuest.
    /// </summary>
    Dictionary<int, CSerializedQuest> m_PersistentQuestData = new Dictionary<int, CSerializedQuest>(); // Quest ID -> Quest instance data
    HorseFarm.CGenericQuestSpawner m_GenericQuestSpawner = new HorseFarm.CGenericQuestSpawner();

    public static GameObject ParentQuestGameObject
    {
        get
        {
            // Unity's null check also covers a destroyed object, so the "Quests" root is created
            // again if it was destroyed.
            if (m_ParentGameObject == null)
            {
                m_ParentGameObject = new GameObject("Quests");
            }

            return m_ParentGameObject;
        }
    }

    public bool QuestsEnabled
    {
        get { return m_QuestsEnabled; }
    }

    protected override void OnAddManager()
    {
        s_Instance = this;
        base.OnAddManager();
        // Updates start switched off, so OnUpdateManager does nothing until UpdatingEnabled is set
        // true.
        UpdatingEnabled = false;
    }

    public void Init()
    {
        // Order matters: quest ids must be loaded before the spawner starts, and chain data must
        // be loaded before any chain query.
        LoadQuestsData();
        LoadQuestChainsData();
        m_GenericQuestSpawner.Init();
    }

    protected override void OnRemoveManager()
    {
        m_GenericQuestSpawner.DeInit();
        s_Instance = null;
        base.OnRemoveManager();
    }

    public void Clear()
    {
        m_PersistentQuestData.Clear();
        m_CompletedQuests.Clear();

        // Quest objects are destroyed before the dictionary is cleared, so no quest object
        // outlives its entry.
        foreach (CQuest quest in m_ActiveQuests.Values)
        {
            GameObject.Destroy(quest.gameObject);
        }
        m_ActiveQuests.Clear();
    }

    public void ValidateQuestChains()
    {
        // Makes sure the main chain always has an active quest. If none is active, the first
        // uncompleted quest in chain order is created as a new quest.
        bool hasMainQuest = HasActiveQuestOfChain("main");
        if (!hasMainQuest)
        {
            int uIdOfFoundMainQuest = -1;
            bool foundMainQuest = FindNextQuestInChain("main", out uIdOfFoundMainQuest);
            if (foundMainQuest && GetActiveQuestOrNull(uIdOfFoundMainQuest) == null)
            {
                // main quest not yet active! Evil! Player might have loaded into an outdated savegame. Force his participation in the new, uncompleted quest!
                CDralaviaDebug.LogWarning("Found new quest on main line for the player. Starting it.");
                string prefabNameOfFoundMainQuest = GetQuestName(uIdOfFoundMainQuest);
                CreateAndAddQuest(prefabNameOfFoundMainQuest, /*newQuest*/true);
            }
        }
    }

    public CQuest CreateQuestFromPrefab(string _questPrefabName)
    {
        // Quest prefabs live under the Resources folder; for example, a name "N_Cargo_2" loads
        // "Data/Quests/N_Cargo_2". An unknown name throws from GetQuestId before any load is
        // tried.
        string path = QuestPrefix + _questPrefabName;
        int questId = this.GetQuestId(_questPrefabName);
        GameObject _prefab = Resources.Load( path, typeof(GameObject)) as GameObject;
        if (_prefab == null)
        {
            throw new GameConfigException("Failed to load " + path);
        }

        return this.CreateQuestFromPrefab(questId, _prefab);
    }

    public CQuest CreateQuestFromPrefab(int _questId, GameObject _prefab)
    {
        string path = QuestPrefix + _prefab.name;

        GameObject quest = null;
        try
        {
            quest = GameObject.Instantiate(_prefab);
        }
        catch (System.Exception e)
        {
            throw new GameConfigException("Exception during instantiate " + path, e);
        }
        if (quest == null)
        {
            throw new GameConfigException("Failed to instantiate " + path);
        }

        // The prefab root must carry a CVslBehaviour, otherwise the quest cannot be built.
        CVslBehaviour vslBehaviour = quest.GetComponent<CVslBehaviour>();
        if (vslBehaviour == null)
        {
            throw new GameConfigException("CVSLBehaviour is missing CQuest component: " + path);
        }

        // A separate holder object named after the prefab receives the CQuest component, and the
        // instantiated VSL object becomes its child. The holder is then put under the shared
        // "Quests" root and left inactive until AddQuest activates it.
        GameObject questGameObject = new GameObject(_prefab.name);
        CQuest questInstance = questGameObject.AddComponent<CQuest>();

        questInstance.VSLBehaviour = vslBehaviour;
        vslBehaviour.gameObject.transform.SetParent(questGameObject.transform, false);
        questInstance.Init();

        questInstance.transform.SetParent(ParentQuestGameObject.transform, false);

        questInstance.gameObject.SetActive(false);
        // The uid is assigned after Init, so Init cannot rely on the quest's id.
        questInstance.uid = _questId;

        questInstance.enabled = true;

        return questInstance;
    }

    public void AddQuest(CQuest _quest, bool _newQuest)
    {
        // Each uid may be active only once; a duplicate throws instead of replacing the running
        // quest.
        if (m_ActiveQuests.ContainsKey(_quest.uid))
        {
            throw new HarborMaster.GameLogicException("Quest already added: " + _quest.uid);
        }

        if (m_PersistentQuestData.ContainsKey(_quest.uid) && m_CompletedQuests.Contains(_quest.uid))
        {
            m_CompletedQuests.Remove(_quest.uid);
            // Prevents quests from being added while in the completed list, so they do not get stuck
        }

        // The quest only runs if quest updates are enabled; SetQuestUpdatesEnabled later toggles
        // all active quests together.
        _quest.gameObject.SetActive(QuestsEnabled);

        _quest.IsNew = _newQuest;
        _quest.OnQuestAdded(_newQuest);

        if (_newQuest)
        {
            // A new quest is marked dirty so that the next OnUpdateManager serializes it and syncs
            // it.
            _quest.SetDirty();
        }

        // Listeners are told before the quest is stored in the active dictionary, so
        // GetActiveQuestOrNull cannot find it yet during OnQuestAdded.
        if (CDralaviaGenericDelegate<Action<CQuest, bool>>.IsValid(OnQuestAdded))
        {
            OnQuestAdded.Invoke.Invoke(_quest, _newQuest);
        }
        m_ActiveQuests[_quest.uid] = _quest;
    }

    public CQuest CreateAndAddQuest(string _questPrefabName, bool _newQuest = true)
    {
        CQuest quest = this.CreateQuestFromPrefab(_questPrefabName);
        quest = DeserializeAndAddQuest(quest, _questPrefabName, _newQuest);
        return quest;
    }

    public CQuest DeserializeAndAddQuest(CQuest _Quest, string _PrefabName, bool _NewQuest)
    {
        // If persistent data for this uid exists, the quest resumes it. If restoring throws, a
        // fresh instance from the prefab is used and the saved state is ignored.
        if (m_PersistentQuestData.ContainsKey(_Quest.uid))
        {
            CSerializedQuest questData = m_PersistentQuestData[_Quest.uid];
            try
            {
                _Quest.DeSerialize(questData);
            }
            catch (Exception)
            {
                CDralaviaDebug.LogError("Failed re-deserializing new generic quest " + questData.uid + ". Ignoring former serialized state.");
                _Quest = this.CreateQuestFromPrefab(_PrefabName);
            }
        }

        this.AddQuest(_Quest, _NewQuest);

        // Every quest added through this path logs a QUEST_STARTED KPI, whether it is new or
        // restored.
        HarborMaster.KPI.CQuestKPI kpi = new HarborMaster.KPI.CQuestKPI(HarborMaster.KPI.EKPIType.QUEST_STARTED, _Quest.uid);
        CKPIManager.Instance.AddKPI(kpi);

        return _Quest;
    }

    public string GetQuestName(int id)
    {
        string name;
        if (!m_QuestIds.TryGetValue(id, out name))
        {
            throw new GameConfigException("Could not get quest name for id '" + id + "'!");
        }
        return name;
    }

    public IEnumerable<int> GetAllQuestIds()
    {
        return m_QuestIds.Keys;
    }

    /// <summary>
    /// Linear search over all names; the first id whose name matches is returned, and an unknown
    /// name throws rather than returning -1.
    /// </summary>
    public int GetQuestId(string name)
    {
        foreach (var kvp in m_QuestIds)
        {
            if (kvp.Value == name)
            {
                return kvp.Key;
            }
        }

        throw new GameConfigException("Could not get id for quest name '" + name + "'!");
    }

    public string GetQuestPath(int id)
    {
        var name = GetQuestName(id);
        if( !string.IsNullOrEmpty(name) )
        {
            return QuestPrefix + name;
        }
        return string.Empty;
    }

    public string GetQuestPath(string name)
    {
        int id = GetQuestId(name);
        if (id != -1)
        {
            return QuestPrefix + name;
        }
        return string.Empty;
    }

    public bool IsQuestCompleted(int uid)
    {
        return m_CompletedQuests.Contains(uid);
    }

    public List<int> CompletedQuests
    {
        get { return m_CompletedQuests; }
    }

    public int NumCompletedQuests()
    {
        return m_CompletedQuests.Count;
    }

    private Dictionary<int, CQuest> m_ActiveQuests = new Dictionary<int, CQuest>();

    public Dictionary<int, CQuest>.ValueCollection ActiveQuestsList
    {
        get { return m_ActiveQuests.Values; }
    }

    public CQuest GetActiveQuestOrNull(int id)
    {
        if (m_ActiveQuests.ContainsKey(id))
        {
            return m_ActiveQuests[id];
        }
        return null;
    }

    public string GetActiveQuestTitle(int id)
    {
        CQuest activeQuest = GetActiveQuestOrNull(id);
        if (activeQuest != null)
        {
            return activeQuest.GetTitle();
        }
        else
        {
            // Fallback title from localization text 21210 when the id is not active.
            return CDralaviaLocaManager.GetInstance().Get(21210);
        }
    }

    /// <summary>
    /// -1 means the last tutorial quest id has not been looked up yet; after the first successful
    /// lookup the cached id is returned.
    /// </summary>
    public int m_lastTutQuestId = -1;
    public bool IsTutorialCompleted()
    {
        int lastQuestId = GetLastTutorialQuestId();
        return IsQuestCompleted(lastQuestId);
    }

    public int GetLastTutorialQuestId()
    {
        if (m_lastTutQuestId != -1)
        {
            return m_lastTutQuestId;
        }

        // The name comes from static data under "LastTutorialQuest"; an unknown name is rethrown
        // with a message that names it.
        string lastTutorialQuest = CStaticDataManager.Instance.GetString("LastTutorialQuest");
        try
        {
            m_lastTutQuestId = GetQuestId(lastTutorialQuest);
            return m_lastTutQuestId;
        }
        catch (GameConfigException)
        {
            throw new GameConfigException("Given last tutorial quest " + lastTutorialQuest + " does not exist!");
        }
    }
#endregion // MANAGER IMPLEMENTATION

#region SERIALIZABLE

    public void CalculateOfflineProgress(HarborMaster.CSignInData data)
    {
        m_GenericQuestSpawner.CalculateOfflineProgress(data.timeLastUpdate);
    }

    public void SetQuestUpdatesEnabled(bool enabled)
    {
        // The flag also controls whether AddQuest activates new quests and whether the generic
        // spawner updates.
        m_QuestsEnabled = enabled;
        foreach (CQuest quest in m_ActiveQuests.Values)
        {
            quest.gameObject.SetActive(enabled);
        }
    }

    protected override void OnUpdateManager(float aTimeElapsed)
    {
        base.OnUpdateManager(aTimeElapsed);

        if (UpdatingEnabled == false)
        {
            return;
        }

        if (m_QuestsEnabled)
        {
            m_GenericQuestSpawner.Update();
        }

        // Finished quests are first collected in a separate list, because m_ActiveQuests cannot be
        // changed while it is being enumerated.
        List<CQuest> completedQuests = null;

        foreach (CQuest entry in m_ActiveQuests.Values)
        {
            bool isDirty = false;

            if (entry.IsDirty)
            {
                isDirty = true;
            }

            // A finished quest is recorded as completed and synced in the same pass, before it is
            // removed in the second loop.
            if (entry.IsDone)
            {
                isDirty = true;
                m_CompletedQuests.Add(entry.uid);

                if (completedQuests == null)
                {
                    completedQuests = new List<CQuest>();
                }

                completedQuests.Add(entry);
            }

            if (isDirty)
            {
                CSerializedQuest quest = entry.Serialize();
				HarborMaster.CGameServiceManager.Instance.SyncData( ESerializedEntityCategory.QUEST, quest );
            }
        }

        // For each finished quest: notify OnQuestEnded, call OnFinished, log a QUEST_COMPLETED
        // KPI, remove it from the active set, notify OnQuestRemoved, then destroy its object.
        // Listeners of OnQuestRemoved therefore no longer find it active.
        if (completedQuests != null)
        {
            foreach (CQuest completedQuest in completedQuests)
            {
                if (completedQuest.IsDone)
                {
                    if (CDralaviaGenericDelegate<Action<CQuest, bool>>.IsValid(OnQuestEnded))
                    {
                        OnQuestEnded.Invoke.Invoke(completedQuest, completedQuest.IsSuccessfull);
                    }
                    completedQuest.OnFinished();
                    CQuestKPI questKPI = new CQuestKPI(HarborMaster.KPI.EKPIType.QUEST_COMPLETED, completedQuest.uid, completedQuest.IsSuccessfull);
                    CKPIManager.Instance.AddKPI( questKPI );
                }

                CDralaviaDebug.Log("Removing Quest " + completedQuest + " because it is completed.");
                m_ActiveQuests.Remove(completedQuest.uid);

                if (CDralaviaGenericDelegate<Action<CQuest>>.IsValid(OnQuestRemoved))
                {
                    OnQuestRemoved.Invoke.Invoke(completedQuest);
                }

                GameObject.Destroy(completedQuest.gameObject);
            }
        }
    }

    public string[] GetQuestNames()
    {
        string[] result = new string[m_QuestIds.Count];
        m_QuestIds.Values.CopyTo(result, 0);
        return result;
    }
    
    public override void OnDeSerialize(CSerializedEntityListContainer _container)
    {
        // Loading replaces all current state: active quests are destroyed and the completed and
        // persistent records are cleared first.
        Clear();
        CSerializedEntityList QuestEntityList = _container.GetEntityListOrNull(ESerializedEntityCategory.QUEST);
        if (QuestEntityList != null)
        {
            for (int QuestIndex = 0; QuestIndex < QuestEntityList.Count; ++QuestIndex)
            {
                CSerializedQuest quest = (CSerializedQuest)QuestEntityList[QuestIndex];
                // Finished quests are not instantiated. They are only recorded as completed, and
                // persistent ones also keep their data for a later re-add.
                if (quest.isDone)
                {
                    if (quest.isPersistent)
                    {
                        m_PersistentQuestData.Add(quest.uniqueId, quest);
                    }
                    m_CompletedQuests.Add(quest.uniqueId);
                    continue;
                }

                // An unknown uid or a missing prefab throws here, outside the try block below, so
                // that error leaves this method.
                string questName = this.GetQuestName(quest.uid);
                CQuest questInstance = this.CreateQuestFromPrefab(questName);

                try
                {
                    // A saved quest whose version differs from the current prefab is treated like
                    // any other failure below.
                    if (quest.versionNumber != questInstance.VersionNumer)
                    {
                        throw new GameConfigException("Quest version mismatch: Savegame version: " + quest.versionNumber + " Current version: " + questInstance.VersionNumer);
                    }

                    questInstance.DeSerialize(quest);
                    this.AddQuest(questInstance, questInstance.IsNew);
                }
                catch (System.Exception e)
                {
                    // On any failure the half-restored object is destroyed, and a fresh instance
                    // is added as not new and auto-completed, so the player does not stay stuck on
                    // a quest that cannot be loaded.
                    CDralaviaDebug.LogError("Failed deserializing quest " + quest.uid + " and trying to AUTOCOMPLETE it: " + e.ToString());
                    GameObject.Destroy(questInstance.gameObject);
                    questInstance = this.CreateQuestFromPrefab(questName);
                    this.AddQuest(questInstance, _newQuest: false);
                    questInstance.AutoComplete();
                }
            }
        }
    }

    public override CSerializedEntityListContainer Serialize()
    {
        CSerializedEntityListContainer ret = new CSerializedEntityListContainer();
        // Only active quests are written; completed quests that have already left the active set
        // are not part of this container.
        foreach (CQuest quest in m_ActiveQuests.Values)
        {
            CSerializedQuest questSerialized = quest.Serialize();
            ret.AddEntity(ESerializedEntityCategory.QUEST, questSerialized);
        }

        return ret;
    }
    #endregion // SERIALIZABLE
    
    
    void LoadQuestsData()
    {
        CDralaviaFileLoader instance = CDralaviaFileLoader.GetInstance();
        TextAsset asset = instance.LoadFile<TextAsset>(CDralaviaFileLoader.LoadMode.eResources, "Assets/Data/Resources/Data/QuestsMeta.json", typeof(TextAsset));
        JSONNode node = JSON.Parse(asset.text);
        foreach(string key in node.Keys)
        {
            // Keys of QuestsMeta.json are numeric id strings, each mapped to an object with a
            // "name" field. A non-numeric key makes int.Parse throw, and a repeated id makes Add
            // throw.
            int id = int.Parse(key);
            string questName = (string)node[key]["name"];
            m_QuestIds.Add(id, questName);
            CDralaviaDebug.Log("Quest added: " + id + " -> " + questName);
        }
    }

    void LoadQuestChainsData()
    {
        JSONNode root = HarborMaster.CMiscUtils.LoadJSONFromFile(QuestChainsDataPath);
        m_QuestChainsData = new HarborMaster.CQuestChainsData(root);
    }

    bool HasActiveQuestOfChain(string _chainId)
    {
        foreach (CQuest quest in m_ActiveQuests.Values)
        {
            if (m_QuestChainsData.IsQuestInChain(quest.uid, _chainId))
            {
                return true;
            }
        }
        return false;
    }

    public bool FindNextQuestInChain(string _chainId, out int _questId)
    {
        int chainLen = m_QuestChainsData.GetChainLength(_chainId);
        // Walks the chain in order and returns the first quest not yet completed; for example, in
        // a chain 10, 11, 12 with 10 and 11 completed it returns 12. If every quest is completed,
        // the result is false with id -1.
        for (int i = 0; i < chainLen; ++i)
        {
            int questAtIndex = m_QuestChainsData.GetQuestOfChain(_chainId, i);
            if (IsQuestCompleted(questAtIndex) == false)
            {
                _questId = questAtIndex;
                return true;
            }
        }

        _questId = -1;
        return false;
    }

    public int FindIndexOfQuestInMainChain(int _questId)
    {
        return m_QuestChainsData.FindIndexOfQuestInChain(_questId, "main");
    }

    public bool IsTutorialQuest(int _questId)
    {
        string prefabName = GetQuestName(_questId);
        return prefabName.StartsWith(TutorialQuestPrefix);
    }

    public bool IsMainQuest(int _questId)
    {
        string chainId = m_QuestChainsData.FindChainOfQuest(_questId);
        return chainId == "main";
    }

    public bool IsGenericQuest(int _questId)
    {
        string prefabName = GetQuestName(_questId);
        return prefabName.StartsWith(GenericQuestPrefix);
    }

    public string GetGenericQuestGroup(int _questId)
    {
        string prefabName = GetQuestName(_questId);
        return GetGenericQuestGroup(prefabName);
    }

    public string GetGenericQuestGroup(string _prefabName)
    {
        if (_prefabName.StartsWith(GenericQuestPrefix) == false)
        {
            return string.Empty;
        }

        // For a generic name, the group is the part after the first underscore; for example,
        // "N_Cargo_2" splits into N, Cargo and 2 and returns "Cargo". Names without the prefix
        // give an empty string.
        var splits = _prefabName.Split('_');
        return splits[1];
    }

    public int CountActiveGenericQuests()
    {
        int count = 0;
        foreach(CQuest quest in ActiveQuestsList)
        {
            // Finished quests stay in the active set until the next update removes them, so they
            // are excluded here.
            if(quest.IsDone == false && IsGenericQuest(quest.uid))
            {
                count++;
            }
        }
        return count;
    }

    public bool IsGenericQuestSpawnAllowed()
    {
        // Spawning is allowed as soon as any generic quest appears in the completed list.
        foreach (int questId in CompletedQuests)
        {
            if (IsGenericQuest(questId))
            {
                return true;
            }
        }
        return false;
    }

    internal void NotifyQuestRewardCollectable(CQuest _quest)
    {
        if (CDralaviaGenericDelegate<Action<CQuest>>.IsValid(OnQuestRewardCollectable))
        {
            OnQuestRewardCollectable.Invoke.Invoke(_quest);
        }
    }

    internal void NotifyQuestAccepted(CQuest _quest)
    {
        if (CDralaviaGenericDelegate<Action<CQuest>>.IsValid(OnQuestAccepted))
        {
            OnQuestAccepted.Invoke.Invoke(_quest);
        }
    }

    internal bool IsQuestActive(CQuest _Quest)
    {
        return m_ActiveQuests.ContainsKey(_Quest.uid);
    }
}
