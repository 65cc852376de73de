/*
 * Keeps game statistics as strings under short keys and converts them to and from int and float on
 * access. Setters store the value, but mark the data dirty and raise OnDataChanged only when the
 * stored text changes. The next OnUpdateManager sends one serialized copy to the game service and
 * clears the flag. The manager also records the player's place in the main quest chain as quests
 * are added, and it saves and restores the data through the serialization container.
 */
using Dralavia.Utils;
using Dralavia.Xml;
using System;
using System.Collections.Generic;
using HarborMaster;

/// Manager for saving game statistics
public class CStatisticsManager : CSerializableManagerBase 
{
    /// <summary>
    /// Short keys used in the stored data; the two main-quest keys are written by OnQuestAdded.
    /// </summary>
    public static string KEY_CUR_MAIN_QUEST_IDX = "mqi";
    public static string KEY_CUR_MAIN_QUEST_NAME = "mqn";

    public static string KEY_TOTAL_GUESTS_DEPARTED = "gue";
    public static string KEY_TOTAL_GUEST_WISHES_FULFILLED = "gwsh";
    public static string KEY_TOTAL_HORSE_WISHES_FULFILLED = "hwsh";

    public static string KEY_PREMIUM_PACKAGE_PURCHASED = "ppkg";

    public CDralaviaGenericDelegate< Action<string> > OnDataChanged = null;


    private static CStatisticsManager s_Instance = null;

    /// <summary>
    /// Set in OnAddManager and cleared in OnRemoveManager, so it is null whenever the manager is
    /// not added.
    /// </summary>
    public static CStatisticsManager Instance { get { return s_Instance; } }


    private CStatisticsData m_statisticsData = new CStatisticsData();
    /// <summary>
    /// Set by NotifyDataChanged and cleared after the sync in OnUpdateManager, so several changes
    /// within one update are sent as a single sync.
    /// </summary>
    private bool m_bDirty = false;


    public void Clear()
    {
        // Empties the data without marking it dirty or raising OnDataChanged, so the cleared state
        // is not synced by itself.
        m_statisticsData.Clear();
    }

    protected override void OnAddManager()
    {
        base.OnAddManager();
        s_Instance = this;

        // Requires CQuestManager to be available at the moment this manager is added.
        CQuestManager.Instance.OnQuestAdded += this.OnQuestAdded;
    }

    protected override void OnRemoveManager()
    {
        base.OnRemoveManager();
        s_Instance = null;
    }


    public Dictionary<string, string>.KeyCollection GetAllCurrentStatisticKeys()
    {
        return m_statisticsData.Keys;
    }


    public void SetStatisticValue(string _key, int _value)
    {
        SetStatisticValue(_key, _value.ToString());
    }

    public void SetStatisticValue(string _key, float _value)
    {
        SetStatisticValue(_key, _value.ToString());
    }

    /// <summary>
    /// The value is always written, but a change is only reported when the new text differs from
    /// the old, so setting "5" over "5" neither marks the data dirty nor notifies.
    /// </summary>
    public void SetStatisticValue(string _key, string _value)
    {
        string oldValue = m_statisticsData.GetValue(_key);

        m_statisticsData.SetValue(_key, _value);

        if(_value != oldValue)
        {
            NotifyDataChanged(_key);
        }
    }

    /// <summary>
    /// An absent or unparseable value counts as 0: with "5" stored, adding 3 stores "8"; with
    /// nothing stored, it stores "3".
    /// </summary>
    public void AddStatisticValue(string _key, int _value)
    {
        int oldValue = GetStatisticValueInt(_key);

        SetStatisticValue(_key, oldValue + _value);
    }

    public void AddStatisticValue(string _key, float _value)
    {
        float oldValue = GetStatisticValueFloat(_key);

        SetStatisticValue(_key, oldValue + _value);
    }


    public string GetStatisticValue(string _key)
    {
        return m_statisticsData.GetValue(_key);
    }

    public int GetStatisticValueInt(string _key)
    {
        int intVal = 0;

        // TryParse leaves 0 in intVal when parsing fails. The float overloads format and parse
        // with the current culture on both sides.
        int.TryParse(m_statisticsData.GetValue(_key), out intVal);

        return intVal;
    }

    public float GetStatisticValueFloat(string _key)
    {
        float floatVal = 0.0f;

        float.TryParse(m_statisticsData.GetValue(_key), out floatVal);

        return floatVal;
    }


    private void NotifyDataChanged(string _key)
    {
        m_bDirty = true;

        if (OnDataChanged != null && OnDataChanged.Valid)
        {
            OnDataChanged.Invoke(_key);
        }
    }
    

    protected override void OnUpdateManager(float aTimeElapsed)
    {
        base.OnUpdateManager(aTimeElapsed);

        if(m_bDirty)
        {
            CSerializedStatisticsData serializedData = m_statisticsData.Serialize();

            CGameServiceManager.Instance.SyncData(ESerializedEntityCategory.STATISTICS, serializedData);

            m_bDirty = false;
        }
    }

    private void OnQuestAdded(CQuest _quest, bool _bIsNew)
    {
        // Quests outside the main chain give -1 and leave the statistics untouched; a main-chain
        // quest stores both its index and its name.
        int idxOfQuest = CQuestManager.Instance.FindIndexOfQuestInMainChain(_quest.uid);
        if(idxOfQuest != -1 )
        {
            string questName = CQuestManager.Instance.GetQuestName(_quest.uid);

            SetStatisticValue(KEY_CUR_MAIN_QUEST_IDX, idxOfQuest);
            SetStatisticValue(KEY_CUR_MAIN_QUEST_NAME, questName);
        }
    }

    public override CSerializedEntityListContainer Serialize()
    {
        CSerializedEntityListContainer serializedContainer = new CSerializedEntityListContainer();

        serializedContainer.AddEntity(ESerializedEntityCategory.STATISTICS, m_statisticsData.Serialize() );

        return serializedContainer;
    }

    public override void OnDeSerialize(CSerializedEntityListContainer _container)
    {
        // Only the first entry of the statistics list is restored; a missing or empty list keeps
        // the current data.
        CSerializedEntityList statisticsList = _container.GetEntityListOrNull(ESerializedEntityCategory.STATISTICS);
        if(statisticsList != null 
            && statisticsList.Count > 0 )
        {
            m_statisticsData.DeSerialize((CSerializedStatisticsData)statisticsList[0]);
        }
    }
}
